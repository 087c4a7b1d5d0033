/*
 * Sets the slide-in side of every level-select page's MovePanel: "RIGHT" when nextPanel is true,
 * "LEFT" otherwise. It does not change which page is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectionNextPrevButton : MonoBehaviour
{
    public LevelSelection levelSelection;
    List<GameObject> levelpanels;
    public void NextLevelPanelScreen(bool nextPanel)
    {
        if (nextPanel)
        {
            foreach (var item in levelpanels)
            {
                item.GetComponent<MovePanel>().SetMoveFrom("RIGHT");
            }
        }
        else
        {
            foreach (var item in levelpanels)
            {
                item.GetComponent<MovePanel>().SetMoveFrom("LEFT");
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        levelpanels = new List<GameObject>();
        // Holds LevelSelection's own list object rather than a copy, so later changes to that list
        // show here.
        levelpanels = levelSelection.LevelSelectionPanels;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
