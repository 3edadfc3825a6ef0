/*
 * Puts the given shop item's name into the window's label.
 */
using UnityEngine;

public class UnlockSkinWindow : MonoBehaviour {

	public UILabel nameLabel;

	public void Config(ShopItem item){
		nameLabel.text = item.name;
	}
}
