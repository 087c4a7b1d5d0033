/*
 * Tracks whether a board slot holds a snapped piece, treating slots with Visible false as occupied
 * from the start, and each frame hides the slot's SpriteRenderer while snapped and shows it
 * otherwise.
 */
using UnityEngine;

public class Tile : MonoBehaviour
{    
    bool isHiden;
    public bool Visible = true;
    public bool IsTaken { get; set; }
    public bool IsSnapped { get; set; }
    public DragTile SnappedObject { get; set; }
    public bool TempSetDistanceCheck { get; set; }

    void Start()
    {
        if (!Visible)
        {
            IsSnapped = true;
            IsTaken = true;
        }
    }

    void Update()
    {
        if (IsSnapped)
        {
            // isHiden limits hiding to once per snap, while the unsnapped branch re-enables the
            // renderer every frame.
            if (!isHiden)
            {
                GetComponent<SpriteRenderer>().enabled = false;
                isHiden = true;
            }
        }
        else if (!IsSnapped)
        {
            GetComponent<SpriteRenderer>().enabled = true;
            isHiden = false;
        }
    }
}
