/*
 * Reads the item table asset from Resources when the object wakes and copies every row of its
 * first sheet into the public listItem. It then answers lookups by item id. ItemWindowController
 * uses GetItemData for slot images, descriptions, prices and effects. Data is only available after
 * Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ItemStatus : MonoBehaviour {
	private string data_file = "Data/ItemData";
	Entity_ItemData itemData;
	public List<ItemData> listItem = new List<ItemData> ();
	/// <summary>
	/// Here is a private method
	/// </summary>
	private void GetExcelData()
	{
		itemData = Resources.Load (data_file) as Entity_ItemData;
		if (itemData == null) {
			Debug.Log ("Excel Data Read Error!");
			return;
		}
	}

	// Use this for Awake
	void Awake () {
		GetExcelData ();
		// Only sheets[0] is read. Each row is copied field by field into a new ItemData, in sheet
		// order.
		for (int i = 0; i < itemData.sheets [0].list.Count; i++) {
			ItemData Item = new ItemData {
				ItemID = itemData.sheets[0].list[i].ItemID,
				ItemName = itemData.sheets[0].list[i].ItemName,
				ItemImage = itemData.sheets[0].list[i].ItemImage,
				ItemType = itemData.sheets[0].list[i].ItemType,
				ItemRare = itemData.sheets[0].list[i].ItemRare,
				ItemTarget = itemData.sheets[0].list[i].ItemTarget,
				ItemAtt = itemData.sheets[0].list[i].ItemAtt,
				EffectVolume = itemData.sheets[0].list[i].EffectVolume,
				ItemPrice = itemData.sheets[0].list[i].ItemPrice,
				ItemComment1 = itemData.sheets[0].list[i].ItemComment1,
				ItemComment2 = itemData.sheets[0].list[i].ItemComment2
			};
			listItem.Add (Item);
		}
		Debug.Log ("アイテムの名前_" + listItem [0].ItemName);
	}

	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Linear search by ItemID in which the first match wins. When no row matches, it returns null,
    /// and UpdateItemDescription then shows its placeholder labels. ResetSelectCursor relies on
    /// this by passing -1.
    /// </summary>
    public ItemData GetItemData(int itemId)
    {
		foreach (ItemData data in listItem)
        {
            if (data.ItemID == itemId)
            {
                return data;
            }
        }
        return null;
    }

}
