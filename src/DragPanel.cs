/*
 * Moves a piece made of several DragTile children as one unit. DragTile input calls StartDragging
 * while the piece is held and DropPanel on release. DropPanel asks each tile for its nearest free
 * grid tile, then either snaps the whole piece (PlaceTiles) or tweens it back to its start
 * (ResetLocation). Snapping and hint placement both end with Level.CheckComplete, which relies on
 * the IsSnapped flags set here.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
public class DragPanel : MonoBehaviour
{
    public Transform Scrollview { get; set; }
    public Transform Panels { get; set; }

    public List<GameObject> tiles = new List<GameObject>();
    public DragTile draggedTile;
    public bool PlacedAsHint { get; set; }
    /// <summary>
    /// Largest distance, in world units, between the dragged tile and its nearest free grid tile
    /// that still allows a snap.
    /// </summary>
    private float MaxDistance = 1f;
    private Vector3 startLocation;

    public Vector3 StartScale { get; set; }
    private bool isDragging;
    private void Start()
    {
        // ResetLocation returns the piece to this position and scale.
        startLocation = this.transform.position;
        StartScale = this.transform.localScale;
    }


    public void StartDragging()
    {
        isDragging = true;
        this.transform.SetAsLastSibling();
        this.transform.localScale = new Vector3(1, 1, 1);
        foreach (var tile in tiles)
        {
            tile.GetComponent<DragTile>().IsDragged = true;
        }
    }

    public void CheckDistance()
    {
        // The dragged tile sets the reference distance, and every other tile must find a free grid
        // tile at the same distance, rounded to three decimals. Example: if the dragged tile is
        // 0.3 from its target and another tile is 0.3 from its own, the piece snaps; if that tile
        // were 0.55 away, the piece goes back.
        draggedTile.SetClosestTile();
        var distance = draggedTile.Distance;
        if (distance <= MaxDistance)
        {
            foreach (var tile in tiles)
            {
                tile.GetComponent<DragTile>().SetClosestTile();
                if (System.Math.Round(tile.GetComponent<DragTile>().Distance, 3) != System.Math.Round(distance, 3))
                {
                    tile.GetComponent<DragTile>().ClosestTile.TempSetDistanceCheck = false;
                    LetGoOfPanel();
                    return;
                }
            }
        }
        else
        {
            // Clears the flag that SetClosestTile set on the dragged tile's target before the
            // piece goes back.
            draggedTile.GetComponent<DragTile>().ClosestTile.TempSetDistanceCheck = false;
            LetGoOfPanel();
            return;
        }
        PlaceTiles();
    }

    public void ResetSnapTiles()
    {
        // Frees the grid tiles this piece occupied, so when a snapped piece is picked up again its
        // own cells count as free for SetClosestTile.
        foreach (var tile in tiles)
        {
            if (tile.GetComponent<DragTile>().ClosestTile != null)
            {
                tile.GetComponent<DragTile>().ClosestTile.GetComponent<Tile>().IsSnapped = false;
                tile.GetComponent<DragTile>().ClosestTile = null;
            }
        }
    }

    private void PlaceTiles()
    {
        SoundManager.instance.PlayPickUpTile();
        foreach (var tile in tiles)
        {
            // z is -1 so the tile draws in front of the grid, and each grid tile records which
            // DragTile sits on it.
            tile.transform.position = new Vector3(tile.GetComponent<DragTile>().ClosestTile.transform.position.x, tile.GetComponent<DragTile>().ClosestTile.transform.position.y, -1);
            tile.GetComponent<DragTile>().ClosestTile.IsSnapped = true;
            tile.GetComponent<DragTile>().IsPlaced = true;
            tile.GetComponent<DragTile>().ClosestTile.GetComponent<Tile>().SnappedObject = tile.GetComponent<DragTile>();
        }

        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -1);
        LevelController.instance.currentLevel.CheckComplete();
    }

    private void UnParentFromScrollview()
    {

    }

    private void ParentToScrollView()
    {

    }

    private void LetGoOfPanel()
    {
        ResetLocation();
    }

    public void ResetLocation()
    {
        // The panel tweens back in 0.1 s, while its tiles take 0.5 s to return to their own start
        // positions.
        this.transform.DOMove(new Vector3(startLocation.x, startLocation.y, 0), 0.1f);
        foreach (var tile in tiles)
        {
            if (tile.GetComponent<DragTile>().ClosestTile != null)
            {
                tile.GetComponent<DragTile>().ClosestTile.IsSnapped = false;
            }

            // Clearing LevelCompleted stops the fall in DragTile.FixedUpdate.
            tile.GetComponent<DragTile>().LevelCompleted = false;
            tile.GetComponent<DragTile>().ClosestTile = null;
            tile.GetComponent<DragTile>().IsPlaced = false;
            tile.transform.DOMove(new Vector3(tile.GetComponent<DragTile>().startPos.x, tile.GetComponent<DragTile>().startPos.y, -1), 0.5f);
        }
        this.transform.localScale = StartScale; 
    }

    public void PlaceHint()
    {
        this.transform.localScale = new Vector3(1, 1, 1);
        foreach (var tile in tiles)
        {
            tile.GetComponent<DragTile>().PlaceOnCorrectTile();
        }

        // PlacedAsHint blocks dragging of this piece in DragTile.Update until Level.RestartLevel
        // clears it.
        PlacedAsHint = true;

        LevelController.instance.currentLevel.CheckComplete();
    }

    public bool CheckIfPlacedInCorrectSpot()
    {
        // Checks only IsPlaced, not which grid tile each tile sits on. An empty tile list gives
        // true.
        bool returnBool = true;
        foreach (var tile in tiles)
        {
            if (tile.GetComponent<DragTile>().IsPlaced)
            {
                continue;
            }
            else
            {
                returnBool = false;
            }
        }
        return returnBool;
    }

    public void DropPanel()
    {
        CheckDistance();
        foreach (var tile in tiles)
        {
            tile.GetComponent<DragTile>().IsDragged = false;
        }
    }

  
}
