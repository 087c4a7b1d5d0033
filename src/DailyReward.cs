/*
 * Highlights the current day's reward image and grants hints through GameManager when the reward
 * is claimed, with more hints on some days.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyReward : MonoBehaviour
{
    public int CurrentDay { get; set; }
    public List<Image> dayImages;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        // CurrentDay is used as a zero-based index, so it must be below dayImages.Count.
        dayImages[CurrentDay].color = Color.green;
    }

    public void ClaimHints()
    {
        Debug.Log(CurrentDay);
        // Each IncreaseCurrentHint call adds one hint: day 3 gets two calls, day 4 gets three, and
        // any other day gets one.
        if (CurrentDay != 4 && CurrentDay != 3)
        {
            Debug.Log("Give 1 hint");
            GameManager.instance.IncreaseCurrentHint();
        } else if(CurrentDay == 3){
            //Increase two times
            GameManager.instance.IncreaseCurrentHint();
            GameManager.instance.IncreaseCurrentHint();
        }
        else
        {
            Debug.Log("Give 3 hints");
            //Increase 3 times
            GameManager.instance.IncreaseCurrentHint();
            GameManager.instance.IncreaseCurrentHint();
            GameManager.instance.IncreaseCurrentHint();
        }
    }
}
