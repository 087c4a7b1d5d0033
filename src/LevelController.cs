/*
 * Runs play within a level: it picks which level object is shown, moves to the next level or
 * replays one, spends hints, and counts finished levels to show an interstitial. Each level in the
 * levels array sits under a parent that is switched on to show it and off to hide it, and
 * currentLevelIndex says which one is live. Hints come from GameManager. With none left, the
 * player is sent to MenuManager's video offer, and a finished video adds a hint that
 * UpdateHintButtonText then shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour
{
    public static LevelController instance = null;
    public GameObject[] levels;
    public Level currentLevel;

    public TextMeshProUGUI HintButton;
    public int currentLevelIndex { get; set; }

    public Text CurrentLevelText;

    public bool isDragging { get; set; }
    int adCounter = 0;
    private void Awake()
    {
        isDragging = false;
        if (instance == null)
        {
            instance = this;
        }
        else if (instance == this)
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {

    }
    public void Hint()
    {
        // With no hints left, the level is not touched and the video offer opens instead;
        // IsPanelOpen marks it as open until CancelVideoView clears it.
        if (GameManager.instance.PlayerHint > 0)
        {
            Debug.Log(GameManager.instance.PlayerHint);
            currentLevel.PlaceHint();
            GameManager.instance.DecreaseCurrentHint();
            UpdateHintButtonText();
        }
        else
        {
            MenuManager.instance.ShowVideoPanel();
            MenuManager.instance.IsPanelOpen = true;
        }
    }
    public void UpdateHintButtonText()
    {
        HintButton.text = GameManager.instance.PlayerHint.ToString();
    }

    public void LoadLevel(int _currentLevelIndex)
    {
        currentLevelIndex = _currentLevelIndex;
        // The label is one-based: index 0 shows "1".
        CurrentLevelText.text = (currentLevelIndex + 1).ToString();
        GetLevelTiles();
        currentLevel = levels[currentLevelIndex].GetComponent<Level>();
    }

    public void NextLevel()
    {
        // Only finishing the furthest unlocked level unlocks another; replaying an earlier level
        // leaves PlayerLevel as it is.
        if (currentLevelIndex == GameManager.instance.PlayerLevel)
        {
            GameManager.instance.IncreaseCurrentLevel();
        }
       
        // The counter lasts only for this session. Calls one to four only count, and the fifth
        // shows the interstitial and sets the counter back to 0, so an ad comes every fifth
        // completed level.
        adCounter++;
        if (adCounter > 4)
        {
            AdManager.Instance.ShowInterstitial();
            adCounter = 0;
        }
        MenuManager.instance.ShowNextLevelPanel();
        HideLastLevel();
    }

    public void LoadNextLevel()
    {
        // Hiding must come before the index moves, because HideLastLevel works on
        // levels[currentLevelIndex]. Callers must not use this on the last level, since the next
        // index would fall outside levels.
        HideLastLevel();
        currentLevelIndex++;
        CurrentLevelText.text = (currentLevelIndex + 1).ToString();
        GetLevelTiles();
        currentLevel = levels[currentLevelIndex].GetComponent<Level>();
    }

    public void ReplayCompletedLevel()
    {
        HideLastLevel();
        GetLevelTiles();
        currentLevel = levels[currentLevelIndex].GetComponent<Level>();
    }

    public void GoHomeFromInGame()
    {
        HideLastLevel();
    }

    public void ResetLevel()
    {
        currentLevel.RestartLevel();
    }

    void HideLastLevel()
    {
        // The level is restarted before it is hidden, so it is in its starting state the next time
        // it is shown.
        ResetLevel();
        levels[currentLevelIndex].gameObject.transform.parent.gameObject.SetActive(false);
    }

    void GetLevelTiles()
    {
        // The Level component is taken from a child tagged "LevelTiles"; children with other tags
        // are skipped.
        if (!levels[currentLevelIndex].gameObject.transform.parent.gameObject.activeSelf)
        {
            levels[currentLevelIndex].gameObject.transform.parent.gameObject.SetActive(true);
        }
        foreach (Transform tile in levels[currentLevelIndex].transform)
        {
            if (tile.gameObject.tag == "LevelTiles")
            {
                currentLevel = tile.GetComponent<Level>();
            }
        }
    }
    void Update()
    {

    }
}
