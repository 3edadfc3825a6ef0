/*
 * Moves the main camera sideways along the grid's columns and keeps the current piece's column in
 * step with it. In Swipe mode, Update passes touches to ProcessBoardDrag, which pans with the
 * finger and, while the piece is rotating, moves the piece to the column under the camera center.
 * In Buttons mode, OnPressLeft and OnPressRight step one column at once and Update repeats the
 * step while the button is held. Each step changes the piece's column and starts CenterOnBlock,
 * which eases the camera onto that column. currentColumnID is the shared column index, and
 * movingCamera stops a step from starting a second centering coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmoothCamera : MonoBehaviour 
{
    public enum CameraState { Scrolling, Centering, None }
    public enum CameraType { Buttons, Swipe }
    public CameraType cameraType;

    public static SmoothCamera instance;

    public Vector3 targetPosition;
    private Vector3 velocity = Vector3.one * 0.5f;
    public float smooth;
    public float dampingFactor = 0.1f;
    public float dragVel = 0.1f;
    public float smoothTime = 0.3f;
    public float xSpeed = 12f;
    public float scrollSpeed = 10f;

    public float dampTime = 0.2f;

    public bool repositioning = false;

    Transform mTrans;

    public float minX, maxX;

    public CameraState gameCameraState;

    public bool dragging;
    public bool isDamping;

    Vector2 dragVelocity;

    Vector3 lastDirection;

    float targetPositionXOnDamping;

    public float currentXPosition;
    public float centerXPosition;

    public float difference;

    float scrollStartX;

    public Vector3 cameraStartPosition;
    /// <summary>
    /// Seconds a button must be held before each repeated step.
    /// </summary>
    float pressTimeToMove = 0.15f;
    public MovingSide moveDirection;
    public float pressTimer = 0f;
    public bool movingCamera;
    float cameraSmoothTime = 0.2f;

    public enum MovingSide { Right, Left, None }
    public int currentColumnID = 0;

    void Awake()
    {
        instance = this;
        mTrans = transform;
    }

    void Start()
    {
        dragVelocity = new Vector2(dragVel * Screen.width / Screen.height, dragVel);
        gameCameraState = CameraState.None;

        // Kept so SetInitCamera and the shop's ResetCamera can return here.
        cameraStartPosition = transform.position;
        Invoke("SetInitCamera", 0.1f);
    }

    public void SetInitCamera()
    {
        transform.position = cameraStartPosition;
        Vector3 pos = transform.position;
        // Camera x is the first column's x plus (round(cameraBlockSize / 2) + 2) block widths.
        // Mathf.RoundToInt rounds halves to even, so cameraBlockSize 7 gives 4 + 2 = column 6.
        pos.x = GridController.instance.columns[0].blocks[0].position.x + (Mathf.RoundToInt(GridController.instance.cameraBlockSize / 2f) + 2) * GridController.instance.blockSize.x;

        currentColumnID = Mathf.RoundToInt(GridController.instance.cameraBlockSize / 2f) + 2;
        transform.position = pos;
    }

    public Vector3 touchPosition
    {
        get
        {
            // Reads touch 0; callers check Input.touchCount first.
            return Input.GetTouch(0).position;
        }
    }

    void Update()
    {
        if (cameraType == CameraType.Swipe)
        {
            bool touch = false;
            if (GridController.instance.currentPiece != null && Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    touch = true;
                }
            
                if(touch)
                    ProcessBoardDrag();
            }
        }
        else if(moveDirection != MovingSide.None)
        {
            pressTimer += Time.deltaTime;
            // Move resets pressTimer, so a held button steps once per pressTimeToMove.
            if (pressTimer / pressTimeToMove > 1f)
            {
                if (moveDirection == MovingSide.Right)
                    MoveRight();
                else
                    MoveLeft();
            }
        }
    }

    public void OnPressLeft(bool pressed)
    {
        if (pressed)
        {
            moveDirection = MovingSide.Left;
            MoveLeft();
            
        }
        else
        {
            // Releasing one button while the other direction is active does not cancel it.
            if (moveDirection == MovingSide.Right)
                return;
            moveDirection = MovingSide.None;
            pressTimer = 0f;
        }
    }

    public void OnPressRight(bool pressed)
    {
        if (pressed)
        {
            moveDirection = MovingSide.Right;
            MoveRight();
        }
        else
        {
            if (moveDirection == MovingSide.Left)
                return;
            moveDirection = MovingSide.None;
            pressTimer = 0f;
        }
    }

    public void MoveRight()
    {
        pressTimer = 0f;

        // While rotating, the piece's own column is the starting point for the step.
        if (GridController.instance.currentPiece.pState == PieceBehaviour.PieceState.Rotating)
        {
            currentColumnID = GridController.instance.currentPiece.columnID;
        }

        bool correctID = GridController.instance.InsideGrid(currentColumnID + 1,0);

        // Steps stay within the grid and within bounds derived from cameraBlockSize, which keep a
        // margin of columns on each side. On the left, cameraBlockSize 7 gives floor(3.5) = 3, so
        // column 3 is the lowest a left step reaches.
        if (correctID && currentColumnID < GridController.instance.tamX - Mathf.RoundToInt(GridController.instance.cameraBlockSize/2))
        {
            currentColumnID++;
            GridController.instance.currentPiece.ChangeColumn(currentColumnID);

            if (!movingCamera)
            {
                StartCoroutine("CenterOnBlock");
            }
        }
    }

    public void MoveLeft()
    {
        pressTimer = 0f;
        if (GridController.instance.currentPiece.pState == PieceBehaviour.PieceState.Rotating)
        {
            currentColumnID = GridController.instance.currentPiece.columnID;
        }

        bool correctID = GridController.instance.InsideGrid(currentColumnID - 1, 0);

        if (correctID && currentColumnID > Mathf.FloorToInt(GridController.instance.cameraBlockSize / 2f))
        {
            currentColumnID--;
            GridController.instance.currentPiece.ChangeColumn(currentColumnID);

            if (!movingCamera)
            {
                StartCoroutine("CenterOnBlock");
            }
        }
    }

    public IEnumerator TutorialBehaviour()
    {
        cameraSmoothTime = 1f;
        // Steps right once a second, with 1-second centering, until the tutorial passes its Vanish
        // step, then restores 0.2 seconds.
        while (HUDController.instance.currentTutorial <= (int)TutorialBlock.TutorialStep.Vanish)
        {
            MoveRight();

            yield return new WaitForSeconds(1f);
        }
        cameraSmoothTime = 0.2f;
    }

    public void ProcessBoardDrag()
    {
        if (dragging)
        {
            bool touching = false;
            bool unpress = false;

            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                touching = true;
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                unpress = true;
            }

            if (touching)
            {
                currentXPosition = Camera.main.ScreenToWorldPoint(touchPosition).x;
                difference = centerXPosition - currentXPosition;
                
                Vector3 pos2 = mTrans.position;
                // Pans by the offset since the press, clamped to the grid's GetMinX and GetMaxX.
                pos2.x = Mathf.Clamp(pos2.x + difference, GridController.instance.GetMinX(), GridController.instance.GetMaxX());
                transform.position = pos2;
                // Used only on release to derive smoothTime.
                targetPositionXOnDamping = (mTrans.position.x + difference) * dampingFactor;
                
                // Window of one block width around the camera's x. The first column whose base
                // block falls inside it becomes the piece's column.
                float xMinCameraPos = Camera.main.transform.position.x - GridController.instance.blockSize.x/2;
                float xMaxCameraPos = Camera.main.transform.position.x + GridController.instance.blockSize.x / 2;
                if (GridController.instance.currentPiece.pState == PieceBehaviour.PieceState.Rotating)
                {
                    BlockColumn col = GridController.instance.columns.Find(bc => bc.blocks[0].position.x > xMinCameraPos && bc.blocks[0].position.x < xMaxCameraPos);
                    if (col != null)
                    {
                        if (currentColumnID != col.id)
                        {
                            currentColumnID = col.id;
                            GridController.instance.currentPiece.ChangeColumn(currentColumnID);
                        }
                    }
                }
            }


            if (unpress)
            {
                // The gap is clamped to ±0.4 and then to 0.15 to 1, so a negative or small gap
                // gives 0.15. Example: -0.3 gives 0.15, and 0.4 gives 0.4.
                float smoothDifference = targetPositionXOnDamping - transform.position.x;
                float maxSmoothDifference = 0.4f;

                smoothDifference = Mathf.Clamp(smoothDifference, -maxSmoothDifference, maxSmoothDifference);

                smoothTime = smoothDifference;
                smoothTime = Mathf.Clamp(smoothTime, 0.15f, 1f);

                OnPress(false);
            }
        }
        else
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                OnPress(true);
            }
        }
    }

    public void OnPress(bool press)
    {
        if (press)
        {
            dragging = true;
            currentXPosition = Camera.main.ScreenToWorldPoint(touchPosition).x;
            centerXPosition = currentXPosition;
        }
        else
        {
            isDamping = true;
            dragging = false;
        }
    }

    public IEnumerator CenterOnBlock()
    {
        movingCamera = true;

        // The target column is fixed for this run. If the piece's column or currentColumnID
        // changes meanwhile, the coroutine starts a fresh run from the current camera x and ends
        // this one, leaving movingCamera set.
        int currColumn = currentColumnID;
        if (GridController.instance.currentPiece.pState == PieceBehaviour.PieceState.Rotating)
        {
            currColumn = GridController.instance.currentPiece.columnID;
        }
        float tim = 0;

        float initialPosX = Camera.main.transform.position.x;
        float centerTime = cameraSmoothTime;
        // The target is the column's bottom block x minus half a block width.
        float finalPos = GridController.instance.columns[currColumn].blocks[0].position.x - GridController.instance.blockSize.x / 2;

        while (tim / centerTime < 1f)
        {
            tim += Time.deltaTime;

            if (GridController.instance.currentPiece != null)
            {
                if (currColumn != GridController.instance.currentPiece.columnID)
                {
                    if (GridController.instance.currentPiece.pState == PieceBehaviour.PieceState.Rotating)
                    {
                        StartCoroutine("CenterOnBlock");
                        yield break;
                    }
                }

                if (currColumn != currentColumnID)
                {
                    StartCoroutine("CenterOnBlock");
                    yield break;
                }
            }

            float xPos = Mathf.Lerp(initialPosX, finalPos, tim / centerTime);

            Vector3 pos = Camera.main.transform.position;
            pos.x = xPos;
            Camera.main.transform.position = pos;

            yield return null;
        }

        // Resetting moveDirection here also ends any held-button repeat in Buttons mode.
        moveDirection = MovingSide.None;
        movingCamera = false;
    }
}
