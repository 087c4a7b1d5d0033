/*
 * Handles one square of a draggable piece: it picks the piece up under the pointer, makes it
 * follow, drops it on release through its parent DragPanel, and finds grid tiles for snapping. The
 * shared LevelController.isDragging flag lets only one tile be held at a time. CorrectTile is the
 * grid cell the tile was generated on and is used for hints. LevelCompleted makes the tile fall
 * during the end-of-level animation.
 */
using UnityEngine;

public class DragTile : MonoBehaviour
{
    private GameObject parent;
    public Tile CorrectTile;
    public bool IsDragged { get; set; }

    public bool IsPlaced { get; set; }

    private bool isDragging;

    private Tile closestTileForColor;

    public float Distance { get; set; }
    public Tile ClosestTile { get; set; }

    public Vector2 startPos { get; set; }
    public bool LevelCompleted { get; set; }

    void Start()
    {
        // The parent must carry a DragPanel. startPos is where ResetLocation sends this tile back.
        parent = transform.parent.gameObject;
        startPos = transform.position;
    }

    public void PlaceOnCorrectTile()
    {
        //Reset the tile that is on the square
        if (CorrectTile.IsSnapped)
        {
            // If the target is occupied, the occupying piece is first sent back to its start.
            CorrectTile.SnappedObject.transform.parent.gameObject.GetComponent<DragPanel>().ResetLocation();
        }
        transform.position = new Vector3(CorrectTile.transform.position.x, CorrectTile.transform.position.y, -1);
        CorrectTile.SnappedObject = this;
        ClosestTile = CorrectTile;
        ClosestTile.IsSnapped = true;
        IsPlaced = true;
    }

    /// <summary>
    /// Get the closest tile, close to the selected object
    /// </summary>
    public void SetClosestTile()
    {
        // Starts at 9999 so any free tile wins. If every grid tile is snapped, ClosestTile keeps
        // its old value and Distance stays 9999, which is above DragPanel's snap limit. Distance
        // uses only x and y.
        float ClosestDistance = 9999f;
        foreach (var tile in LevelController.instance.currentLevel.tiles)
        {
            float distance = Vector2.Distance(transform.position, tile.transform.position);
            if (distance < ClosestDistance)
            {
                if (tile.IsSnapped == false)
                {

                    ClosestTile = tile.GetComponent<Tile>();
                    ClosestDistance = distance;
                }
            }
        }
        if (ClosestTile != null)
            ClosestTile.TempSetDistanceCheck = true;
        Distance = ClosestDistance;
    }

    public void Update()
    {
        if (!isDragging)
        {
            if (Input.GetMouseButton(0))
            {
                // A raycast with a zero direction returns the collider under the pointer.
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
                // Pickup requires that no menu panel is open, this tile is under the pointer, no
                // other tile is held, and the piece was not placed by a hint.
                if (hit.collider != null && MenuManager.instance.IsPanelOpen == false && hit.collider.gameObject == this.gameObject && LevelController.instance.isDragging == false && parent.GetComponent<DragPanel>().PlacedAsHint == false)
                {
                    SoundManager.instance.PlayPickUpTile();
                    isDragging = true;
                    LevelController.instance.isDragging = true;
                    if(ClosestTile != null)
                    {
                        if (ClosestTile.IsSnapped)
                        {
                            // Picking up a snapped piece frees all the grid tiles it held.
                            parent.GetComponent<DragPanel>().ResetSnapTiles();
                        }
                    }
                }
            }
        }

        if (isDragging == true && parent.GetComponent<DragPanel>().PlacedAsHint == false)
        {
            parent.GetComponent<DragPanel>().draggedTile = this;
            parent.GetComponent<DragPanel>().StartDragging();
            if (Input.touchCount == 1)
            {
                // The piece follows only while exactly one touch is active. It sits one unit above
                // the touch at z -2 so it draws in front.
                parent.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y + 1, -2);
            }
        }

        if(Input.GetMouseButtonUp(0) && isDragging == true)
        {
            parent.GetComponent<DragPanel>().DropPanel();
            isDragging = false;
            LevelController.instance.isDragging = false;
        }
    }

    private void FixedUpdate()
    {
        if (LevelCompleted)
        {
            // Falls 0.2 units per physics step until ResetLocation clears the flag.
            transform.position = new Vector3(transform.position.x, transform.position.y - 0.2f, -2);
        }
    }

    void DisableColorClosestTile()
    {
    }

    public Tile getClosestValidTile()
    {
        // Only free grid tiles closer than 0.5 units qualify. Returns null when none does.
        float ClosestDistance = 0.5f;
        Tile placeholderTile = null;
        foreach (var tile in LevelController.instance.currentLevel.tiles)
        {
            float distance = Vector2.Distance(transform.position, tile.transform.position);
            if (distance < ClosestDistance && tile.IsSnapped == false)
            {
                placeholderTile = tile.GetComponent<Tile>();
                ClosestDistance = distance;
            }
        }
        return placeholderTile;
    }

}
