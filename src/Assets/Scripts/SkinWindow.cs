/*
 * Shows one shop item's name, store price and score requirement, plus either a play or a buy
 * button depending on whether the item is unlocked. Buying passes the selected item's id to
 * IAPManager, and selecting closes the shop.
 */
using UnityEngine;

public class SkinWindow : MonoBehaviour {

    public UILabel nameLabel;
    public UILabel priceLabel;
    public UILabel metersLabel;
    public GameObject playButton;
    public GameObject buyButton;

    void OnEnable()
    {        
        priceLabel.text = "-";
    }

    public void Config(ShopItem item)
    {

        nameLabel.text = item.name;
        GoogleSkuInfo gsku = IAPManager.instance.skus.Find(sk => sk.productId.Equals("com.sybevel.skin" + item.id.ToString()));

        // With no matching store entry the price label is left as it was; it reads "-" after each
        // enable until a found price overwrites it.
        if (gsku != null)
        {
            priceLabel.text = gsku.price + " " + gsku.priceCurrencyCode;
        }

        metersLabel.text = "OR REACH " + item.unlockScore.ToString() + " METERS";

        NGUITools.SetActive(playButton, item.unlocked);
        NGUITools.SetActive(buyButton, !item.unlocked);
        NGUITools.SetActive(metersLabel.gameObject, !item.unlocked);
        NGUITools.SetActive(priceLabel.gameObject, !item.unlocked);
    }

    public void OnBuyItem()
    {
        IAPManager.instance.BuySkin(ShopManager.instance.selectedItem.id);
    }

    public void OnSelectCharacter()
    {
        ShopManager.instance.HideUI();
    }
}
