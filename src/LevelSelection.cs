/*
 * Drives the level-select screen. It gathers the level buttons from every page, numbers them,
 * unlocks those up to the player's level, and switches pages through buttons or horizontal swipes.
 * Paging wraps in both directions and tells the incoming page's MovePanel which side to slide in
 * from. The counter text shows the current page and the page count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelection : MonoBehaviour
{
    public List<GameObject> LevelSelectionPanels;

    /// <summary>
    /// Buttons are stored page by page in child order, so list position follows level order.
    /// </summary>
    private List<GameObject> levelButtons;

    private int currentLevelSelectionPanel;

    public Text levelText;

    //Swipe mechanics variables
    private float fingerStartTime;
    private bool isSwipe;
    private Vector2 fingerStartPos = Vector2.zero;
    /// <summary>
    /// A swipe must cover more than 50 screen pixels in under half a second.
    /// </summary>
    private float minSwipeDist = 50f;
    private float maxSwipeTime = 0.5f;

    private void Awake()
    {
        levelButtons = new List<GameObject>();
        currentLevelSelectionPanel = 0;

        //Get all children
        foreach (GameObject panel in LevelSelectionPanels)
        {
            foreach (Transform child in panel.transform)
            {
                levelButtons.Add(child.gameObject);
            }
        }

        //set inactive all child levelSelection button
        int index = 1;
        foreach (var child in levelButtons)
        {

            child.GetComponent<Button>().interactable = false;
            // The label uses index before the increment, so the button labelled 1 gets indexNr 2,
            // label 2 gets 3, and so on. LevelSelectionButton and OnEnable subtract 2 to get the
            // zero-based level index.
            child.transform.GetChild(0).GetComponent<Text>().text = index.ToString();
            index++;
            child.GetComponent<LevelSelectionButton>().indexNr = index;
        }


    }

    public void NextPanel()
    {
        // From the last page, Next wraps to page 0.
        if (currentLevelSelectionPanel == LevelSelectionPanels.Count - 1)
        {
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(false);
            currentLevelSelectionPanel = 0;
            // The slide direction is set before the new page is activated.
            SwipeRightToLeft();
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(true);
        }
        else
        {
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(false);
            currentLevelSelectionPanel++;
            SwipeRightToLeft();
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(true);
        }
        // Shown as current page and total, for example "2 - 5" on the second of five pages.
        levelText.text = (currentLevelSelectionPanel + 1).ToString() + " - " + LevelSelectionPanels.Count.ToString();
    }

    public void SwipeRightToLeft()
    {
        LevelSelectionPanels[currentLevelSelectionPanel].GetComponent<MovePanel>().SetMoveFrom("RIGHT");
    }

    public void SwipeLeftToRight()
    {
        LevelSelectionPanels[currentLevelSelectionPanel].GetComponent<MovePanel>().SetMoveFrom("LEFT");
    }

    public void PreviousPanel()
    {
        if (currentLevelSelectionPanel == 0)
        {
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(false);
            // From the first page, Previous wraps to the last page.
            currentLevelSelectionPanel = LevelSelectionPanels.Count - 1;
            SwipeLeftToRight();
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(true);
        }
        else
        {
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(false);
            currentLevelSelectionPanel--;
            SwipeLeftToRight();
            LevelSelectionPanels[currentLevelSelectionPanel].SetActive(true);
        }
        levelText.text = (currentLevelSelectionPanel + 1).ToString() + " - " + LevelSelectionPanels.Count.ToString();
    }

    public void UpdateLevelSelection()
    {
    }


    private void OnEnable()
    {
        levelText.text = (currentLevelSelectionPanel + 1).ToString() + " - " + LevelSelectionPanels.Count.ToString();
        foreach (var child in levelButtons)
        {
            // Unlocks buttons in order while the zero-based level index is at most PlayerLevel,
            // and stops at the first locked one. Example: PlayerLevel 2 unlocks the buttons
            // labelled 1, 2 and 3. Nothing is locked again here; only Awake disables buttons.
            if(child.GetComponent<LevelSelectionButton>().indexNr - 2 <= GameManager.instance.PlayerLevel)
            {
                child.GetComponent<Button>().interactable = true;
            }
            else
            {
                break;
            }
        }
    }

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            // All touches share one start time and position, so a later touch's Began overwrites
            // an earlier one.
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        isSwipe = true;
                        fingerStartTime = Time.time;
                        fingerStartPos = touch.position;
                        break;

                    case TouchPhase.Canceled:
                        isSwipe = false;
                        break;

                    case TouchPhase.Ended:
                        // Example: a touch moving from x 300 to x 200 in 0.3 s covers 100 pixels,
                        // mostly horizontally with negative x, so NextPanel runs.
                        float gestureTime = Time.time - fingerStartTime;
                        float gestureDist = (touch.position - fingerStartPos).magnitude;

                        if (isSwipe && gestureTime < maxSwipeTime && gestureDist > minSwipeDist)
                        {
                            Vector2 direction = (touch.position - fingerStartPos);
                            Vector2 swipeType = Vector2.zero;

                            // The larger component picks the axis. Vertical swipes change nothing.
                            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
                            {
                                // the swipe is horizontal:
                                swipeType = Vector2.right * Mathf.Sign(direction.x);
                            }
                            else
                            {
                                // the swipe is vertical:
                                swipeType = Vector2.up * Mathf.Sign(direction.y);
                            }

                            if (swipeType.x != 0.0f)
                            {
                                // A rightward swipe goes back a page, and a leftward one goes
                                // forward.
                                if (swipeType.x > 0.0f)
                                {
                                    PreviousPanel();
                                }
                                else
                                {
                                    NextPanel();
                                }
                            }
                        }
                        break;
                }
            }
        }
    }
}
