/*
 * Runs the skin shop: a row of spawned skin objects along the ground, a shop camera that zooms and
 * pans over them, and a window describing the selected item. ShowUI zooms in and centers on
 * selectedItem. Update turns horizontal touch drags into camera pans clamped between the first and
 * last item, and whenever a different item becomes nearest, OnSelectSkin swaps scale tweens and
 * refills the window. HideUI with ResetCamera returns to the menu and the start view. Unlock flags
 * live on each ShopItem and are saved through SkinDataManager after purchases, score unlocks or
 * store queries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopManager : MonoBehaviour
{

    public static ShopManager instance;

    /// <summary>
    /// Column spacing between neighbouring skins, used in GenerateSkins.
    /// </summary>
    public int skinRate = 2;

    public ShopItem selectedItem;
    public List<ShopItem> items;
    
    public float cameraSmoothTime;
    public float windowTweenDuration;
    public Camera shopCamera;
    public Camera hudCamera;
    /// <summary>
    /// Orthographic size the shop camera zooms to. startZoom holds the size read in Awake.
    /// </summary>
    public float targetZoom = 0.6f;

    bool initialized;
    float startZoom;

    public SkinWindow skinWindow;
    public UnlockSkinWindow unlockSkinWindow;
    public bool unlockedContent = false;
    public GameObject newContent;

    private void Awake()
    {
        instance = this;

        // Read before any zoom so ResetCamera can restore it. items must be non-empty, because
        // items[0] becomes the default selection.
        startZoom = shopCamera.orthographicSize;
        selectedItem = items[0];
    }



    public void ShowUI()
    {

        ShowSkins(true);
        GridController.instance.ShowTutorials(false);
        HUDController.instance.ShowShopUI();
        
        GridController.instance.PrepareTerrainForShop();
        // Passing true also animates y and zoom, not just x.
        StartCoroutine("CenterOnItem", true);
        
    }

    public void HideUI()
    {
        // Outside the Shop state this returns at once, so the window's select button and other
        // callers cannot reset the menu twice.
        if(GameController.instance.gameState != GameController.GameState.Shop)
            return;

        unlockedContent = false;
        NGUITools.SetActive(newContent, false);
        GameController.instance.gameState = GameController.GameState.Menu;
        HUDController.instance.Invoke("OnShowMenuWindow", 0.5f);

        GridController.instance.ShowTutorials(true);
        ShowSkins(false);
        HUDController.instance.HideShopUI();
        // The camera eases back while the reversed window tween plays.
        StartCoroutine("ResetCamera");

        HUDController.instance.PlayReverseTweenOf(skinWindow.gameObject);
    }

    public IEnumerator ResetCamera()
    {
        float timer = 0;

        Vector3 initialPos = shopCamera.transform.position;
        Vector3 finalPos = SmoothCamera.instance.cameraStartPosition;

        // Progress is timer / cameraSmoothTime. The last frame can pass 1, which Lerp clamps, so
        // the camera ends exactly on the start position at startZoom. Example: cameraSmoothTime
        // 0.5 at 60 fps takes about 30 frames.
        while (timer / cameraSmoothTime < 1f)
        {
            timer += Time.deltaTime;

            Vector3 pos = Vector3.Lerp(initialPos, finalPos, timer / cameraSmoothTime);

            float zoom = Mathf.Lerp(targetZoom, startZoom, (timer / cameraSmoothTime));
            shopCamera.orthographicSize = zoom;
            shopCamera.transform.position = pos;

            yield return null;
        }
        // Terrain switches back only after the camera has arrived.
        GridController.instance.PrepareTerrainForGame();
    }
    
	void Update()
	{
        if (GameController.instance.gameState == GameController.GameState.Shop && Input.touchCount > 0)
        {
            // Offsets within 0.1 world units of the press point count as no direction.
            // moveDirection is only recorded here.
            float buffer = 0.1f;
            if (dragging)
            {
                bool moving = false;
                bool unpress = false;

                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    moving = true;
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    unpress = true;
                }

                if (moving)
                {
                    currentXPosition = Camera.main.ScreenToWorldPoint(SmoothCamera.instance.touchPosition).x;
                    // Press x minus finger x, in world units, so the camera moves opposite to the
                    // finger. centerXPosition is set only on press, so each Moved frame adds the
                    // whole offset since the press again.
                    difference = centerXPosition - currentXPosition;
                    if (difference > buffer)
                    {
                        moveDirection = SmoothCamera.MovingSide.Right;
                    }
                    else if (difference < -buffer)
                    {
                        moveDirection = SmoothCamera.MovingSide.Left;
                    }
                    else
                    {
                        moveDirection = SmoothCamera.MovingSide.None;
                    }
                    
                    Vector3 posi = shopCamera.transform.position;
                    // items[0] is the leftmost skin and the last item the rightmost, because
                    // GenerateSkins places them at increasing columns.
                    posi.x = Mathf.Clamp(posi.x + difference, items[0].trans.position.x, items[items.Count - 1].trans.position.x);
                    shopCamera.transform.position = posi;

                    ShopItem si = GetNearestShopItem();
                    
                    if (selectedItem != si)
                    {
                        // Looks up items[id] in OnSelectSkin, so each item's id must equal its
                        // list index.
                        StartCoroutine("OnSelectSkin", si.id);
                    }
                }

                if (unpress)
                {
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
	}

    public void OnPress(bool press)
    {
        if (press)
        {
            dragging = true;
            currentXPosition = Camera.main.ScreenToWorldPoint(SmoothCamera.instance.touchPosition).x;
            centerXPosition = currentXPosition;
        }
        else
        {
            isDamping = true;
            dragging = false;
        }
    }

    /// <summary>
    /// Starts from the current selection and switches only to a strictly closer item, so ties keep
    /// the current one.
    /// </summary>
    public ShopItem GetNearestShopItem()
    {
        float pos = shopCamera.transform.position.x;
        ShopItem si = selectedItem;
        for (int i = 0; i < items.Count; i++)
        {
            if (Mathf.Abs(pos - items[i].trans.position.x) < Mathf.Abs(pos - si.trans.position.x))
            {
                si = items[i];
            }
        }
        return si;
    }
    
    public IEnumerator CenterOnItem(bool firstTime)
    {

        float tim = 0;

        float initialPosX = shopCamera.transform.position.x;
        // The target is taken once, so later selection changes do not redirect this run.
        float finalPosX = selectedItem.trans.position.x;

        float initialPosY = shopCamera.transform.position.y;
        float finalPosY = selectedItem.trans.position.y;

        while (tim / cameraSmoothTime < 1f)
        {
            tim += Time.deltaTime;

            float xPos = Mathf.Lerp(initialPosX, finalPosX, tim / cameraSmoothTime);

            Vector3 pos = shopCamera.transform.position;

            if (firstTime)
            {
                
                float yPos = Mathf.Lerp(initialPosY, finalPosY, tim / cameraSmoothTime);
                pos.y = yPos;

                float zoom = Mathf.Lerp(startZoom, targetZoom, (tim / cameraSmoothTime));
                shopCamera.orthographicSize = zoom;
            }

            pos.x = xPos;
            shopCamera.transform.position = pos;

            yield return null;
        }

        // The window tween's start and end x are set to the final camera x, so the window appears
        // centered over the item.
        skinWindow.gameObject.GetComponent<TweenPosition>().to.x = shopCamera.transform.position.x;
        skinWindow.gameObject.GetComponent<TweenPosition>().from.x = shopCamera.transform.position.x;
        skinWindow.gameObject.GetComponent<TweenPosition>().duration = windowTweenDuration;
        skinWindow.Config(selectedItem);
        HUDController.instance.PlayForwardTweenOf(skinWindow.gameObject);

    }

    public IEnumerator OnSelectSkin(int id)
    {

        // The old item shrinks and the new one grows. The window hides and waits one tween
        // duration before being refilled and shown again.
        PlayReverseTweenOf(selectedItem.trans.gameObject);
        selectedItem = items[id];
        PlayForwardTweenOf(selectedItem.trans.gameObject);
        HUDController.instance.PlayReverseTweenOf(skinWindow.gameObject);

        yield return new WaitForSeconds(skinWindow.GetComponent<TweenPosition>().duration);

        skinWindow.Config(selectedItem);
        HUDController.instance.PlayForwardTweenOf(skinWindow.gameObject);
    }

    

    public void PlayForwardTweenOf(GameObject go)
    {
        NGUITools.SetActive(go, true);
        go.GetComponent<TweenScale>().enabled = true;
        // Setting value to the start point before Play makes the tween restart from its endpoint,
        // even if an earlier tween stopped midway.
        go.GetComponent<TweenScale>().value = go.GetComponent<TweenScale>().from;
        go.GetComponent<TweenScale>().Play();
    }

    public void PlayReverseTweenOf(GameObject go)
    {
        NGUITools.SetActive(go, true);
        go.GetComponent<TweenScale>().enabled = true;
        // The reverse starts from the end value, the mirror of PlayForwardTweenOf.
        go.GetComponent<TweenScale>().value = go.GetComponent<TweenScale>().to;
        go.GetComponent<TweenScale>().PlayReverse();
    }

    public void ShowSkins(bool t)
    {
        for (int i = 0; i < items.Count; i++)
        {
            items[i].trans.gameObject.SetActive(t);
        }
    }

    public void GenerateSkins()
    {
        // Runs once; later calls return without spawning more skins.
        if(initialized)
            return;
        
        initialized = true;

        for (int i = 0; i < items.Count; i++)
        {
            GameObject skin = PoolManager.Spawn("skin").gameObject;

            // Skin i sits on column 8 + round(i * skinRate) at the ground row, lowered by half a
            // block height. With skinRate 2 the skins land on columns 8, 10, 12 and so on.
            Vector3 pos = GridController.instance.columns[8 + Mathf.RoundToInt(i * skinRate)].blocks[GridController.groundHeight].position - Vector3.up * (GridController.instance.blockSize.y/2);
            skin.transform.position = pos;

            items[i].trans = skin.transform;

            SpriteRenderer sr = skin.transform.GetChild(0).GetComponent<SpriteRenderer>();
            sr.sprite = items[i].skinSprite;
            sr.color = items[i].c;

            // Spawned hidden; ShowSkins activates them.
            skin.SetActive(false);
        }
    }

    public void BuySelectedItem()
    {
        Debug.Log("Buy selected item");
    }


    /// <summary>
    /// Drag state shared by Update and OnPress.
    /// </summary>
    public bool dragging;
    public bool isDamping;
    public float targetPositionXOnDamping;
    public float smoothTime;
    public float currentXPosition;
    float difference;
    float dampingFactor = 0.1f;
    public float centerXPosition;
    public SmoothCamera.MovingSide moveDirection;

    public void OnGetAndroidSkus()
    {
        foreach (ShopItem item in items)
        {

            if (item.canPurchase)
            {
                // Only purchasable items are checked. A match in the store's purchase list unlocks
                // the item, and nothing here locks an item again.
                bool unlocked = IAPManager.instance.purchases.Exists(gp => gp.productId.Equals("com.sybevel.skin" + item.id.ToString()));
                if (unlocked)
                {
                    item.unlocked = true;
                }
            }

        }
        SkinDataManager.instance.SaveItems();
    }


    /// <summary>
    /// Unlocks at most one item per call: the first locked item in list order whose unlockScore is
    /// at most score. Example: with score 300 and locked items at 100 and 200, only the 100 item
    /// unlocks.
    /// </summary>
    public void CheckUnlockSkin(int score)
    {
        foreach (ShopItem item in items)
        {
            if (item.unlockScore <= score && !item.unlocked)
            {
                item.unlocked = true;

                StartCoroutine("ShowUnlockSkinWindow", item);
                SkinDataManager.instance.SaveItems();

                // Cleared again in HideUI.
                unlockedContent = true;
                break;
            }
        }
    }

    public IEnumerator ShowUnlockSkinWindow(ShopItem si)
    {
        unlockSkinWindow.Config(si);
        HUDController.instance.PlayForwardTweenOf(unlockSkinWindow.gameObject);

        // The unlock window stays up for 2 seconds.
        yield return new WaitForSeconds(2f);

        HUDController.instance.PlayReverseTweenOf(unlockSkinWindow.gameObject);
    }

    public void OnBoughtSkin()
    {
        selectedItem.unlocked = true;
        SkinDataManager.instance.SaveItems();
        // Rerunning the selection refills the window, so it now shows the play button instead of
        // buy.
        StartCoroutine("OnSelectSkin", selectedItem.id);
    }
}

[System.Serializable]
public class ShopItem
{
    public int id;
    public string name;
    public Transform trans;
    public int unlockScore;
    public bool unlocked;
    public bool canPurchase;
    public Sprite skinSprite;
    public Color c;
}
