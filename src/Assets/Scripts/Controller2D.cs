/*
 * Moves the player character right one grid column per step by rolling it a quarter turn, and ends
 * the run at a wall or where there is no ground. SetCharacter resets the character and starts
 * CharacterLife, a loop that classifies the next column with GetNextPosition, turns the body
 * through RotateObject while moving it along a curve when needed, then reports the step to
 * GameController and GridController and advances columnID. CheckApple collects apples halfway
 * through a step, and after OnGiveApple the loop pauses in EatingApple between steps until its
 * countdown ends.
 */
using UnityEngine;
using System.Collections;

public class Controller2D : MonoBehaviour {
	
	public enum PivotType { Center, BottomRight, BottomLeft, TopRight, TopLeft };
	public enum PositionType { Block, Fall, Climb, JumpDown, Normal};
	
	public static Controller2D instance;
	public PivotType currentPivot;
	
	public Transform mPivot;
	
	public AnimationCurve climbCurve;
	public AnimationCurve jumpDownCurve;
	
	/// <summary>
	/// Seconds per step, shrinking as the run goes on: columnID 150 gives 0.7, 450 gives 0.5, and
	/// 500 or more gives 0.45.
	/// </summary>
	private float speed{
		get{
			if(columnID < 100){
				return 0.75f;
			}else if(columnID < 200){
        return 0.7f;
      }else if(columnID < 300){
        return 0.65f;
      }else if(columnID < 300){
        return 0.6f;
      }else if(columnID < 400){
        return 0.55f;
      }else if(columnID < 500){
        return 0.5f;
      }else{
        return 0.45f;
      }
		}
	}
	/// <summary>
	/// Column the character stands on; set to 1 by SetCharacter and incremented after every
	/// completed step.
	/// </summary>
	public int columnID;
	/// <summary>
	/// Columns advanced since the start, because columnID begins at 1.
	/// </summary>
	public int mScore{
    get{
      return columnID - 1;
    }
  }
  
  /// <summary>
  /// Corner used as the roll pivot; CharacterLife advances it one corner before each step.
  /// </summary>
  public PivotType lastPivot;
  
  public bool eatingApple;
  public UILabel appleLabelTimer;
  public GameObject eatApple_effect;    
  public AnimationCurve rotationCurve;
  private float eatTime = 5;
  public Camera camera2D;
  
  void Awake(){
    instance = this;
  }
  
  /// <summary>
  /// Runs on every activation, so each SetActive(true) from GameController restarts the run from
  /// column 1.
  /// </summary>
  void OnEnable(){
    SetCharacter();
  }
  
  /// <summary>
  /// Puts the child pivot at a local corner, ±0.64 on each axis; Center, or any value not listed,
  /// leaves it at the local origin.
  /// </summary>
  public void SetPivot(PivotType pivot){
    Vector3 pivotPos = Vector3.zero;
    switch(pivot){
      case PivotType.BottomRight:
        pivotPos = new Vector3(0.64f, -0.64f, 0);
        break;
      case PivotType.BottomLeft:
        pivotPos = new Vector3(-0.64f, -0.64f, 0);
        break;
      case PivotType.TopLeft:
        pivotPos = new Vector3(-0.64f, 0.64f, 0);
        break;
      case PivotType.TopRight:
        pivotPos = new Vector3(0.64f, 0.64f, 0);
        break;
    }
    mPivot.localPosition = pivotPos;
  }
  
  public void SetCharacter(){        
    // A Rigidbody2D is only added when the character falls off, so removing it keeps physics from
    // moving the restarted character.
    if(gameObject.GetComponent<Rigidbody2D>()){
      Destroy(gameObject.GetComponent<Rigidbody2D>());
    }
    columnID = 1;
    Block initialBlock = GridController.instance.columns[columnID].blocks[GridController.groundHeight];    
    Vector3 pos = initialBlock.position;
    transform.position = pos;
    transform.rotation = Quaternion.identity;
    // After the first advance this makes the first step pivot on BottomRight.
    lastPivot = PivotType.BottomLeft;
    GetComponent<SpriteRenderer>().sprite = ShopManager.instance.selectedItem.skinSprite;
    GetComponent<SpriteRenderer>().color = ShopManager.instance.selectedItem.c;
    StartCoroutine("CharacterLife");
  }
  
  public IEnumerator CharacterLife(){
    while(true){
      float timer = 0;
      float heightTimer = 0;
      float lerpTime = speed;
      Vector3 pos = transform.position;
      // Probes from one block to the right and 8 units up, casting down to find the ground of the
      // next column.
      PositionType posType = GetNextPosition( pos,Vector3.right * GridController.instance.blockSize.x + Vector3.up * 8);
      Vector3 finalPos = Vector3.zero;
      
      // mPivot is set in local space and the body turns -90 degrees about z each step, so,
      // starting unrotated, moving one corner per step keeps the pivot on the world bottom-right
      // corner; center-pivot steps also turn, so the cycle advances for them too.
      if(lastPivot == PivotType.BottomLeft){
        lastPivot = PivotType.BottomRight;
      }else if(lastPivot == PivotType.BottomRight){
        lastPivot = PivotType.TopRight;
      }else if(lastPivot == PivotType.TopRight){
        lastPivot = PivotType.TopLeft;
      }else if(lastPivot == PivotType.TopLeft){
        lastPivot = PivotType.BottomLeft;
      }
      
			switch(posType){
				// A wall ends the run before any movement or score.
				case PositionType.Block:
					AudioManager.instance.PlayClip("negativeSound");
					SetPivot(PivotType.Center);
          GameController.instance.OnLost();
					yield break;
				case PositionType.Climb:
					AudioManager.instance.PlayClip("jump");
					SetPivot(PivotType.Center);
					// Climb and JumpDown aim one block right and one block up or down; Fall keeps
					// the height and leaves the drop to the check after the step.
					finalPos = pos + Vector3.right * GridController.instance.blockSize.x + Vector3.up * GridController.instance.blockSize.y;
					break;
				case PositionType.JumpDown:
					AudioManager.instance.PlayClip("jump");
					SetPivot(PivotType.Center);
					finalPos = pos + Vector3.right * GridController.instance.blockSize.x - Vector3.up * GridController.instance.blockSize.y;
					break;
				case PositionType.Normal:
					SetPivot(lastPivot);
					finalPos = pos + Vector3.right * GridController.instance.blockSize.x;
					break;
				case PositionType.Fall:
					SetPivot(PivotType.Center);
					finalPos = pos + Vector3.right * GridController.instance.blockSize.x;
					break;
			}
			
      // Fires halfway through the step, before columnID is incremented.
      Invoke("CheckApple", speed/2);
      if(posType != PositionType.Normal){
        StartCoroutine( RotateObject(mPivot.position, Vector3.forward, -90f, lerpTime));
        // heightTimer ends the loop after lerpTime seconds, while timer runs twice as fast, so the
        // clamped Lerp reaches finalPos halfway and holds; the rotation runs alongside, not
        // awaited.
        while (heightTimer / lerpTime < 1){
          timer += Time.deltaTime * 2;
          heightTimer += Time.deltaTime;
          Vector3  pos2 = Vector3.Lerp(pos, finalPos, timer / lerpTime);
          if(posType == PositionType.Climb){
            float height = climbCurve.Evaluate(heightTimer/lerpTime);
            float v = height * GridController.instance.blockSize.y;
            // The Lerp's y is replaced by the curve value times block height, so the end height
            // comes from the curve's value at 1.
            pos2.y = pos.y + v;
            transform.position = pos2;
          }else if(posType == PositionType.JumpDown){
            float height = jumpDownCurve.Evaluate(heightTimer/lerpTime);
            float v = height * GridController.instance.blockSize.y;
            pos2.y = pos.y + v;
           transform.position = pos2;
          }else if(posType == PositionType.Fall){
            transform.position = pos2;
          }
          yield return null;
        }
        
      }else{        
        // On flat ground the roll about the corner pivot alone carries the character forward, so
        // the step waits for it.
        yield return StartCoroutine(RotateObject(mPivot.position, Vector3.forward,  -90f, lerpTime));
      }      

      // OnMoveCharacter receives the columnID from before the increment.
      GameController.instance.AddScore();
      GridController.instance.OnMoveCharacter(columnID);
      columnID++;
      
      // After a Fall step the ground is probed straight down; if it is still missing, a
      // Rigidbody2D lets physics drop the character and the run is lost.
      if(posType == PositionType.Fall){
        posType = GetNextPosition(transform.position, Vector3.up * 8);
        if(posType == PositionType.Fall){
          AudioManager.instance.PlayClip("negativeSound");
          gameObject.AddComponent<Rigidbody2D>();
          GameController.instance.OnLost();      
          yield break;
        }
      }else if(eatingApple){
        yield return StartCoroutine("EatingApple");
      }      
    }
  }
  
  /// <summary>
  /// Takes the columnID column's apple when it is both flagged and present, and clears both so it
  /// is not taken twice.
  /// </summary>
  public void CheckApple(){
    BlockColumn column = GridController.instance.columns[columnID];
    if(column.hasApple && column.apple != null){
      column.apple.GetComponent<PoolItem>().Recycle();
      column.apple = null;
      column.hasApple = false;
      GameController.instance.OnTakeApple();
      AudioManager.instance.PlayClip("takeApple");
    }
  }
  
  /// <summary>
  /// Turns around a fixed world point over rotateTime seconds, shaped by rotationCurve and then
  /// SmoothStep; each frame applies only the change since the last frame.
  /// </summary>
  public IEnumerator RotateObject (Vector3 point, Vector3 axis, float rotateAmount, float rotateTime)
  {
    float step = 0.0f;
    float rate = 1.0f/rotateTime;
    float smoothStep = 0.0f;
    float lastStep = 0.0f;
    while (step < 1.0) {
      step += Time.deltaTime * rate;
      smoothStep = Mathf.SmoothStep(0.0f, 1.0f, rotationCurve.Evaluate(step));
      transform.RotateAround(point, axis, rotateAmount * (smoothStep-lastStep));
      lastStep = smoothStep;
      yield return null;
    }
    // An overshooting last frame adds the remaining fraction so the total equals rotateAmount; a
    // last smoothed value of 0.97 gets a final 3%.
    if(step > 1.0){
      transform.RotateAround(point, axis, rotateAmount * (1-lastStep));
    }
  }
  
  public void OnRestart(){
    PoolManager.RecicleAll();
    Application.LoadLevel(1);
  }
  
  /// <summary>
  /// Compares the downward hit with currPos.y: no hit, or more than 1.8 block widths below, gives
  /// Fall; more than one block height above gives Block; any height above gives Climb; more than
  /// one block width below gives JumpDown. With 1-unit blocks, 0.5 above is Climb, 1.2 below
  /// JumpDown and 2 below Fall.
  /// </summary>
  public PositionType GetNextPosition(Vector3 currPos, Vector3 checkDir){
    RaycastHit2D hit = Physics2D.Raycast(currPos + checkDir, Vector2.down);
    if(hit.collider == null || hit.point.y < currPos.y - GridController.instance.blockSize.x * 2 * 0.9f){
      return PositionType.Fall;    
    }else if(hit.point.y > currPos.y + GridController.instance.blockSize.y){
      return PositionType.Block;
    }else if(hit.point.y > currPos.y){
      return PositionType.Climb;
    }else if(hit.point.y < currPos.y - GridController.instance.blockSize.x){
      return PositionType.JumpDown;
    }
    return PositionType.Normal;
  }
  
  public void OnGiveApple(){
    eatingApple = true;    
    // The eatTime timer starts now, while EatingApple starts only after the current step.
    Invoke("AppleFinished", eatTime);    
  }
  
  public IEnumerator EatingApple(){
    float timer = 0;
    Vector3 characterWorldPos = transform.position + Vector3.up * GridController.instance.blockSize.y;
    // Main camera to screen to camera2D puts the label over the character in UI space; this is
    // repeated every frame as it moves.
    Vector3 screenPos = Camera.main.WorldToScreenPoint(characterWorldPos);
    Vector3 camera2DPos = camera2D.ScreenToWorldPoint(screenPos);
    eatApple_effect = PoolManager.Spawn("apple_effect").gameObject;
    eatApple_effect.transform.position = transform.position;
    appleLabelTimer.transform.position = camera2DPos;
    NGUITools.SetActive(appleLabelTimer.gameObject, true);
    
    int biteCount = 0;

    while(timer < eatTime){
      timer += Time.deltaTime;
      // One bite per whole second passed, none in the last half second; with eatTime 5 that is
      // five bites, the first on the first frame.
      if(timer > biteCount && eatTime - timer > 0.5f){
        biteCount++;
        AudioManager.instance.PlayClip(Random.value > 0.5f ? "bite1": "bite2");      
      }
      characterWorldPos = transform.position + Vector3.up * GridController.instance.blockSize.y;
      screenPos = Camera.main.WorldToScreenPoint(characterWorldPos);
      camera2DPos = camera2D.ScreenToWorldPoint(screenPos);
      appleLabelTimer.transform.position = camera2DPos;
      appleLabelTimer.text = Mathf.RoundToInt( eatTime - timer ).ToString();
      yield return null;
    }
    
    NGUITools.SetActive(appleLabelTimer.gameObject, false);    
    AppleFinished();
  }
  
  /// <summary>
  /// Reached from both the invoked timer and EatingApple; the null check keeps a second call from
  /// recycling again.
  /// </summary>
  public void AppleFinished(){
    eatingApple = false;
    if(eatApple_effect != null){
      eatApple_effect.GetComponent<PoolItem>().Recycle();
    }
    eatApple_effect = null;
  }
}
