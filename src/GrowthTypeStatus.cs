/*
 * Reads the growth-type table asset from Resources when the object wakes, copies every row of its
 * first sheet into a private list of GrowthTypeData, and answers lookups by a
 * PlayerData.GrowthType value. Awake must run before GetData is called, because the list starts
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class GrowthTypeStatus : MonoBehaviour {
	private string data_file = "Data/GrowthTypeData";
	Entity_GrowthTypeData growthTypeData;
	List<GrowthTypeData> listGrowthType = new List<GrowthTypeData> ();
	/// <summary>
	/// Here is a private method
	/// </summary>
	private void GetExcelData()
	{
		growthTypeData = Resources.Load (data_file) as Entity_GrowthTypeData;
		if (growthTypeData == null) {
			Debug.Log ("Excel Data Read Error!");
			return;
		}
	}

	// Use this for Awake
	void Awake () {
		GetExcelData ();
		// Only sheets[0] is read. Other sheets in the asset are ignored, and rows keep their sheet
		// order.
		for (int i = 0; i < growthTypeData.sheets [0].list.Count; i++) {
			GrowthTypeData growthType = new GrowthTypeData {
				Id = growthTypeData.sheets[0].list[i].Id,
				Name = growthTypeData.sheets[0].list[i].Name,
				Hp = growthTypeData.sheets[0].list[i].Hp,
				Atk = growthTypeData.sheets[0].list[i].Atk,
				Def = growthTypeData.sheets[0].list[i].Def,
				Mag = growthTypeData.sheets[0].list[i].Mag,
				Agi = growthTypeData.sheets[0].list[i].Agi
			};
			listGrowthType.Add (growthType);
		}
		Debug.Log ("成長タイプの名前_" + listGrowthType [0].Name);
	}

    /// <summary>
    /// Casts the enum to its underlying int and compares it with each row's Id in list order. The
    /// first match is returned, and null is returned when no row has that Id.
    /// </summary>
    public GrowthTypeData GetData(PlayerData.GrowthType growthType)
    {
		foreach (GrowthTypeData data in listGrowthType)
        {
            if ((int)growthType == data.Id)
            {
                return data;
            }
        }
        return null;
    }
}
