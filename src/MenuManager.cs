/*
 * Switches the game's full-screen panels and opens overlays on top of them. currentScreen holds
 * the one screen that is on. NextScreen and ShowNextLevelPanel turn the new screen on, turn the
 * old one off and remember the new one. The video offer and hint-received panels open over the
 * current screen without changing currentScreen.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    public static MenuManager instance = null;
    public bool IsPanelOpen { get; set; }


    GameObject currentScreen;

    public GameObject MainMenu;
    public GameObject LevelCompletedPanel;
    public GameObject ReceiveHintPanel;
    public GameObject WantToWatchVideoPanel;
    public GameObject InGamePanel;

    private void Awake()
    {
        IsPanelOpen = false;
        if (instance == null)
        {
            instance = this;
        }
        DontDestroyOnLoad(gameObject);
    }
    // Start is called before the first frame update
    void Start()
    {
        MainMenu.SetActive(true);
        currentScreen = MainMenu;
    }

    /// <summary>
    /// For screens turned on elsewhere, so that the next NextScreen hides them.
    /// </summary>
    public void SetCurrentScreen(GameObject curGameobject)
    {
        currentScreen = curGameobject;
    }

    /// <summary>
    /// Needs currentScreen to be set, which Start does with the main menu.
    /// </summary>
    public void NextScreen(GameObject nextScreen)
    {
        nextScreen.SetActive(true);
        currentScreen.SetActive(false);
        currentScreen = nextScreen;
    }

    public void ShowNextLevelPanel()
    {
        LevelCompletedPanel.SetActive(true);
        currentScreen.SetActive(false);
        currentScreen = LevelCompletedPanel;
    }

    public void ShowVideoPanel()
    {

        WantToWatchVideoPanel.SetActive(true);

    }

    public void CancelVideoView()
    {
        WantToWatchVideoPanel.SetActive(false);
        IsPanelOpen = false;
    }

    public void ShowReceiveHintPanel()
    {
        ReceiveHintPanel.SetActive(true);
    }

    public void HideNextLevelPanel()
    {
        LevelCompletedPanel.SetActive(false);
    }
    public void HideInGamePanel()
    {
        InGamePanel.SetActive(false);
    }

    public void ShowInGamePanel()
    {
        InGamePanel.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
