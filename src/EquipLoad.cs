using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Equipment worn (six cells) and carried (the bag), the piece on show in a treasure or drop,
/// and their save ("id:plus" per piece, comma separated).
/// </summary>
public class EquipLoad : MonoBehaviour
{
    /// <summary>
    /// The equip cells Equip1_0 .. Equip6_0 in this order (EquipWindowController casts the cell
    /// position to this). Shield and Wand share the off-hand cell; a two-handed weapon takes both
    /// hands, so it can't be worn with a shield or a wand.
    /// </summary>
    public enum EquipType
    {
        Weapon,
        Shield,     // 盾・杖
        Helm,
        Armor,
        AccessoryA,
        AccessoryB,
    }

    private const int MAX_EQUIP_SLOT_COUNT = 6;

    public EquipStatus _EquipStatus;
    [SerializeField] private StageDataStatus _StageDataStatus;

    [SerializeField] private string imagePath = "Images/Equip/";
    // 装備ウィンドウの持ち物欄（24マス）まで
    [SerializeField] private int maxItemCount = 24;
    [Header("新存档的初始武器ID")]
    [SerializeField] private int startWeaponId = 103;
    [Header("教学中使用的棍棒ID")]
    [SerializeField] private int tutorialEquipId = 103;

    // 宝箱・ドロップで表示中の装備品
    public EquipItemInfo _EquipItemInfo;

    private EquipItemInfo[] equipSlot = new EquipItemInfo[MAX_EQUIP_SLOT_COUNT];

    public List<EquipItemInfo> ListItem { get; private set; }

    public int MaxItemCount
    {
        get { return maxItemCount; }
    }

    public string ImagePath
    {
        get { return imagePath; }
    }

    private const int BRACELET_ID_MIN = 257;
    private const int BRACELET_ID_MAX = 264;

    private const string KEY_EQUIP_SLOT = "EquipLoad.EquipSlot";
    private const string KEY_LIST_ITEM = "EquipLoad.ListItem";
    private const string KEY_BACKUP_EQUIP_SLOT = "EquipLoad.BackupEquipSlot";
    private const string KEY_BACKUP_LIST_ITEM = "EquipLoad.BackupListItem";

    void Awake()
    {
        Load();
    }

    #region save

    private void Load()
    {
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_EQUIP_SLOT))
        {
            SetEquipSlotString(UnityEngine.PlayerPrefs.GetString(KEY_EQUIP_SLOT, startWeaponId + ":0"));
            ListItem = ParseList(UnityEngine.PlayerPrefs.GetString(KEY_LIST_ITEM, string.Empty));
            Save(false);
        }
        else
        {
            SetEquipSlotString(PreviewLabs.PlayerPrefs.GetString(KEY_EQUIP_SLOT, string.Empty));
            ListItem = ParseList(PreviewLabs.PlayerPrefs.GetString(KEY_LIST_ITEM, string.Empty));
        }
    }

    public void Save(bool isFlush)
    {
        PreviewLabs.PlayerPrefs.SetString(KEY_EQUIP_SLOT, GetEquipSlotString());
        PreviewLabs.PlayerPrefs.SetString(KEY_LIST_ITEM, ToSaveString(ListItem));
    }

    public void Backup()
    {
        PreviewLabs.PlayerPrefs.SetString(KEY_BACKUP_EQUIP_SLOT, GetEquipSlotString());
        PreviewLabs.PlayerPrefs.SetString(KEY_BACKUP_LIST_ITEM, ToSaveString(ListItem));
    }

    public void Restore()
    {
        if (PreviewLabs.PlayerPrefs.HasKey(KEY_BACKUP_EQUIP_SLOT))
        {
            SetEquipSlotString(PreviewLabs.PlayerPrefs.GetString(KEY_BACKUP_EQUIP_SLOT, string.Empty));
            ListItem = ParseList(PreviewLabs.PlayerPrefs.GetString(KEY_BACKUP_LIST_ITEM, string.Empty));
        }
    }

    private string GetEquipSlotString()
    {
        string[] list = new string[MAX_EQUIP_SLOT_COUNT];
        for (int i = 0; i < MAX_EQUIP_SLOT_COUNT; i++)
        {
            list[i] = equipSlot[i] == null ? "0" : ToSaveString(equipSlot[i]);
        }
        return string.Join(",", list);
    }

    private void SetEquipSlotString(string value)
    {
        equipSlot = new EquipItemInfo[MAX_EQUIP_SLOT_COUNT];
        string[] list = value.Split(',');
        for (int i = 0; i < MAX_EQUIP_SLOT_COUNT && i < list.Length; i++)
        {
            equipSlot[i] = Parse(list[i]);
        }
    }

    private static string ToSaveString(EquipItemInfo item)
    {
        return item.Id + ":" + item.PlusAtk;
    }

    private static string ToSaveString(List<EquipItemInfo> list)
    {
        return string.Join(",", list.ConvertAll(item => ToSaveString(item)));
    }

    private List<EquipItemInfo> ParseList(string value)
    {
        List<EquipItemInfo> list = new List<EquipItemInfo>();
        foreach (string s in value.Split(','))
        {
            EquipItemInfo item = Parse(s);
            if (item != null) list.Add(item);
        }
        return list;
    }

    // "id:plus" -> EquipItemInfo, "0" or "" -> null
    private EquipItemInfo Parse(string value)
    {
        if (value.Length == 0) return null;
        string[] pair = value.Split(':');
        int id = int.Parse(pair[0]);
        if (id == 0) return null;
        EquipData data = GetEquipData(id);
        return new EquipItemInfo(data, int.Parse(pair[1]));
    }

    #endregion

    #region treasure

    /// <summary>
    /// Equipment whose rarity is at most the stage's ShopItemRareLv, bracelets included (the shop
    /// takes them out). A new list each call: the shop removes what it picks.
    /// </summary>
    public List<EquipData> CreateTreasureItemList(int stage)
    {
        int rareLv = _StageDataStatus.GetData(stage).ShopItemRareLv;
        return _EquipStatus.listEquip.FindAll(data => data.EquipRare <= rareLv);
    }

    // 宝箱の中身を決める
    public void ShowEquip(int stage)
    {
        SetShowEquip(CreateTreasureItemList(stage));
    }

    // モンスターのドロップ
    public void ShowItemForBattleEnd(int equipId)
    {
        _EquipItemInfo = new EquipItemInfo(GetEquipData(equipId), 0);
    }

    /// <summary>
    /// The chest opened by a video: the stage's rarity or one above (ShopItemRareLv or + 1).
    /// </summary>
    public void ShowCrystalTreasureBoxItem(int stage)
    {
        int rareLv = _StageDataStatus.GetData(stage).ShopItemRareLv;
        SetShowEquip(_EquipStatus.listEquip.FindAll(data => data.EquipRare == rareLv || data.EquipRare == rareLv + 1));
    }

    /// <summary>
    /// The coffin's bracelet (ids 257-264): a noble's grave, so up to one rarity above the stage's.
    /// </summary>
    public void ShowEquipAccessory(int stage)
    {
        int rareLv = _StageDataStatus.GetData(stage).ShopItemRareLv;
        SetShowEquip(_EquipStatus.listEquip.FindAll(data => IsBracelet(data.EquipID) && data.EquipRare <= rareLv + 1));
    }

    private static bool IsBracelet(int equipId)
    {
        return BRACELET_ID_MIN <= equipId && equipId <= BRACELET_ID_MAX;
    }

    private void SetShowEquip(List<EquipData> list)
    {
        _EquipItemInfo = new EquipItemInfo(list[Random.Range(0, list.Count)], 0);
    }

    // 表示中の装備品を入手
    public void GetItem()
    {
        AddItem(_EquipItemInfo);
    }

    #endregion

    #region bag

    public bool IsCanAddItem()
    {
        return ListItem.Count < MaxItemCount;
    }

    public void AddItem(EquipItemInfo item)
    {
        ListItem.Add(item);
    }

    public void DropItem(int index)
    {
        ListItem.RemoveAt(index);
    }

    public EquipData GetEquipData(int equipId)
    {
        return _EquipStatus.GetItemData(equipId);
    }

    #endregion

    #region equip

    public EquipItemInfo GetEquipSlotItem(EquipType type)
    {
        return equipSlot[(int)type];
    }

    public EquipType GetEquipTypeByEquipItem(int equipId)
    {
        switch (GetEquipData(equipId).GetEquipType())
        {
            case EquipData.Type.Shield:
            case EquipData.Type.Wand:
                return EquipType.Shield;
            case EquipData.Type.Helm:
                return EquipType.Helm;
            case EquipData.Type.Armor:
                return EquipType.Armor;
            case EquipData.Type.AccessoryA:
                return EquipType.AccessoryA;
            case EquipData.Type.AccessoryB:
                return EquipType.AccessoryB;
            default:
                return EquipType.Weapon;
        }
    }

    private static bool IsTwoHanded(EquipData data)
    {
        switch (data.GetEquipType())
        {
            case EquipData.Type.TwoHandedSword:
            case EquipData.Type.TwoHandedAxe:
            case EquipData.Type.TwoHandedNuckle:
                return true;
        }
        return false;
    }

    public bool isEmptyEquipSlot(EquipType type)
    {
        return GetEquipSlotItem(type) == null;
    }

    // 外して持ち物に戻せるか
    public bool isRemoveEquip(EquipType type)
    {
        return !isEmptyEquipSlot(type) && IsCanAddItem();
    }

    /// <summary>
    /// The pieces it pushes off go to the bag, where the piece itself frees one cell: a two-handed
    /// weapon over a weapon and a shield needs one more free cell.
    /// </summary>
    public bool isCanEquipItem(int equipId)
    {
        return ListItem.Count - 1 + GetPushedOffEquip(equipId).Count <= MaxItemCount;
    }

    // 装備すると外れる装備欄
    private List<EquipType> GetPushedOffEquip(int equipId)
    {
        EquipType type = GetEquipTypeByEquipItem(equipId);
        List<EquipType> list = new List<EquipType>();
        if (!isEmptyEquipSlot(type))
        {
            list.Add(type);
        }
        if (type == EquipType.Weapon && IsTwoHanded(GetEquipData(equipId)) && !isEmptyEquipSlot(EquipType.Shield))
        {
            list.Add(EquipType.Shield);
        }
        if (type == EquipType.Shield && !isEmptyEquipSlot(EquipType.Weapon) && IsTwoHanded(GetEquipSlotItem(EquipType.Weapon).EquipData))
        {
            list.Add(EquipType.Weapon);
        }
        return list;
    }

    /// <summary>
    /// Wears bag piece index; what it pushes off goes back to the bag. True when the weapon kind
    /// (EquipData.Type of the weapon cell, none included) changed: the caller then resets the cards.
    /// </summary>
    public bool EquipItem(int index)
    {
        EquipItemInfo item = ListItem[index];
        int weaponKind = GetWeaponKind();

        ListItem.RemoveAt(index);
        foreach (EquipType type in GetPushedOffEquip(item.Id))
        {
            RemoveEquipSlotItem(type, true, false);
        }
        equipSlot[(int)GetEquipTypeByEquipItem(item.Id)] = item;

        return weaponKind != GetWeaponKind();
    }

    private int GetWeaponKind()
    {
        EquipItemInfo weapon = GetEquipSlotItem(EquipType.Weapon);
        return weapon == null ? 0 : weapon.EquipData.EquipType;
    }

    /// <summary>
    /// Empties the cell: isToBag puts the piece back in the bag, isDrop throws it away.
    /// </summary>
    public void RemoveEquipSlotItem(EquipType type, bool isToBag, bool isDrop)
    {
        EquipItemInfo item = GetEquipSlotItem(type);
        equipSlot[(int)type] = null;
        if (item != null && isToBag && !isDrop)
        {
            ListItem.Add(item);
        }
    }

    public bool IsResistPoison()
    {
        return IsAnyEquip(data => data.IsResistPoison());
    }

    public bool IsResistPalysis()
    {
        return IsAnyEquip(data => data.IsResistParalysis());
    }

    public bool IsResistBleed()
    {
        return IsAnyEquip(data => data.IsResistBleed());
    }

    public bool IsResistStone()
    {
        return IsAnyEquip(data => data.IsResistStone());
    }

    public bool IsResistCurse()
    {
        return IsAnyEquip(data => data.IsResistCurse());
    }

    private bool IsAnyEquip(System.Predicate<EquipData> match)
    {
        foreach (EquipItemInfo item in equipSlot)
        {
            if (item != null && match(item.EquipData))
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    /// <summary>
    /// The tutorial's gear: nothing worn and the club in the bag (its last step equips it).
    /// Called again at that step, so it replaces the gear.
    /// </summary>
    public void SetTutorialEquip()
    {
        equipSlot = new EquipItemInfo[MAX_EQUIP_SLOT_COUNT];
        ListItem = new List<EquipItemInfo> { new EquipItemInfo(GetEquipData(tutorialEquipId), 0) };
    }
}
