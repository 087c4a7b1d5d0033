/*
 * Spawns a random cloud prefab at this object's position, raised by a random height, once at start
 * and then each time a countdown runs out. The first wait is MaxTimer, and later waits fall
 * between MinTimer and MaxTimer.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudSpawner : MonoBehaviour
{
    float currentTime;
    public float MaxTimer;
    public float MinTimer;

    public float MaxHeight;
    public float MinHeight;

    public List<GameObject> CloudPrefabs;
    void Start()
    {
        currentTime = MaxTimer;
        SpawnCloud();
    }


    private void SpawnCloud()
    {
        Vector3 location = this.transform.position + new Vector3(0, Random.Range(MaxHeight, MinHeight), 0);
        // The integer Random.Range excludes Count, so the index is valid whenever the list is not
        // empty.
        Instantiate(CloudPrefabs[Random.Range(0, CloudPrefabs.Count)], location, this.transform.rotation);
    }

    // Update is called once per frame
    void Update()
    {
        currentTime -= Time.deltaTime;
        if (currentTime < 0)
        {
            SpawnCloud();
            currentTime = Random.Range(MinTimer, MaxTimer);
        }
    }
}
