/*
 * Slides a UI panel into its place each time it is turned on. Awake records the panel's anchored
 * position from the layout as the target. Start works out four starting points beyond the screen
 * edges and picks one according to WhereToMoveFrom. OnEnable puts the panel at that point, or at a
 * random one of the four when ComeFromRandomSide is set. Update then eases it toward the target
 * until it is within one unit.
 */
using UnityEngine;

public class MovePanel : MonoBehaviour
{
    public enum MoveFrom { UP, RIGHT, DOWN, LEFT }

    public float MovementSpeed;

    public MoveFrom WhereToMoveFrom;

    public bool ComeFromRandomSide;

    Vector2 disabledPosition;
    Vector2 enabledPosition;

    RectTransform rectTransform;

    bool isMovingEnabled;

    float offsetY;
    float offsetX;

    Vector2[] Sides = new Vector2[4];
    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        enabledPosition = rectTransform.anchoredPosition;
        offsetY = rectTransform.anchoredPosition.y;
        offsetX = rectTransform.anchoredPosition.x;
    }

    private void Start()
    {
        // Offsets come from Screen.height with integer division. With a height of 1920, UP and
        // RIGHT give 960, LEFT gives -960 and DOWN gives -1920; the other axis keeps the panel's
        // own position.
        Sides[0] = new Vector2(offsetX, Screen.height - Screen.height / 2);
        Sides[1] = new Vector2(Screen.height - Screen.height / 2, offsetY);
        Sides[2] = new Vector2(offsetX, (-Screen.height - Screen.height) / 2);
        Sides[3] = new Vector2(-(Screen.height - Screen.height / 2), offsetY);

        switch (WhereToMoveFrom)
        {
            case MoveFrom.UP:
                disabledPosition = Sides[0];
                break;
            case MoveFrom.RIGHT:
                disabledPosition = Sides[1];
                break;
            case MoveFrom.DOWN:
                disabledPosition = Sides[2];
                break;
            case MoveFrom.LEFT:
                disabledPosition = Sides[3];
               break;
            default:
                disabledPosition = new Vector2(0, 0);
                break;
        }

        rectTransform.anchoredPosition = disabledPosition;
    }

    private void OnEnable()
    {
        if (ComeFromRandomSide)
        {
            // The int overload of Random.Range excludes its upper end, so the result is 0 to 3 and
            // any of the four sides can come up.
            int randomSide = Random.Range(0, Sides.Length);
            rectTransform.anchoredPosition = Sides[randomSide];
        }
        else
        {
            rectTransform.anchoredPosition = disabledPosition;
           
        }

        isMovingEnabled = true;
    }

    public void SetMoveFrom(string wherefrom)
    {
        // Enum.Parse is case-sensitive here and takes only "UP", "RIGHT", "DOWN" or "LEFT" (or a
        // number); any other string throws ArgumentException.
        WhereToMoveFrom = (MoveFrom)System.Enum.Parse(typeof(MoveFrom), wherefrom);
        switch (WhereToMoveFrom)
        {
            case MoveFrom.UP:
                disabledPosition = Sides[0];
                break;
            case MoveFrom.RIGHT:
                disabledPosition = Sides[1];
                break;
            case MoveFrom.DOWN:
                disabledPosition = Sides[2];
                break;
            case MoveFrom.LEFT:
                disabledPosition = Sides[3];
                break;
            default:
                disabledPosition = new Vector2(0, 0);
                break;
        }
    }

    private void OnDisable()
    {
        // Moved back off screen so the panel does not flash in place the next time it is turned
        // on.
        rectTransform.anchoredPosition = disabledPosition;
       
    }

    private void Update()
    {
        if (isMovingEnabled)
        {
            if (Vector2.Distance(enabledPosition, rectTransform.anchoredPosition) > 1f)
            {
                // Each frame covers a fraction Time.deltaTime * MovementSpeed of the remaining
                // gap. At 60 frames per second with a speed of 6 that is a tenth, so the panel
                // slows as it nears the target. Lerp clamps, so a fraction of 1 or more reaches
                // the target at once.
                rectTransform.anchoredPosition = Vector2.Lerp(rectTransform.anchoredPosition, enabledPosition, Time.deltaTime * MovementSpeed);
            }
            else
            {
                // Snaps the last unit so the motion ends exactly on the layout position and stops.
                rectTransform.anchoredPosition = enabledPosition;
                isMovingEnabled = false;
            }
        }
    }
}
