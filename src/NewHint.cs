/*
 * Turns a notice off again a set number of seconds after it is turned on.
 */
using UnityEngine;

public class NewHint : MonoBehaviour
{
    bool moving;
    Vector2 correctPosition;
    RectTransform rectTransform;
    float holderTime;
    public float SecToDisableAfterEnable = 3f;
    private void Awake()
    {
        holderTime = SecToDisableAfterEnable;
        rectTransform = GetComponent<RectTransform>();
        correctPosition = rectTransform.anchoredPosition;
    }

    private void OnEnable()
    {
        moving = true;
    }

    void Update()
    {

        if (moving)
        {
            // Counts down in scaled time. On expiry the timer is refilled from
            // SecToDisableAfterEnable before the object switches itself off.
            holderTime -= Time.deltaTime;
            if (holderTime < 0)
            {
                holderTime = SecToDisableAfterEnable;
                gameObject.SetActive(false);
            }
        }
    }
}
