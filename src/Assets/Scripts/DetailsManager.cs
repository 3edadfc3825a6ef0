/*
 * Spawns random pooled decorations on a timer and lays pooled background sprites edge to edge
 * until their width reaches the grid width minus two blocks. lastBlock, lastBackground and
 * lastWidth carry the tiling state, and OnResetGame clears it so tiling restarts at x = -10.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DetailsManager : MonoBehaviour {
	
	public static DetailsManager instance;
	
	public List<string> detailList;
	private float height;
	public float lastBlock;		
	public Transform lastBackground;
	private float bg_depth = -1;
	public float lastWidth;
	
	void Start(){
		instance = this;
		// World y 5% up the main camera's view, shared by every background.
		height = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.05f, 0)).y;		
		StartCoroutine("GenerateDetail");
		Invoke("CreateBackgrounds", 0.1f);
	}
  
  public void OnResetGame(){
    lastBackground = null;
    lastBlock = 0;
  }
	
	public void CreateBackgrounds(){
		StartCoroutine("GenerateBackgrounds");
	}
	
	public IEnumerator GenerateDetail(){
		float nextDetailDelay = 0;
		while(true){
			yield return new WaitForSeconds(nextDetailDelay);
			PoolManager.Spawn(detailList[Random.Range(0, detailList.Count)]);
			// The integer Range excludes its max, so the wait is 8 to 14 whole seconds; the first
			// detail spawns at once.
			nextDetailDelay = Random.Range(8, 15);
		}
	}
	
	
	
	public IEnumerator GenerateBackgrounds(){
		while(true){
			if(lastBlock < GridController.instance.tamX - 2){
				GameObject bg_instance = PoolManager.Spawn(GridController.instance.currentTerrain.backgrounds[Random.Range(0, GridController.instance.currentTerrain.backgrounds.Count)]).gameObject;
				Texture2D spriteTexture = bg_instance.GetComponent<SpriteRenderer>().sprite.texture;
				// Pixel size divided by 100 times the x scale: a 512-pixel texture at scale 1 is
				// 5.12 units, and lastBlock grows by that over the block width.
				Vector3 spriteSize = new Vector3(spriteTexture.width / 100.0f, spriteTexture.height / 100.0f, 0.0f) * bg_instance.transform.localScale.x;
				float blockAmount = spriteSize.x / GridController.instance.blockSize.x;
				lastBlock += blockAmount;
				if(lastBackground != null){
					// Centres sit half the previous width plus half the new one apart, so edges
					// meet.
					bg_instance.transform.position = new Vector3(lastBackground.position.x + lastWidth / 2 + spriteSize.x / 2, height, bg_depth);
				}else{
					bg_instance.transform.position = new Vector3( -10, height, bg_depth);
				}
				lastBackground = bg_instance.transform;
				lastWidth = spriteSize.x;
			}
			yield return null;
		}
	}
}
