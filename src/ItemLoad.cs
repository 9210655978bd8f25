using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Items the player carries (ids of the item table), the item on show in a treasure or drop, and
/// their save. Saved as "ItemLoad.ListItem" = comma separated ids.
/// </summary>
public class ItemLoad : MonoBehaviour
{
    public ItemStatus _ItemStatus;
    [SerializeField] private StageDataStatus _StageDataStatus;

    [SerializeField] private string imagePath = "Images/Item/";
    // 道具ウィンドウのマス数（30）まで
    [SerializeField] private int maxItemCount = 30;
    [Header("教学中使用的药草ID")]
    [SerializeField] private int tutorialItemId = 1;

    // 宝箱・ドロップで表示中の道具
    public ItemData _ItemData;

    public List<int> ListItem { get; private set; }

    public int MaxItemCount
    {
        get { return maxItemCount; }
    }

    public string ImagePath
    {
        get { return imagePath; }
    }

    private const string KEY_LIST_ITEM = "ItemLoad.ListItem";
    private const string KEY_BACKUP_LIST_ITEM = "ItemLoad.BackupListItem";

    void Awake()
    {
        Load();
    }

    private void Load()
    {
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_LIST_ITEM))
        {
            ListItem = ParseList(UnityEngine.PlayerPrefs.GetString(KEY_LIST_ITEM, string.Empty));
            Save();
        }
        else
        {
            ListItem = ParseList(PreviewLabs.PlayerPrefs.GetString(KEY_LIST_ITEM, string.Empty));
        }
    }

    public void Save()
    {
        PreviewLabs.PlayerPrefs.SetString(KEY_LIST_ITEM, string.Join(",", ListItem));
    }

    private static List<int> ParseList(string value)
    {
        List<int> list = new List<int>();
        foreach (string s in value.Split(','))
        {
            if (s.Length > 0) list.Add(int.Parse(s));
        }
        return list;
    }

    /// <summary>
    /// Items whose rarity is at most the stage's ShopItemRareLv. A new list each call: the shop
    /// removes what it picks.
    /// </summary>
    public List<ItemData> CreateTreasureItemList(int stage)
    {
        int rareLv = _StageDataStatus.GetData(stage).ShopItemRareLv;
        List<ItemData> list = new List<ItemData>();
        foreach (ItemData data in _ItemStatus.listItem)
        {
            if (data.ItemRare <= rareLv)
            {
                list.Add(data);
            }
        }
        return list;
    }

    // 宝箱の中身を決める
    public void ShowItem(int stage)
    {
        List<ItemData> list = CreateTreasureItemList(stage);
        _ItemData = list[Random.Range(0, list.Count)];
    }

    // モンスターのドロップ
    public void ShowItemForBattleEnd(int itemId)
    {
        _ItemData = _ItemStatus.GetItemData(itemId);
    }

    // 表示中の道具を入手
    public void GetItem()
    {
        AddItem(_ItemData.ItemID);
    }

    public bool IsCanAddItem()
    {
        return ListItem.Count < MaxItemCount;
    }

    public void AddItem(int itemId)
    {
        ListItem.Add(itemId);
    }

    public void DropItem(int index)
    {
        ListItem.RemoveAt(index);
    }

    /// <summary>
    /// The tutorial's bag: one herb only. Called again at its item step, so it replaces the bag.
    /// </summary>
    public void SetTutorialItem()
    {
        ListItem = new List<int> { tutorialItemId };
    }

    public void Backup()
    {
        PreviewLabs.PlayerPrefs.SetString(KEY_BACKUP_LIST_ITEM, string.Join(",", ListItem));
    }

    public void Restore()
    {
        if (PreviewLabs.PlayerPrefs.HasKey(KEY_BACKUP_LIST_ITEM))
        {
            ListItem = ParseList(PreviewLabs.PlayerPrefs.GetString(KEY_BACKUP_LIST_ITEM, string.Empty));
        }
    }
}
