/*
 * Reads the monster table asset from Resources when the object wakes, copies every row of its
 * first sheet into the public listMonster, and answers lookups by monster id. Unlike the item and
 * growth lookups, GetMonsterData never returns null once rows are loaded: an unknown id logs an
 * error and falls back to the first monster. The list must be filled by Awake before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MonsterStatus : MonoBehaviour {
	private string data_file = "Data/MonsterData";
	Entity_MonsterData monsterData;
	public List<MonsterData> listMonster = new List<MonsterData> ();
	/// <summary>
	/// Here is a private method
	/// </summary>
	private void GetExcelData()
	{
		monsterData = Resources.Load (data_file) as Entity_MonsterData;
		if (monsterData == null) {
			Debug.Log ("Excel Data Read Error!");
			return;
		}
	}

	// Use this for Awake
	void Awake () {
		GetExcelData ();
		for (int i = 0; i < monsterData.sheets [0].list.Count; i++) {
			// Several fields are renamed in the copy: MonsterID becomes Monsterid, MonsterImage
			// becomes Imagename and MonsterTurn becomes Turn. The ten ActRate columns map to
			// Actrate01–Actrate10 in order.
			MonsterData Monster = new MonsterData {
				Monsterid = monsterData.sheets[0].list[i].MonsterID,
				MonsterName = monsterData.sheets[0].list[i].MonsterName,
				Imagename = monsterData.sheets[0].list[i].MonsterImage,
				MonsterAtt = monsterData.sheets[0].list[i].MonsterAtt,
				Turn = monsterData.sheets[0].list[i].MonsterTurn,
				Monsterhp = monsterData.sheets[0].list[i].MonsterHp,
				Monsteratk = monsterData.sheets[0].list[i].MonsterAtk,
				Monsterdef = monsterData.sheets[0].list[i].MonsterDef,
				Monsteragi = monsterData.sheets[0].list[i].MonsterAgi,
				Monstermag = monsterData.sheets[0].list[i].MonsterMag,
				Actrate01 = monsterData.sheets [0].list [i].ActRate01,
				Actrate02 = monsterData.sheets [0].list [i].ActRate02,
				Actrate03 = monsterData.sheets [0].list [i].ActRate03,
				Actrate04 = monsterData.sheets [0].list [i].ActRate04,
				Actrate05 = monsterData.sheets [0].list [i].ActRate05,
				Actrate06 = monsterData.sheets [0].list [i].ActRate06,
				Actrate07 = monsterData.sheets [0].list [i].ActRate07,
				Actrate08 = monsterData.sheets [0].list [i].ActRate08,
				Actrate09 = monsterData.sheets [0].list [i].ActRate09,
				Actrate10 = monsterData.sheets [0].list [i].ActRate10,
				Monstergold = monsterData.sheets[0].list[i].MonsterGold,
				Monsterexp = monsterData.sheets[0].list[i].MonsterExp,
                Monsterdrop = monsterData.sheets[0].list[i].MonsterDrop,
                Droprate = monsterData.sheets[0].list[i].DropRate
            };
			listMonster.Add (Monster);
		}
		Debug.Log ("モンスターの名前_" + listMonster [0].MonsterName);
	}

	// Update is called once per frame
	void Update () {
	
	}
    /// <summary>
    /// Linear search by Monsterid in which the first match wins.
    /// </summary>
    public MonsterData GetMonsterData(int monsterId)
    {
		foreach (MonsterData data in listMonster)
        {
            if (monsterId == data.Monsterid)
            {
                return data;
            }
        }
        Debug.LogErrorFormat("MonsterID:{0} is invalidate! Return Dummy Monster.", monsterId);
        // Fallback for an unknown id. Asking for an id missing from the table logs the error and
        // returns the first row, so callers get a real monster.
        return listMonster[0];
    }

}
