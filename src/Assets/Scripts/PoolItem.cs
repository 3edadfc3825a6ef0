/*
 * Marks its object free and deactivates it, so PoolManager.Spawn can hand it out again.
 */
using UnityEngine;

public class PoolItem : MonoBehaviour {

	public bool free;

	public void Recycle(){
		free = true;
		gameObject.SetActive(false);
	}
}
