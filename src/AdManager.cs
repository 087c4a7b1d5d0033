/*
 * Shows AdMob banner and interstitial ads and Unity Ads rewarded videos, and turns a fully watched
 * video into one extra hint. Awake sets up both ad networks and registers the one instance that
 * other scripts reach through Instance, and Start then puts the banner at the bottom of the
 * screen. When a video ends, Unity Ads calls AdCallbackhandler. On a finish it opens the
 * hint-received panel, adds the hint in GameManager and refreshes the hint count on
 * LevelController's button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    [SerializeField]
    string gameID = "YOUR_UNITY_ADS_GAME_ID";


    void Awake()
    {
        Instance = this;
        // Kept across scene loads, so Instance stays usable after a scene change.
        DontDestroyOnLoad(gameObject);
        admob.Admob.Instance().initAdmob("YOUR_ADMOB_BANNER_UNIT_ID", "YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
        admob.Admob.Instance().setTesting(false);
        admob.Admob.Instance().loadInterstitial();
       

        Advertisement.Initialize(gameID, false);
    }


    private void Start()
    {
        ShowBanner();
    }

    public void ShowInterstitial()
    {
        // When no interstitial has loaded yet, nothing is shown.
        if (admob.Admob.Instance().isInterstitialReady())
        {
            admob.Admob.Instance().showInterstitial();
            admob.Admob.Instance().loadInterstitial();
        }
    }

    public void ShowBanner()
    {
     
            admob.Admob.Instance().showBannerRelative(admob.AdSize.Banner, admob.AdPosition.BOTTOM_CENTER, 0, "defaultBanner");

    }

    public void ShowAd(string zone = "")
    {
        // An empty zone becomes null, which Unity Ads takes as its default placement.
        if (string.Equals(zone, string.Empty))
        {
            zone = null;
        }
        ShowOptions option = new ShowOptions
        {
            resultCallback = AdCallbackhandler
        };

        // If the video is not ready, the call does nothing and the callback never runs, so no hint
        // is given.
        if (Advertisement.IsReady(zone))
        {
            Advertisement.Show(zone, option);
            
            
        }  
    }

    void AdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            // Only a finished video pays out; skipped or failed ones only write to the log.
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                MenuManager.instance.ShowReceiveHintPanel();
                GameManager.instance.IncreaseCurrentHint();
                LevelController.instance.UpdateHintButtonText();
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                
                break;
            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                break;

        }
    }

    IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }

    public static AdManager Instance { get; set; }
}
