/*
 * Holds one falling piece, a grid of cells in array anchored at leftCornerBlock, from spawn until
 * it lands. Init and each rotation or column change rebuild its pooled cell sprites through
 * RemovePiece followed by UpdatePiece. UpdatePiecePrevisualization finds the landing row, stores
 * it in targetYPos, and draws preview sprites there. MoveDown then starts GoDown, which slides
 * each cell sprite to its matching preview sprite. On landing, GoDown marks the grid blocks busy
 * unless the player's column lies under the piece, then recycles the sprites and destroys this
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PieceBehaviour : MonoBehaviour {

	#region public fields
	/// <summary>
	/// ChangeColumn and OnRotate only act while the state is Rotating. MoveDown sets Falling, and
	/// GoDown sets Finished just before destroying the component.
	/// </summary>
	public PieceState pState;
	/// <summary>
	/// These are the lengths of array's first and second dimensions. Index i steps right from
	/// leftCornerBlock and j steps up. Init and rotation overwrite them.
	/// </summary>
	public int columnSize = 2;
	public int rowSize = 3;
	public Block leftCornerBlock;
	/// <summary>
	/// Holds the visible cell sprites. prev_pieces holds the preview sprites in the same i, j
	/// order, and GoDown relies on that order to pair them.
	/// </summary>
	public List<Transform> pieces;
	public List<Transform> prev_pieces;
	public int columnID; 
	#endregion

	#region private fields
	GameObject predictionSprite;
	float clickDuration = 0.1f;
	/// <summary>
	/// How many seconds the fall in GoDown lasts.
	/// </summary>
	float speed = 0.65f;
	#endregion

	#region hiden fields
	[HideInInspector]
	public int[,] array;
	public float clickLastTime;
	/// <summary>
	/// The row leftCornerBlock will sit on after landing. UpdatePiecePrevisualization sets it and
	/// GoDown reads it.
	/// </summary>
	public int targetYPos;
	Vector3 mouseStartPosition;
	public AnimationCurve fallCurve;
	#endregion
	
	#region methods
	/// <summary>
	/// Builds a matrix with the two dimensions swapped, where new[r, c] = old[c, width - 1 - r].
	/// For example, [[1, 0]] (1x2) becomes [[0], [1]] (2x1).
	/// </summary>
	int[,] RotateMatrixCounterClockwise(int[,] oldMatrix) {
		int[,] newMatrix = new int[oldMatrix.GetLength(1), oldMatrix.GetLength(0)];
		int newColumn, newRow = 0;

		for (int oldColumn = oldMatrix.GetLength(1) - 1; oldColumn >= 0; oldColumn--) {
			newColumn = 0;
			for (int oldRow = 0; oldRow < oldMatrix.GetLength(0); oldRow++) {
				newMatrix[newRow, newColumn] = oldMatrix[oldRow , oldColumn];
				newColumn++;
			}
			newRow++;
		}

		// As a side effect, columnSize and rowSize are updated to match the rotated shape.
		columnSize = newMatrix.GetLength(0);
		rowSize = newMatrix.GetLength(1);

		return newMatrix;
	}

	void OnDrawGizmos ()
	{
	}

	/// <summary>
	/// Lowers a trial row until some filled cell would rest on a busy block or the grid edge. For
	/// example, with an empty column, the corner at row 10 and a filled cell at j = 0, the trial
	/// row goes from 9 down to 0, where row -1 lies outside the grid, so targetYPos becomes 0.
	/// </summary>
	public void UpdatePiecePrevisualization ()
	{

		int yp = leftCornerBlock.yPos;
		bool contact = true;
		// The search starts one row below the current corner, so the result is never the current
		// row.
		yp--;

		while (contact)
		{
			for (int i = 0; i < columnSize; i++)
			{
				for (int j = 0; j < rowSize; j++)
				{
					if (array[i,j] == 1)
					{
						
						// Tests the block just below cell (i, j). A position outside the grid
						// counts as solid ground.
						if (GridController.instance.InsideGrid(leftCornerBlock.xPos + i, yp + j - 1))
						{
							Block targetBlock = GridController.instance.columns[leftCornerBlock.xPos + i].blocks[yp + j - 1];
							if (targetBlock.busy) 
							{
								contact = false;
							}
						}
						else 
						{
							contact = false;
						}
						

					}
				}
				
			}

			// The trial row only moves down when no filled cell found contact.
			if (contact) yp --;
		}

		targetYPos = yp;

		for (int i = 0; i < columnSize; i++)
		{
			for (int j = 0; j < rowSize; j++)
			{
				

				if (array[i,j] == 1)
				{
					// Each preview cell gets a pooled sprite drawn in front, at z -3, at its
					// landing block.
					GameObject newSprite = PoolManager.Spawn("prev_piece").gameObject;
					newSprite.GetComponent<SpriteRenderer>().sortingOrder = 15;
					Vector3 position = GridController.instance.columns[leftCornerBlock.xPos + i].blocks[yp + j].position;
					position.z = -3;
					newSprite.transform.position = position;
					prev_pieces.Add(newSprite.transform);
				}
			}
		}
	}

	void Update ()
	{
		
	}

	/// <summary>
	/// Must run before any other call, because it supplies array, the sizes, both sprite lists and
	/// the first set of sprites.
	/// </summary>
	public void Init (Block block, int[,] pieceArray)
	{
		array = pieceArray;
		columnSize = array.GetLength(0);
		rowSize = array.GetLength(1);
		columnID = block.xPos;

		prev_pieces = new List<Transform>();
		pieces = new List<Transform>();

		pState = PieceState.Rotating;
		transform.position = block.position;
		leftCornerBlock = block;
		UpdatePiece();
	}

	public void ChangeColumn (int currentColumnID)
	{
		if (pState == PieceState.Rotating)
		{
			columnID = currentColumnID;
			RemovePiece();
			UpdatePiece();
		}
	}
	
	/// <summary>
	/// Appends new sprites without clearing the lists, so callers run RemovePiece first, or Init
	/// creates fresh lists.
	/// </summary>
	public void UpdatePiece () {

		if (predictionSprite != null) Destroy(predictionSprite);

		// Re-anchors the corner to the same row in the column held by columnID.
		leftCornerBlock = GridController.instance.columns[columnID].blocks[leftCornerBlock.yPos];


		for (int i = 0; i < columnSize; i++)
		{
			for (int j = 0; j < rowSize; j++)
			{
				

				if (array[i,j] == 1)
				{
					GameObject newSprite = PoolManager.Spawn("tetrisPiece").gameObject;
					newSprite.GetComponent<BoxCollider2D>().enabled = false;
					newSprite.transform.position = GridController.instance.columns[leftCornerBlock.xPos + i].blocks[leftCornerBlock.yPos + j].position;
					newSprite.AddComponent<WorldPiece>().Init(i,j);
					pieces.Add(newSprite.transform);
					Color color = newSprite.GetComponent<SpriteRenderer>().color;
					// New sprites are fully transparent, and GoDown makes them opaque once the
					// fall begins.
					color.a = 0;
					newSprite.GetComponent<SpriteRenderer>().color = color; 
					newSprite.GetComponent<SpriteRenderer>().sortingOrder = 15;
				}
			}
		}

		// UpdateTexture runs after a tiny delay instead of inside this call.
		Invoke("UpdateTexture", 0.001f);

		if (GameController.instance.tutorialCompleted) 
			UpdatePiecePrevisualization();
	}

	/// <summary>
	/// Gives each cell grass if it is the highest filled cell in its column, and dirt otherwise.
	/// For example, a column [1, 1, 0] has topRow 1, so row 1 gets grass and row 0 gets dirt.
	/// </summary>
	public void UpdateTexture ()
	{

		foreach (Transform item in pieces) {
			WorldPiece piece = item.GetComponent<WorldPiece>();

			int topRow = rowSize - 1;

			for (int h = rowSize - 1; h >=0; h --)
			{
				if (array[piece.column, h] == 1)
				{
					break;
				}
				else topRow--;
			}

			if (piece.row == topRow)
			{
				item.GetComponent<SpriteRenderer>().sprite = GridController.instance.currentTerrain.grass;
			}
			else 
			{
				item.GetComponent<SpriteRenderer>().sprite = GridController.instance.currentTerrain.dirt;
			}
		}
	}



	public void OnMove (PiecesController.SwipeDirection direction)
	{
		switch (direction)
		{
		case PiecesController.SwipeDirection.Down :


			if (predictionSprite != null) Destroy(predictionSprite);

			MoveDown();

			break;


		case PiecesController.SwipeDirection.Right :

			
			// Checks the column just past the piece's right edge, while moving left checks the
			// column at x - 1.
			if (GridController.instance.InsideGrid(leftCornerBlock.xPos + columnSize, leftCornerBlock.yPos)) 
			{
				leftCornerBlock = GridController.instance.columns[leftCornerBlock.xPos + 1].blocks[leftCornerBlock.yPos];
				transform.position = leftCornerBlock.position;
				foreach (Transform piece in pieces)
				{
					piece.position += Vector3.right * GridController.instance.blockSize.x;
				}
				// While Rotating, this recycles the shifted sprites and respawns them in the new
				// column.
				ChangeColumn(leftCornerBlock.xPos);
			}

			break;


		case PiecesController.SwipeDirection.Left :

			if (GridController.instance.InsideGrid(leftCornerBlock.xPos - 1, leftCornerBlock.yPos)) 
			{
				
				leftCornerBlock = GridController.instance.columns[leftCornerBlock.xPos - 1].blocks[leftCornerBlock.yPos];
				transform.position = leftCornerBlock.position;
				foreach (Transform piece in pieces)
				{
					piece.position += Vector3.left * GridController.instance.blockSize.x;
				}
				ChangeColumn(leftCornerBlock.xPos);
			}

			break;
		}

		columnID = leftCornerBlock.xPos;

	}

	public void OnRotate ()
	{
		if (pState != PieceState.Rotating) return;
		// After rotation the width becomes rowSize, so the rotation is refused if the new right
		// edge, columnID + rowSize - 1, would leave the grid.
		if (!GridController.instance.InsideGrid(columnID + rowSize - 1, leftCornerBlock.yPos)) return;

		array = RotateMatrixCounterClockwise(array);

		AudioManager.instance.PlayClip("rotate");

		RemovePiece();
		UpdatePiece();
	}

	/// <summary>
	/// Recycles every cell and preview sprite to the pool, removes their WorldPiece components, and
	/// starts both lists empty.
	/// </summary>
	public void RemovePiece ()
	{

		foreach (Transform element in pieces)
		{
			Color color = element.GetComponent<SpriteRenderer>().color;
			color.a = 0;
			element.GetComponent<SpriteRenderer>().color = color; 

			if (element.gameObject.GetComponent<WorldPiece>())
			{
				Destroy(element.gameObject.GetComponent<WorldPiece>());
			}

			element.gameObject.GetComponent<PoolItem>().Recycle();
		}

		foreach (Transform element in prev_pieces)
		{
			element.gameObject.GetComponent<PoolItem>().Recycle();
		}

		pieces = new List<Transform>();
		prev_pieces = new List<Transform>();
	}

	public void MoveDown ()
	{
		// An empty preview means no landing row has been computed yet, for example before the
		// tutorial ends, so the drop is ignored.
		if (prev_pieces.Count == 0) return;
		AudioManager.instance.PlayClip("swipe");
		GridController.instance.lastColumn = columnID;
		pState = PieceState.Falling;

		foreach (Transform element in prev_pieces)
		{
			element.gameObject.GetComponent<PoolItem>().Recycle();
		}
		StartCoroutine("GoDown");
	}

	public IEnumerator GoDown ()
	{

		float timer = 0;
		float lerpTime = speed;

		List<Vector3> piecesStartPositions = new List<Vector3>();
		List<Vector3> piecesFinalPositions = new List<Vector3>();

		foreach (Transform item in pieces)
		{
			piecesStartPositions.Add(item.position);
		}

		// The target positions come from the preview sprites, which stay in prev_pieces until
		// RemovePiece clears it.
		foreach (Transform item in prev_pieces)
		{
			piecesFinalPositions.Add(item.position);
		}

		foreach (Transform item in pieces)
		{
			Color color = item.GetComponent<SpriteRenderer>().color;
			color.a = 1;
			item.GetComponent<SpriteRenderer>().color = color; 
		}

		// The loop ends once the elapsed time reaches speed. Each frame, fallCurve shapes how far
		// along each sprite is between its start and target.
		while (timer / lerpTime < 1)
		{
			timer += Time.deltaTime;
			int i = 0;
			foreach (Transform piece in pieces)
			{
				Vector3 v = Vector3.Lerp(piecesStartPositions[i], piecesFinalPositions[i], fallCurve.Evaluate(timer / lerpTime));
				piece.position = v;
				i++;
			}
			yield return null;
		}

		leftCornerBlock = GridController.instance.columns[leftCornerBlock.xPos].blocks[targetYPos];

		// Centres the landing effect under the piece. For example, 3 columns give an offset of 1
		// block (the middle column) and 2 columns give 0.5 block; the effect sits half a block
		// down, at the piece's bottom edge.
		float xMultiplier = columnSize / 2f - 0.5f;
		Vector3 effectPosition = leftCornerBlock.position;
		effectPosition.x += GridController.instance.blockSize.x * xMultiplier;
		effectPosition.y -= GridController.instance.blockSize.y * 0.5f;
		effectPosition.z = -5;

		PoolManager.Spawn(GridController.instance.currentTerrain.effectName, effectPosition);

		// If the player's column lies under the piece, the piece only plays a sound and leaves no
		// blocks behind.
		if (Controller2D.instance.columnID >= leftCornerBlock.xPos && Controller2D.instance.columnID < leftCornerBlock.xPos + columnSize)
		{
			AudioManager.instance.PlayClip("negativeSound");
		}
		else 
		{
			for (int i = 0; i < columnSize; i++)
			{
				for (int j = 0; j < rowSize; j++)
				{
					if (array[i,j] == 1)
					{
						Block currBlock = GridController.instance.columns[leftCornerBlock.xPos + i].blocks[leftCornerBlock.yPos + j];
						currBlock.busy = true;
					}
				}
			}

			// Texture recalculation starts one column left of the piece and passes columnSize + 1.
			GridController.instance.OnRecalculateTextureInRange(leftCornerBlock.xPos - 1, columnSize + 1);
			AudioManager.instance.PlayClip("setPiece");
		}


		RemovePiece();
		pState = PieceState.Finished;


		// Only this component is removed, and the coroutine ends with it.
		Destroy(this);

	}
	#endregion

	#region types
	public enum PieceState
	{
		Rotating,
		Falling,
		Finished
	}
	#endregion
}
