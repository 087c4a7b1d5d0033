/*
 * Tracks one puzzle's grid tiles and pieces, and handles hints, restarts, completion and the
 * end-of-level animation. CheckComplete runs after every snap or hint. Once all grid tiles are
 * snapped, it hides the in-game panel and starts a coroutine that drops the tiles and advances to
 * the next level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    public List<Tile> tiles;

    public List<DragPanel> dragPanels;

    private int hintPlaced;


    public GameObject TopPanel;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            PlaceHint();
        }
    }

    public void PlaceHint()
    {
        // Each call gives a hint to only the first piece that is not fully placed.
        foreach (var dragPanel in dragPanels)
        {
            if (dragPanel.CheckIfPlacedInCorrectSpot() == false)
            {
                SoundManager.instance.PlayHint();
                dragPanel.PlaceHint();
                break;
            }
        }
    }

    public void CheckComplete()
    {
        foreach (var tile in tiles)
        {
            // Hidden tiles are marked snapped, so they never block completion.
            if (tile.IsSnapped == false)
            {
                return;
            }
        }

        LevelCompleted();
    }

    public void RestartLevel()
    {
        foreach (var dragPanel in dragPanels)
        {
            dragPanel.ResetLocation();
            dragPanel.PlacedAsHint = false;
        }
        foreach (var tile in tiles)
        {
            tile.IsTaken = false;
            tile.IsSnapped = false;
            tile.SnappedObject = null;
            tile.TempSetDistanceCheck = false;
            // Hidden cells are marked snapped and taken again, so completion checks and snapping
            // skip them.
            if (tile.Visible == false)
            {
                tile.IsSnapped = true;
                tile.IsTaken = true;
            }
        }
    }

    IEnumerator DropTilesAndFinishLevel()
    {

        foreach (var panel in dragPanels)
        {
            foreach (var tile in panel.tiles)
            {
                SoundManager.instance.PlayPickUpTile();
                // Tiles start falling one by one, 0.1 s apart, each with a pick-up sound.
                yield return new WaitForSeconds(.1f);
                tile.GetComponent<DragTile>().LevelCompleted = true;
            }
        }

        yield return new WaitForSeconds(1);
        MenuManager.instance.ShowInGamePanel();
        LevelController.instance.NextLevel();
        foreach (var dragPanel in dragPanels)
        {
            // Resetting after NextLevel returns the pieces and stops their fall.
            dragPanel.ResetLocation();
        }
    }

    private void LevelCompleted()
    {

        MenuManager.instance.HideInGamePanel();
        StartCoroutine(DropTilesAndFinishLevel());
    }
}
