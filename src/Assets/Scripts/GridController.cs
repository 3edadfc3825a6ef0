using UnityEngine;
using System.Collections.Generic;

public class GridController : MonoBehaviour {

	public static GridController instance;

	public int tamX = 400;
	// Pieces are made at row tamY - 4: above the rows that the camera shows (up to 11) and the pieces stacked on them.
	public int tamY = 24;
	public Vector3 origin;
	public Vector2 blockSize = new Vector2(1.28f, 1.28f);
	public float cameraBlockSize = 14;
	public List<BlockColumn> columns;
	public TerrainType currentTerrain;
	public AnimationCurve pieceFallCurve;

	public PieceBehaviour currentPiece;
	public int lastColumn;

	public int vanishDistance = 6;
	public float vanishChance = 0.2f;
	public float appleChance = 0.05f;

	// Rows 0 to 4 are ground: the character walks on row 5.
	public const int groundHeight = 5;

	bool tutorialMode;
	bool creatingPieces;
	GameObject pieceObject;

	// Tetrominoes as [columns, rows], row 0 at the bottom.
	int[][,] tetrominoes = {
		new int[,] { { 1, 1 }, { 1, 1 } },
		new int[,] { { 1, 1, 1, 1 } },
		new int[,] { { 1, 0 }, { 1, 1 }, { 1, 0 } },
		new int[,] { { 1, 1, 1 }, { 1, 0, 0 } },
		new int[,] { { 1, 0, 0 }, { 1, 1, 1 } },
		new int[,] { { 1, 0 }, { 1, 1 }, { 0, 1 } },
		new int[,] { { 0, 1 }, { 1, 1 }, { 1, 0 } }
	};

	void Awake(){
		instance = this;
	}

	void Start(){
		columns = new List<BlockColumn>();
		for(int x = 0; x < tamX; x++){
			BlockColumn column = new BlockColumn();
			column.id = x;
			column.blocks = new Block[tamY];
			for(int y = 0; y < tamY; y++){
				Block block = new Block();
				block.xPos = x;
				block.yPos = y;
				block.position = origin + new Vector3(x * blockSize.x, y * blockSize.y, 0);
				column.blocks[y] = block;
			}
			columns.Add(column);
			Flatten(column);
		}
		OnRecalculateTextureInRange(0, tamX);
		ShopManager.instance.GenerateSkins();
	}

	void Update(){
		if(creatingPieces && currentPiece == null){
			// PieceBehaviour destroys itself after landing, so currentPiece compares equal to null
			// and the next piece spawns here in the column the last one was dropped from.
			CreatePiece(lastColumn);
		}
	}

	public bool InsideGrid(int x, int y){
		return x >= 0 && x < tamX && y >= 0 && y < tamY;
	}

	public float GetMinX(){
		// With cameraBlockSize 14, the camera's limits are column 7 and column 393.
		return columns[Mathf.FloorToInt(cameraBlockSize / 2f)].blocks[0].position.x;
	}

	public float GetMaxX(){
		return columns[tamX - Mathf.RoundToInt(cameraBlockSize / 2f)].blocks[0].position.x;
	}

	#region Terrain
	public void OnRecalculateTextureInRange(int start, int count){
		for(int x = start; x < start + count; x++){
			// Columns outside the grid are skipped, so callers may pass a start of -1, as
			// PieceBehaviour does for the column left of a landed piece.
			if(!InsideGrid(x, 0)) continue;
			BlockColumn column = columns[x];
			for(int y = 0; y < tamY; y++){
				Block block = column.blocks[y];
				if(!block.busy){
					if(block.sprite != null){
						block.sprite.GetComponent<PoolItem>().Recycle();
						block.sprite = null;
					}
					continue;
				}
				if(block.sprite == null){
					block.sprite = PoolManager.Spawn("tetrisPiece", block.position);
				}
				block.sprite.GetComponent<BoxCollider2D>().enabled = true;
				SpriteRenderer sr = block.sprite.GetComponent<SpriteRenderer>();
				sr.color = Color.white;
				// A block gets grass when it is the highest row or when the block above it is
				// empty; any other busy block gets dirt.
				bool top = y == tamY - 1 || !column.blocks[y + 1].busy;
				sr.sprite = top ? currentTerrain.grass : currentTerrain.dirt;
			}
			if(column.hasApple){
				if(column.apple == null){
					column.apple = PoolManager.Spawn("apple").gameObject;
				}
				column.apple.transform.position = column.blocks[TopBlock(column) + 1].position;
			}
		}
	}

	int TopBlock(BlockColumn column){
		int top = tamY - 1;
		// Returns -1 when the column has no busy block.
		while(top >= 0 && !column.blocks[top].busy){
			top--;
		}
		return top;
	}

	/// <summary>
	/// Sets only the busy flags and the apple. Callers must run OnRecalculateTextureInRange
	/// afterwards to update the sprites.
	/// </summary>
	void Flatten(BlockColumn column){
		for(int y = 0; y < tamY; y++){
			column.blocks[y].busy = y < groundHeight;
		}
		if(column.apple != null){
			column.apple.GetComponent<PoolItem>().Recycle();
		}
		column.apple = null;
		column.hasApple = false;
	}

	public void OnMoveCharacter(int columnID){
		// The terrain changes 6 columns ahead of the character, so the player sees it before
		// arriving.
		int x = columnID + vanishDistance;
		if(tutorialMode || !InsideGrid(x, 0)) return;

		BlockColumn column = columns[x];
		if(Random.value < vanishChance){
			int top = TopBlock(column);
			for(int y = top; y > top - 2 && y >= 0; y--){
				column.blocks[y].busy = false;
			}
			OnRecalculateTextureInRange(x, 1);
			// Redraws the falling preview, because lowering a column can change where the current
			// piece would land.
			currentPiece.ChangeColumn(currentPiece.columnID);
		}else if(!column.hasApple && Random.value < appleChance){
			column.hasApple = true;
			OnRecalculateTextureInRange(x, 1);
		}
	}

	public void CreateBlocksTowardsCharacter(){
		int characterColumn = Controller2D.instance.columnID;
		// Raises by one block each column from the piece's column down to two past the character.
		// With the character on 9 and the piece on 13, columns 13, 12 and 11 grow, and columns 9
		// to 13 are redrawn.
		for(int x = currentPiece.columnID; x > characterColumn + 1; x--){
			BlockColumn column = columns[x];
			column.blocks[TopBlock(column) + 1].busy = true;
		}
		OnRecalculateTextureInRange(characterColumn, currentPiece.columnID - characterColumn + 1);
	}

	public void PrepareTerrainForShop(){
		// Columns 8 to last inclusive are flattened, which is last - 7 columns.
		int last = 8 + Mathf.RoundToInt((ShopManager.instance.items.Count - 1) * ShopManager.instance.skinRate);
		for(int x = 8; x <= last; x++){
			Flatten(columns[x]);
		}
		OnRecalculateTextureInRange(8, last - 7);
		HUDController.instance.banderaBestScore.SetActive(false);
	}

	public void PrepareTerrainForGame(){
		OnRecalculateTextureInRange(0, tamX);
	}

	public void ShowTutorials(bool show){
		if(show){
			HUDController.instance.SetActiveTutorials();
		}else{
			foreach(GameObject go in HUDController.instance.tweenTutorials){
				NGUITools.SetActive(go, false);
			}
		}
	}
	#endregion

	#region Game
	public void OnStartGame(){
		tutorialMode = GameController.instance.tutorialPlayTime;
		ShowTutorials(false);

		// bestScore + 1 is used as a column index. A best score of 399 or more falls outside the
		// 400 columns, and then no flag is shown.
		int flagColumn = GameController.instance.bestScore + 1;
		if(InsideGrid(flagColumn, groundHeight)){
			HUDController.instance.SetFlag(columns[flagColumn].blocks[groundHeight].position);
		}

		creatingPieces = true;
		CreatePiece(SmoothCamera.instance.currentColumnID);
	}

	public void OnFinishTutorial(){
		tutorialMode = false;
	}

	public void OnLost(){
		creatingPieces = false;
	}

	public void OnRestartGame(){
		creatingPieces = false;
		if(currentPiece != null){
			currentPiece.RemovePiece();
		}
		Destroy(pieceObject);

		foreach(BlockColumn column in columns){
			Flatten(column);
		}
		OnRecalculateTextureInRange(0, tamX);
		ShowTutorials(true);
	}
	#endregion

	#region Pieces
	void CreatePiece(int column){
		Destroy(pieceObject);
		pieceObject = new GameObject("piece");
		currentPiece = pieceObject.AddComponent<PieceBehaviour>();
		currentPiece.fallCurve = pieceFallCurve;
		// four rows from the top: the piece stays inside the grid whichever way it is turned
		currentPiece.Init(columns[column].blocks[tamY - 4], tetrominoes[Random.Range(0, tetrominoes.Length)]);
		HUDController.instance.UpdateRotateButton();
	}

	public void OnRotatePiece(){
		currentPiece.OnRotate();
	}

	public void OnSetPiece(){
		// Only a piece that is still being placed can be dropped, so taps while it falls are
		// ignored.
		if(currentPiece.pState == PieceBehaviour.PieceState.Rotating){
			currentPiece.OnMove(PiecesController.SwipeDirection.Down);
		}
	}
	#endregion
}

[System.Serializable]
public class Block {
	public int xPos;
	public int yPos;
	public Vector3 position;
	public bool busy;
	public Transform sprite;
}

[System.Serializable]
public class BlockColumn {
	public int id;
	public Block[] blocks;
	public bool hasApple;
	public GameObject apple;
}

[System.Serializable]
public class TerrainType {
	public Sprite grass;
	public Sprite dirt;
	public string effectName;
	public List<string> backgrounds;
}
