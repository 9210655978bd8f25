/*
 * Loads the equipment master table from the resource asset at data_file during Awake and copies
 * every row of its first sheet into listEquip as EquipData objects. It then answers lookups by ID
 * from that list. Other components read it through GetItemData, so their lookups see data only
 * after this Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;


public class EquipStatus : MonoBehaviour
{
    Entity_EquipData equipData;
    public List<EquipData> listEquip = new List<EquipData>();

    // 外部データのマスタファイル名
    string data_file = "Data/EquipData";
    EquipData dummyEquipData = new EquipData();

    // 武器のデータ読み込み
    void GetExcelData()
    {
        this.equipData = Resources.Load(data_file) as Entity_EquipData;
        if (this.equipData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }
    }
    void Awake()
    {
        this.GetExcelData();
        // Rows are copied field by field into new objects, so later edits to listEquip entries do
        // not change the loaded asset.
        for (int i = 0; i < this.equipData.sheets[0].list.Count; i++)
        {
            this.listEquip.Add(new EquipData()
            {
                EquipID = this.equipData.sheets[0].list[i].EquipID,
                EquipImage = this.equipData.sheets[0].list[i].EquipImage,
                EquipName = this.equipData.sheets[0].list[i].EquipName,
                EquipRare = this.equipData.sheets[0].list[i].EquipRare,
                EquipType = this.equipData.sheets[0].list[i].EquipType,
                EquipAtt = this.equipData.sheets[0].list[i].EquipAtt,
                EquipCard1 = this.equipData.sheets[0].list[i].EquipCard1,
                EquipCard2 = this.equipData.sheets[0].list[i].EquipCard2,
                EquipCard3 = this.equipData.sheets[0].list[i].EquipCard3,
                EquipAtk = this.equipData.sheets[0].list[i].EquipAtk,
                EquipDef = this.equipData.sheets[0].list[i].EquipDef,
                EquipMag = this.equipData.sheets[0].list[i].EquipMag,
                EquipAgi = this.equipData.sheets[0].list[i].EquipAgi,
                SpecialFunc = this.equipData.sheets[0].list[i].SpecialFunc,
                EquipPrice = this.equipData.sheets[0].list[i].EquipPrice,
                EquipComment1 = this.equipData.sheets[0].list[i].EquipComment1,
                EquipComment2 = this.equipData.sheets[0].list[i].EquipComment2,
            });
        }
        Debug.Log("アイテムの名前_" + listEquip[0].EquipName);

    }

    void Update()
    {

    }

    public EquipData GetItemData(int itemId)
    {
        // Linear search in list order: with duplicate IDs the first row wins, and an unknown ID
        // returns null, which callers must handle.
        foreach(var equip in listEquip)
        {
            if(equip.EquipID == itemId)
            {
                return equip;
            }
        }

        return null;
    }
}
