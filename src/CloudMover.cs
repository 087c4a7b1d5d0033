/*
 * Pushes the object to z 10, then each frame moves it toward a point 15 units right at a random
 * speed, destroying it on arrival.
 */
using UnityEngine;
using DG.Tweening;

public class CloudMover : MonoBehaviour
{
    private Vector3 endPos;
    private float speed = 1f;
    private void Start()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, 10);
        endPos = new Vector3(transform.position.x + 15, transform.position.y, transform.position.z);
        // At 0.2 to 1 units per second, the 15-unit trip takes 15 to 75 seconds.
        speed = Random.Range(0.2f, 1f);
    }
    private void Update()
    {
        var mov = speed * Time.deltaTime;
        // MoveTowards never overshoots, so the position ends exactly on endPos and the else branch
        // runs.
        if (transform.position != endPos)
        {
            transform.position = Vector3.MoveTowards(transform.position, endPos, mov);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
