/*
 * On Awake it loads the Entity_StageData asset from Resources and copies each row of its first
 * sheet into listStage as a StageData. GetData and GetStageName then look rows up by Id, so they
 * give nothing useful before Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the stage table from the bundled data on Awake, like the other table loaders.
/// </summary>
public class StageDataStatus : MonoBehaviour
{
    private string data_file = "Data/StageData";
    Entity_StageData stageData;
    public List<StageData> listStage = new List<StageData>();

    private void GetExcelData()
    {
        // Resources.Load gives null when no asset is at that path, and the as cast also gives null
        // when the asset is another type.
        stageData = Resources.Load(data_file) as Entity_StageData;
        if (stageData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }
    }

    void Awake()
    {
        GetExcelData();
        // Only sheet 0 is read, and rows keep their sheet order in listStage.
        for (int i = 0; i < stageData.sheets[0].list.Count; i++)
        {
            listStage.Add(new StageData
            {
                Id = stageData.sheets[0].list[i].Id,
                Name = stageData.sheets[0].list[i].Name,
                Length = stageData.sheets[0].list[i].Length,
                Boss1Length = stageData.sheets[0].list[i].Boss1Length,
                Boss2Length = stageData.sheets[0].list[i].Boss2Length,
                Boss3Length = stageData.sheets[0].list[i].Boss3Length,
                Boss4Length = stageData.sheets[0].list[i].Boss4Length,
                Boss5Length = stageData.sheets[0].list[i].Boss5Length,
                ShopItemRareLv = stageData.sheets[0].list[i].ShopItemRareLv,
                NoEventMessage = stageData.sheets[0].list[i].NoEventMessage,
            });
        }
    }

    /// <summary>
    /// The row whose Id is the stage number, or null.
    /// </summary>
    public StageData GetData(int stage)
    {
        // A linear search that returns the first row whose Id matches, so with duplicate Ids the
        // earlier row wins. For example, stage 3 with rows of Id 1, 2 and 3 takes three
        // comparisons.
        foreach (StageData data in listStage)
        {
            if (data.Id == stage)
            {
                return data;
            }
        }
        return null;
    }

    public string GetStageName(int stage)
    {
        // The stage must have a row, because the null that GetData gives for an unknown Id is
        // dereferenced here.
        return GetData(stage).Name;
    }
}
