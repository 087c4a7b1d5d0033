/*
 * Plays the game's short sound effects through one AudioSource and keeps the mute state that
 * MuteButton sets.
 */
using UnityEngine;
[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    public AudioClip ButtonClick;
    public AudioClip PickUpTile;
    public AudioClip Hint;


    AudioSource audio;
    public bool Muted;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);
        audio = GetComponent<AudioSource>();

        // Without a saved "Mute" value, Muted keeps the value set in the Inspector.
        if (PlayerPrefs.HasKey("Mute"))
        {
            if (PlayerPrefs.GetInt("Mute") == 1)
            {
                Muted = true;
            }
            else
            {
                Muted = false;
            }
        }
    }

    public void Mute()
    {
        // A muted AudioSource also silences PlayOneShot, so this covers the tile and hint sounds,
        // which do not check Muted.
        audio.mute = true;
        Muted = true;
    }
    public void UnMute()
    {
        audio.mute = false;
        Muted = false;
    }
    private void Start()
    {


    }

    public void PlayButtonClick()
    {
        if (!Muted)
        {
            // The second argument scales the source's volume, so the click plays at 30 percent of
            // it.
            audio.PlayOneShot(ButtonClick, .3f);
        }
    }
    public void PlayPickUpTile()
    {
        audio.PlayOneShot(PickUpTile, .15f);
    }

    public void PlayHint()
    {
        audio.PlayOneShot(Hint, .3f);
    }
}
