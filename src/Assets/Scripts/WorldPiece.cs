/*
 * Holds the column and row given to Init for this piece.
 */
using UnityEngine;

public class WorldPiece : MonoBehaviour {

	public int column;
	public int row;

	public void Init(int column, int row){
		this.column = column;
		this.row = row;
	}
}
