/*
 * Loads the player's progress from PlayerPrefs and keeps it saved: the highest unlocked level, the
 * hint count, the time of the last daily reward and the login streak. On first run Start fills in
 * defaults (level 0, five hints, streak 0, now as the last date). It then checks the streak
 * against the time since the last reward and opens the daily reward panel through MenuManager when
 * a new day is due. Other managers change hints and level only through the Increase and Decrease
 * methods, which write each change straight back to PlayerPrefs.
 */
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;

    /// <summary>
    /// PlayerPrefs keys shared by the methods below; renaming one leaves its saved value unread.
    /// </summary>
    public const string KEY_CURRENTLEVEL = "CURRENTLEVEL";
    public const string KEY_CURRENTHINT = "CURRENTHINT";
    public const string KEY_LASTSTARTEDDATE = "LASTSTARTEDDATE";
    public const string KEY_DAILYCOMBO = "DAILYCOMBO";
    public int PlayerLevel { get; private set; }
    public int PlayerHint { get; private set; }
    public int DailyCombo { get; set; }
    DateTime currentDate;
    DateTime lastDate;

    public LevelSelection lvlSelection;
    public GameObject dailyRewardPanel;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance == this)
        {
            Destroy(gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {

        if (!PlayerPrefs.HasKey(KEY_CURRENTLEVEL))
        {
            PlayerPrefs.SetInt(KEY_CURRENTLEVEL, 0);
            PlayerLevel = 0;
        }
        else
        {
            PlayerLevel = PlayerPrefs.GetInt(KEY_CURRENTLEVEL);
        }

        if (!PlayerPrefs.HasKey(KEY_CURRENTHINT))
        {
            PlayerPrefs.SetInt(KEY_CURRENTHINT, 5);
            PlayerHint = 5;
        }
        else
        {
            PlayerHint = PlayerPrefs.GetInt(KEY_CURRENTHINT);
        }

        if (!PlayerPrefs.HasKey(KEY_LASTSTARTEDDATE))
        {
            // PlayerPrefs has no date or long type, so the DateTime.ToBinary value is stored as
            // text and read back below with Convert.ToInt64 and DateTime.FromBinary.
            PlayerPrefs.SetString(KEY_LASTSTARTEDDATE, DateTime.Now.ToBinary().ToString());
            lastDate = DateTime.Now;
        }
        else
        {
            lastDate = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(KEY_LASTSTARTEDDATE)));
        }

        if (!PlayerPrefs.HasKey(KEY_DAILYCOMBO))
        {
            PlayerPrefs.SetInt(KEY_DAILYCOMBO, 0);
            DailyCombo = 0;
        }
        else
        {
            DailyCombo = PlayerPrefs.GetInt(KEY_DAILYCOMBO);
        }
        currentDate = DateTime.Now;
        // TimeSpan.Days counts whole elapsed 24-hour spans, not calendar days: a gap of 23 hours
        // gives 0, and a gap of 1 day 5 hours gives 1.
        TimeSpan difference = currentDate.Subtract(lastDate);

        CheckAndSetDailyCombo(difference);
    }
    /// <summary>
    /// Updates the five-day streak and shows that day's reward. A stored streak of 0 (first run)
    /// just becomes 1, with no panel. Otherwise a gap of one day steps the streak up, a gap of more
    /// than one day resets it to 1, and stepping past 5 wraps it to 1. Example: stored 3 with a gap
    /// of 1 day 5 hours gives 4. That differs from the stored 3, so the panel opens on day index 3
    /// and the last date is set to now.
    /// </summary>
    public void CheckAndSetDailyCombo(TimeSpan dif)
    {
      if (DailyCombo == 0) {
            DailyCombo++;

            PlayerPrefs.SetInt(KEY_DAILYCOMBO, DailyCombo);
        }
        else
        {
            // A gap of 0 days leaves the streak unchanged, so a relaunch on the same day shows no
            // panel.
            if (dif.Days == 1)
            {
                DailyCombo++;
            }
            else if (dif.Days  > 1)
            {
                DailyCombo = 1;
            }
            if (DailyCombo > 5)
            {
                DailyCombo = 1;
            }


            // After a long gap, a streak of 1 that resets to 1 still equals the stored value, so
            // the gap test is what shows the day-one reward.
            if (DailyCombo != PlayerPrefs.GetInt(KEY_DAILYCOMBO) || dif.Days > 1)
            {
                // DailyReward.CurrentDay is zero-based, one below the streak. The last date moves
                // only when a reward is shown, so the next gap is measured from that reward, not
                // from the last launch.
                switch (DailyCombo)
                {
                    case 1:
                        dailyRewardPanel.GetComponent<DailyReward>().CurrentDay = 0;
                        MenuManager.instance.NextScreen(dailyRewardPanel);
                        UpdateLastDate();
                        break;
                    case 2:
                        dailyRewardPanel.GetComponent<DailyReward>().CurrentDay = 1;
                        MenuManager.instance.NextScreen(dailyRewardPanel);
                        UpdateLastDate();
                        break;
                    case 3:
                        dailyRewardPanel.GetComponent<DailyReward>().CurrentDay = 2;
                        MenuManager.instance.NextScreen(dailyRewardPanel);
                        UpdateLastDate();
                        Debug.Log("day 3");
                        break;
                    case 4:
                        dailyRewardPanel.GetComponent<DailyReward>().CurrentDay = 3;
                        MenuManager.instance.NextScreen(dailyRewardPanel);
                        UpdateLastDate();
                        break;
                    case 5:

                        dailyRewardPanel.GetComponent<DailyReward>().CurrentDay = 4;
                        MenuManager.instance.NextScreen(dailyRewardPanel);
                        UpdateLastDate();
                        break;
                    default:
                        break;
                }
            }            
        }
       PlayerPrefs.SetInt(KEY_DAILYCOMBO, DailyCombo);
    }
    public void UpdateLastDate()
    {
        PlayerPrefs.SetString(KEY_LASTSTARTEDDATE, DateTime.Now.ToBinary().ToString());
    }

    public void IncreaseCurrentHint()
    {
        PlayerHint++;
        PlayerPrefs.SetInt(KEY_CURRENTHINT, PlayerHint);
    }

    /// <summary>
    /// Stops at zero, but always saves the count.
    /// </summary>
    public void DecreaseCurrentHint()
    {
        if (PlayerHint > 0)
        {
            PlayerHint--;
        }
        PlayerPrefs.SetInt(KEY_CURRENTHINT, PlayerHint);
    }
    public void IncreaseCurrentLevel()
    {
        PlayerLevel++;
        PlayerPrefs.SetInt(KEY_CURRENTLEVEL, PlayerLevel);
    }
}
