/*
 * Shows and switches the mute state on a button. Awake reads the saved "Mute" flag, sets the
 * button sprite and passes the state to SoundManager, and ToggleMute flips both and saves the new
 * state, so the choice lasts across launches.
 * SoundManager.instance must exist before this Awake runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class MuteButton : MonoBehaviour
{
    bool muted;

    public Sprite Muted;
    public Sprite NotMuted;

    private void Awake()
    {
        if (!PlayerPrefs.HasKey("Mute"))
        {
            PlayerPrefs.SetInt("Mute", 0);
            muted = false;
            GetComponent<Image>().sprite = NotMuted;
        }
        else
        {
            // The stored 0 or 1 becomes false or true through Convert.ToBoolean.
            muted = Convert.ToBoolean(PlayerPrefs.GetInt("Mute"));
        }

        if (muted)
        {
            GetComponent<Image>().sprite = Muted;
            SoundManager.instance.Mute();
        }
        else
        {
            GetComponent<Image>().sprite = NotMuted;
            SoundManager.instance.UnMute();
        }
    }

    public void ToggleMute()
    {

        // The sprite and SoundManager change together, so the icon matches what is heard.
        if (!muted)
        {

            muted = true;
            GetComponent<Image>().sprite = Muted;
            SoundManager.instance.Mute();
            PlayerPrefs.SetInt("Mute", 1);
        }
        else
        {

            muted = false;

            GetComponent<Image>().sprite = NotMuted;
            SoundManager.instance.UnMute();
            PlayerPrefs.SetInt("Mute", 0);
        }
    }

    void Update()
    {

    }
}
