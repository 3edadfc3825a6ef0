/*
 * Turns a one-finger touch into downward moves of the grid's current piece, but only while that
 * piece is rotating. Update sends touch phases to OnPressing, OnDragging and OnRelease. These
 * share startMovePosition, movedPiece and swipeState. A press must come first, because drags and
 * releases are handled only while swipeState is pressed or moved. Distances and directions are
 * measured in viewport units, from the stored start point to the current touch, and both points
 * are read from SmoothCamera.
 */
using UnityEngine;

public class PiecesController : MonoBehaviour
{
    public static PiecesController instance;

    public Vector3 startMovePosition;
    public float startSwipeTime;
    public float minSwipeDistance = 0.05f;
    /// <summary>
    /// Viewport distance that counts as one downward step. Half of it is already enough to stop
    /// camera dragging in OnDragging.
    /// </summary>
    float minSwipePieceDistance = 0.03f;

    public bool movedPiece;
    /// <summary>
    /// Base threshold. OnPressing scales it by the screen aspect ratio to get minSwipeDistance.
    /// </summary>
    public float startMinSwipeDistance = 0.05f;
    public PieceBehaviour currentPiece;
    public bool useViewport;
    public enum SwipeDirection { None, Up , Down, Right, Left }

    public SwipeDirection lastSwipe = SwipeDirection.None;
    float swipeTimer = 0;

    public enum SwipeState {  pressed, moved, released, none }
    public SwipeState swipeState;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        swipeState = SwipeState.none;
    }

    void Update()
    {
        if (GridController.instance.currentPiece != null && GridController.instance.currentPiece.pState == PieceBehaviour.PieceState.Rotating && Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                OnPressing();
            }
            else if (swipeState == SwipeState.pressed || swipeState == SwipeState.moved)
            {
                // Drags are ignored once the grid's current piece is no longer the one captured at
                // the press.
                if (Input.GetTouch(0).phase == TouchPhase.Moved && currentPiece == GridController.instance.currentPiece)
                {
                    OnDragging();
                }
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    OnRelease();
                }
                if (Input.GetTouch(0).phase == TouchPhase.Canceled)
                {
                    OnRelease();
                }
            }
        }
    }

    public void OnPressing()
    {
        swipeState = SwipeState.pressed;
        movedPiece = false;
        currentPiece = GridController.instance.currentPiece;
        startMovePosition = SmoothCamera.instance.touchPosition;
        // Example: 0.05 on a 1920x1080 landscape screen gives 0.05 * 1.78, about 0.089.
        minSwipeDistance = startMinSwipeDistance * ((float)Screen.width / Screen.height);
    }

    public void OnDragging()
    {
        swipeState = SwipeState.moved;
        // At half a step of downward travel, the touch stops dragging the camera, so the swipe
        // works on the piece instead.
        if (GetSwipeDistance() >= minSwipePieceDistance/2f)
        {
            if (GetSwipeDirection() == SwipeDirection.Down)
            {
                SmoothCamera.instance.dragging = false;
            }
        }
        if (GetSwipeDistance() >= minSwipePieceDistance)
        {
            if (GetSwipeDirection() == SwipeDirection.Down)
            {
                GridController.instance.currentPiece.OnMove(SwipeDirection.Down);
                movedPiece = true;
                // Setting the state to none stops drag and release handling for this touch, so one
                // press gives at most one step here. The start point is then moved to the current
                // touch.
                swipeState = SwipeState.none;
                startMovePosition = SmoothCamera.instance.touchPosition;
            }
        }
    }

    public float GetSwipeDistance()
    {
        Vector2 pos = Camera.main.ScreenToViewportPoint(SmoothCamera.instance.touchPosition);
        Vector2 pos2 = Camera.main.ScreenToViewportPoint(startMovePosition);
        return Vector2.Distance(pos2, pos);
    }

    public SwipeDirection GetSwipeDirection()
    {
        Vector2 pos = Camera.main.ScreenToViewportPoint(SmoothCamera.instance.touchPosition);
        Vector2 pos2 = Camera.main.ScreenToViewportPoint(startMovePosition);

        SwipeDirection retorno = SwipeDirection.None;

        // The axis with the larger change decides the direction, and that change must exceed
        // minSwipePieceDistance, otherwise the result is None. Viewport y grows upward, so a start
        // above the touch means Down. Example: start (0.5, 0.6) and touch (0.52, 0.5) give |dy|
        // 0.1 > |dx| 0.02 and 0.1 > 0.03, so the result is Down.
        if(Mathf.Abs(pos2.x - pos.x) > Mathf.Abs(pos2.y - pos.y))
        {
            if (Mathf.Abs(pos2.x - pos.x) > minSwipePieceDistance)
            {
                if (pos2.x > pos.x)
                {
                    retorno = SwipeDirection.Left;
                }else{
                    retorno = SwipeDirection.Right;
                }
            }
        }else{
             if (Mathf.Abs(pos2.y - pos.y) > minSwipePieceDistance)
            {
                if (pos2.y > pos.y)
                {
                    retorno = SwipeDirection.Down;
                }else{
                    retorno = SwipeDirection.Up;
                }
            }
        }
        return retorno;
    }

    public void OnRelease()
    {
        swipeState = SwipeState.none;

        SwipeDirection dir = GetSwipeDirection();

        // A release with neither a completed step nor at least minSwipeDistance of travel does
        // nothing else.
        if (GetSwipeDistance() < minSwipeDistance && !movedPiece)
        {
            return;
        }
        else if (GetSwipeDistance() < minSwipePieceDistance)
        {
            if( dir == SwipeDirection.Down)
            {
                GridController.instance.currentPiece.OnMove(dir);
            }
        }
        // Reset so the next press starts with no step recorded.
        movedPiece = false;
    }
}
