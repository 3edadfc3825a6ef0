/*
 * Reuses instances per prefab name: Spawn returns the first free one, or instantiates the prefab
 * of that name and adds a PoolItem to track it, and RecicleAll frees and hides all of them. Every
 * call goes through the instance set in Awake, which must run before the first Spawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour {

	public static PoolManager instance;
	public List<GameObject> prefabs;

	Dictionary<string, List<PoolItem>> pools = new Dictionary<string, List<PoolItem>>();

	void Awake(){
		instance = this;
	}

	public static Transform Spawn(string name){
		List<PoolItem> pool;
		if(!instance.pools.TryGetValue(name, out pool)){
			pool = new List<PoolItem>();
			instance.pools.Add(name, pool);
		}
		PoolItem item = pool.Find(pi => pi.free);
		if(item == null){
			GameObject go = Instantiate(instance.prefabs.Find(prefab => prefab.name == name));
			item = go.AddComponent<PoolItem>();
			pool.Add(item);
		}
		item.free = false;
		item.gameObject.SetActive(true);
		return item.transform;
	}

	public static Transform Spawn(string name, Vector3 position){
		Transform item = Spawn(name);
		item.position = position;
		return item;
	}

	public static void RecicleAll(){
		foreach(List<PoolItem> pool in instance.pools.Values){
			foreach(PoolItem item in pool){
				item.Recycle();
			}
		}
	}
}
