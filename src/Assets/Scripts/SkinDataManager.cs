/*
 * Stores each shop item's unlock flag in PlayerPrefs under one key. Saving writes "id.flag."
 * entries joined by commas, for example "0.1.,1.0.". Loading splits on commas and then dots and
 * writes each flag to items[id]. On the first run no key exists, so the current defaults are
 * saved. Both methods read ShopManager.instance.items.
 */
using UnityEngine;

public class SkinDataManager : MonoBehaviour {

    public static SkinDataManager instance;

    public bool developerBuild;

    const string key = "skins";

    void Awake()
    {
        instance = this;
    }

	void Start () {
        LoadItems();
	}

    public void LoadItems()
    {
        if (PlayerPrefs.HasKey(key))
        {
            string data = PlayerPrefs.GetString(key);
            // A stored empty string leaves every item unchanged.
            if (string.IsNullOrEmpty(data))
                return;

            string[] skinData = data.Split(',');
            for (int i = 0; i < skinData.Length; i++)
            {
                string[] characterData = skinData[i].Split('.');
                string id = characterData[0];
                // Any flag text other than "1" counts as locked.
                bool unlocked = characterData[1].Equals("1") ? true : false;
                ShopManager.instance.items[int.Parse(id)].unlocked = unlocked;

            }

            // Applied only after a non-empty saved string was loaded.
            if (developerBuild)
            {
                foreach (ShopItem ci in ShopManager.instance.items)
                {
                    ci.unlocked = true;
                }
            }
        }
        else
        {
            SaveItems();
        }
    }

    public void SaveItems()
    {
		string data = string.Empty;
        int count = 0;
        foreach (ShopItem characterItem in ShopManager.instance.items)
        {
            string unlocked = characterItem.unlocked ? "1" : "0";
            data += characterItem.id.ToString() + ".";
            data += unlocked + ".";

            // Commas go only between entries, never after the last one.
            if (count < ShopManager.instance.items.Count - 1)
                data += ",";
            
            count++;
        }
	
		PlayerPrefs.SetString(key, data);
    }
}
