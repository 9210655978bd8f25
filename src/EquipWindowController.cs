/*
 * Drives the equipment window: a grid of six equip slots plus item slots, a cursor, a description
 * text and two buttons whose meaning depends on the mode (normal, shop or blacksmith). Initialize
 * collects the slot objects once, and UpdateItemList fills them from EquipLoad. OnClickItem stores
 * the clicked EquipSelect in equipSelect, which the button handlers then read. Equipping, removing
 * and dropping change the inventory through EquipLoad, recompute player parameters, rebuild the
 * grid and clear the selection; during battle they also close the window and advance the turn.
 * Cards are reset when the weapon slot is emptied or when EquipItem asks for it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class EquipWindowController : MonoBehaviour
{
    enum Type
    {
        Normal,
        Shop,
        Blacksmith,
    }

    [SerializeField] private EquipLoad equipLoad;
    [SerializeField] private GameObject cursorObject;
    [SerializeField] private Text textItemDescription;
    [SerializeField] private UnityEngine.UI.Button buttonEquip;
    [SerializeField] private UnityEngine.UI.Button buttonDrop;
    [SerializeField] private Text textButtonEquip;
    [SerializeField] private Text textButtonDrop;
    [SerializeField] private Color colorPrice;
    [SerializeField] private Button button;
    [SerializeField] ItemWindowController itemWindowController;

    [SerializeField] private string colorParamEqual = "white";
    [SerializeField] private string colorParamPlus = "#20ff20";
    [SerializeField] private string colorParamMinus = "#ff8080";

    [SerializeField] private Color colorBlackSmith = Color.green;
    [SerializeField] private int PriceCrystalForBlackSmith = 1;

    /// <summary>
    /// Parallel lists built by Initialize in the same order: the first six entries are the equip
    /// slots and the rest are item slots, so one index addresses the same slot in all three.
    /// </summary>
    private List<GameObject> listItemObject = new List<GameObject>();
    private List<Image> listItemImage = new List<Image>();
    private List<EquipSelect> listItemSelect = new List<EquipSelect>();
    private EquipSelect equipSelect;
    private BattleEvent battleEvent;
    private SoundManager soundManager;
    private PlayerData playerData;
    private const string DUMMY_IMAGE = "Equip000";
    /// <summary>
    /// Equals the number of equip slots in the grid's first row; UpdateItemList also uses it as the
    /// offset where item slots begin.
    /// </summary>
    private const int MAX_EQUIP_SLOT_COUNT = 6;

    private Type type;
    /// <summary>
    /// Both flags share type, so clearing either one returns to Normal: setting IsBlacksmith true
    /// and then IsShop false leaves Normal mode.
    /// </summary>
    public bool IsShop
    {
        get { return type == Type.Shop; }
        set { type = value ? Type.Shop : Type.Normal; }
    }
    public bool IsBlacksmith
    {
        get { return type == Type.Blacksmith; }
        set { type = value ? Type.Blacksmith : Type.Normal; }
    }
    void Awake ()
	{
	    Initialize();
	}

    void Start()
    {
        ResetSelectCursor();
	}

	void Update ()
	{
		
	}

    void Initialize()
    {
        battleEvent = BattleEvent.GetInstance();
        soundManager = SoundManager.GetInstance();
        playerData = PlayerData.GetInstance();

        // The singleton references above are refreshed on every call, but the slot lists are
        // filled only once, so a repeated call adds no duplicate entries.
        if (listItemImage.Count > 0)
        {
            // 初期化済み
            return;
        }

        // Rows i 0 to 4 and columns j 1 to 6 are walked row by row, so the list index is i*6 +
        // (j-1) when every child exists; Equip3_2 lands at 2*6+2 = 14. A missing child shifts
        // every later index. Row 0 holds the equip slots.
        for (int i = 0; i <= 4; i++)
        {
            for (int j = 1; j <= 6; j++)
            {
                // EquipSelect.csのRenameを忘れずに
                string name = string.Format ("Equip{0}_{1}", j, i);
                Transform trans = gameObject.transform.Find(name);
                if (trans)
                {
                    GameObject obj = trans.gameObject;
                    listItemObject.Add(obj);
                    listItemImage.Add(obj.GetComponent<Image>());
                    EquipSelect select = obj.GetComponent<EquipSelect>();
                    listItemSelect.Add(select);
                    if (i == 0)
                    {
                        select.SlotType = EquipSelect.Type.EquipSlot;
                    }
                    else
                    {
                        select.SlotType = EquipSelect.Type.ItemSlot;
                    }
                }
            }
        }


        ResetSelectCursor();
    }

    public void UpdateItemList()
    {
        int headerCount = MAX_EQUIP_SLOT_COUNT;
        for (int i = 0; i < MAX_EQUIP_SLOT_COUNT; i++)
        {
            string name = DUMMY_IMAGE;
            // Slot index i is cast straight to EquipLoad.EquipType, so the grid's column order
            // must match that enum's order; an empty slot keeps the dummy sprite.
            var item = equipLoad.GetEquipSlotItem((EquipLoad.EquipType)i);
            if (item != null)
            {
                name = equipLoad._EquipStatus.GetItemData(item.Id).EquipImage;
            }
            listItemSelect[i].ItemInfo = item;
            // For equip slots ItemIndex is the slot number, which OnClickItem, DropItem and
            // OnClickEquip cast back to EquipLoad.EquipType.
            listItemSelect[i].ItemIndex = i;
            listItemImage[i].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + name);
        }

        // Item slots sit after the six equip slots: inventory item i goes to grid index i + 6, so
        // item 2 fills listItemSelect[8]. Slots past the end of ListItem, up to MaxItemCount, get
        // a null ItemInfo and the dummy sprite.
        for (int max = equipLoad.MaxItemCount, i = 0; i < max; i++)
        {
            int index = i + headerCount;
            string name = DUMMY_IMAGE;
            EquipItemInfo item = null;
            if (equipLoad.ListItem.Count > i)
            {
                item = equipLoad.ListItem[i];
                var equipdata = equipLoad._EquipStatus.GetItemData(item.Id);
                if (equipdata != null)
                {
                    name = equipdata.EquipImage;
                }
                else
                {
                    // An unknown ID keeps the dummy sprite, but the slot still holds the item and
                    // stays selectable.
                    Debug.LogError("Invalidate EquipID:" + item);
                }
            }
            listItemSelect[index].ItemInfo = item;
            // Here ItemIndex is the position in ListItem, not in the grid; EquipLoad.DropItem and
            // EquipItem take that position.
            listItemSelect[index].ItemIndex = i;
            listItemImage[index].sprite = Resources.Load<Sprite>(equipLoad.ImagePath + name);
        }
    }

    public void ResetSelectCursor(bool isResetDescription = true)
    {
        // Clears the selection. The equip button stays disabled until a slot is clicked, and the
        // drop button stays enabled only in blacksmith mode, where its action does not read the
        // selection.
        cursorObject.SetActive(false);
        equipSelect = null;
        if (isResetDescription)
        {
            UpdateItemDescription(null);
        }

        EnableButton(false, IsBlacksmith);
        SetButtonText(false);
    }

    private void EnableButton(bool isEnableEquip, bool isEnableDrop)
    {
        buttonDrop.interactable = isEnableDrop;
        buttonEquip.interactable = isEnableEquip;
        textButtonEquip.color = isEnableEquip ? button.colorButtonTextEnable : button.colorButtonTextDisable;
        textButtonDrop.color = isEnableDrop ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }

    public void OnClickItem(GameObject gameObject, EquipItemInfo itemInfo)
    {
        cursorObject.transform.localPosition = gameObject.transform.localPosition;
        cursorObject.SetActive(true);
        equipSelect = gameObject.GetComponent<EquipSelect>();
        UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);

        bool isenable = false;
        bool isdrop = false;
        switch (equipSelect.SlotType)
        {
            case EquipSelect.Type.EquipSlot:
                isenable = equipLoad.isRemoveEquip((EquipLoad.EquipType)equipSelect.ItemIndex); //装備中取り出し可否
                isdrop = !equipLoad.isEmptyEquipSlot((EquipLoad.EquipType)equipSelect.ItemIndex);  //空白欄はドロップ不可
                break;
            case EquipSelect.Type.ItemSlot:
                isenable = equipLoad.isCanEquipItem(itemInfo.Id); //装備可否
                isdrop = true;
                break;
        }

        // A shop can sell any selected item, whatever the equip rules say, but not an empty slot.
        if (IsShop)
        {
            isenable = equipSelect.ItemInfo != null;
        }

        // Blacksmith mode overrides both flags: the equip button needs an item that can be powered
        // up and at least GetPriceBlackSmith crystals, which for a rarity 3 item at the default
        // price of 1 is 3 crystals.
        if (IsBlacksmith)
        {
            isenable = equipSelect.ItemInfo == null ? false : equipSelect.ItemInfo.IsCanPowerUp() && !(playerData.CristalCount < GetPriceBlackSmith());
            isdrop = true;
        }

        EnableButton(isenable, isdrop);
        // Button labels depend on the mode; only normal mode tells an equip slot (remove) apart
        // from an item slot (equip).
        SetButtonText(equipSelect.SlotType == EquipSelect.Type.EquipSlot);
    }

    void UpdateItemDescription(EquipItemInfo itemInfo, EquipSelect.Type type = EquipSelect.Type.ItemSlot)
    {
        // Placeholders shown when nothing is selected. The base values stay 0 unless a comparison
        // item is found, and the differences then equal the raw stats.
        string name = "装备品名 ";
        string commentShort = "种类";
        string commentLong = "说明";
        string price = string.Empty;
        int atk = 0;
        int def = 0;
        int mag = 0;
        int agi = 0;
        int atkBase = 0;
        int defBase = 0;
        int magBase = 0;
        int agiBase = 0;

        if (itemInfo != null)
        {
            name = itemInfo.Name;
            commentShort = itemInfo.EquipData.EquipComment1;
            commentLong = itemInfo.EquipData.EquipComment2;
            atk = itemInfo.Atk;
            def = itemInfo.Def;
            mag = itemInfo.Mag;
            // Agility comes from the master data, while the other three stats come from the item
            // info's own properties.
            agi = itemInfo.EquipData.EquipAgi;

            // 入れ替え前ステータス取得
            var baseEquip = equipLoad.GetEquipSlotItem(equipLoad.GetEquipTypeByEquipItem(itemInfo.Id));
            // Only an item in an item slot is compared, against whatever is equipped in the slot
            // it would take; an equip slot keeps base 0 and shows raw stats. An inventory sword
            // with Atk 12 against an equipped one with Atk 9 shows Atk 3.
            if (baseEquip != null && type == EquipSelect.Type.ItemSlot)
            {
                atkBase = baseEquip.Atk;
                defBase = baseEquip.Def;
                magBase = baseEquip.Mag;
                agiBase = baseEquip.EquipData.EquipAgi;
            }

            if (IsShop)
            {
                price = string.Format("<color={0}>售价 {1}</color>", Lib.GetColorString(colorPrice), itemInfo.EquipData.SellPrice);
            }

            if (IsBlacksmith)
            {
                string priceMsg = "不可强化";
                if (itemInfo.IsCanPowerUp())
                {
                    priceMsg = string.Format("费用 魔石{0}个", GetPriceBlackSmith());
                }
                price = Lib.GetStringWithColorTag(priceMsg, colorPrice);
            }
        }

        var updateMsg = string.Empty;
        // Placeholders: {0} name, {1} short comment, {2} to {5} stat differences, {6} long
        // comment, {7} price. Normal leaves out the price, shop the long comment and blacksmith
        // the short comment; string.Format ignores the arguments left unused.
        switch (this.type)
        {
            case Type.Normal:
                updateMsg = "{0} {1}\n攻击 {2}／防御 {3}／魔法 {4}／敏捷 {5}\n{6}\n";
                break;
            case Type.Shop:
                updateMsg = "{0}  {7}\n{1}\n攻击 {2}／防御 {3}／魔法 {4}／敏捷 {5}";
                break;
            case Type.Blacksmith:
                updateMsg = "{0} {7}\n攻击 {2}／防御 {3}／魔法 {4}／敏捷 {5}\n{6}\n";
                break;
        }

        textItemDescription.text = string.Format(updateMsg
            , name, commentShort
            , GetColorStringParameter(atk - atkBase, type), GetColorStringParameter(def - defBase, type), GetColorStringParameter(mag - magBase, type), GetColorStringParameter(agi - agiBase, type)
            , commentLong, price);
    }

    string GetColorStringParameter(int plus, EquipSelect.Type type)
    {
        // A positive difference uses colorParamPlus, a negative one colorParamMinus and zero
        // colorParamEqual. An equip slot is always neutral because it shows raw values rather than
        // a difference, and positives print without a plus sign.
        string color = (plus == 0 ? colorParamEqual : (plus > 0 ? colorParamPlus : colorParamMinus));
        if (type == EquipSelect.Type.EquipSlot)
        {
            color = colorParamEqual;
        }
        return string.Format("<color={0}>{1}</color>", color, plus.ToString());
    }

    public void CancelDropItem()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Precondition: a slot is selected, since equipSelect is read directly.
        UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);
    }
    
    public void DropItem()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // The item is captured first because ResetSelectCursor below clears equipSelect, and the
        // final message still needs the name.
        var item = equipSelect.ItemInfo;
        bool isNeedResetCard = false;

        switch (equipSelect.SlotType)
        {
            case EquipSelect.Type.EquipSlot:
                equipLoad.RemoveEquipSlotItem((EquipLoad.EquipType)equipSelect.ItemIndex, false, true);
                if (equipSelect.ItemIndex == (int)EquipLoad.EquipType.Weapon)
                {
                    // 武器を捨てたら、カードもリセット
                    isNeedResetCard = true;
                }
                break;
            case EquipSelect.Type.ItemSlot:
                equipLoad.DropItem(equipSelect.ItemIndex);
                break;
        }

        // The order matters. Parameters are recomputed from the new equipment, and the grid is
        // rebuilt so that ItemIndex values match the changed inventory. The selection is cleared
        // before ShowMessage because ResetSelectCursor writes the placeholder description, which
        // ShowMessage then replaces.
        PlayerStatus.GetInstance().ChangeParamByEquip();
        UpdateItemList();
        ResetSelectCursor();

        string addMsg = string.Empty;
        if(isNeedResetCard)
        {
            CardManager.GetInstance().ResetCardAll();
            addMsg = ChangeCardMessage;
        }
        ShowMessage(string.Format("已丢弃{0}。{1}",item.Name, addMsg));

        // In battle the drop uses up the turn: the window closes after a delay and the turn count
        // advances.
        if (battleEvent.IsInBattle)
        {
            StartCloseWindowInBattle();
        }
    }

    /// <summary>
    /// Appended to the action message whenever cards were reset. It holds no format placeholders,
    /// so appending it before string.Format in OnClickEquip does not change the result.
    /// </summary>
    const string ChangeCardMessage = "\n由于您变更了武器类别，持有卡牌也重置了。";

    public void OnClickItemTab()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        if (equipSelect)
        {
            UpdateItemDescription(equipSelect.ItemInfo, equipSelect.SlotType);
        }
        else
        {
            ResetSelectCursor();
        }
    }

    public void OnClickEquip()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // With no selection the click only plays the sound; shop and blacksmith modes then hand
        // off entirely to SellItem and PowerUpItem.
        if (equipSelect == null)
        {
            return;
        }

        if (IsShop)
        {
            SellItem();
            return;
        }
        if (IsBlacksmith)
        {
            PowerUpItem();
            return;
        }

        var itemInfo = equipSelect.ItemInfo;
        int index = equipSelect.ItemIndex;
        EquipLoad.EquipType equipTypeTo = (EquipLoad.EquipType)equipSelect.ItemIndex;
        EquipData dataEquipSelect = itemInfo.EquipData;
        string message = string.Empty;
        bool isNeedResetCard = false;
      
        switch (equipSelect.SlotType)
        {
            case EquipSelect.Type.EquipSlot:
                equipLoad.RemoveEquipSlotItem(equipTypeTo, true, false);

                message = "已卸下{0}。";
                if(equipTypeTo == EquipLoad.EquipType.Weapon)
                {
                    isNeedResetCard = true;
                }
                break;
            case EquipSelect.Type.ItemSlot:
                // カード状態が変更あるなら、カード捨てる処理必要
                isNeedResetCard = equipLoad.EquipItem(index);

                message = "已装备{0}。";
                break;
        }

        PlayerStatus.GetInstance().ChangeParamByEquip();
        UpdateItemList();
        ResetSelectCursor();

        if(isNeedResetCard)
        {
            CardManager.GetInstance().ResetCardAll();
            message += ChangeCardMessage;
        }

        // The message keeps its {0} placeholder until here, so the card notice appended above is
        // formatted along with it, using the name taken before the change.
        ShowMessage(string.Format(message, dataEquipSelect.EquipName));

        // 戦闘中なら、ウインドウ閉じてターン進める。
        if (battleEvent.IsInBattle)
        {
            StartCloseWindowInBattle();
        }
    }
    
    public void SetButtonText(bool isModeEquipSlot)
    {
        string eq = string.Empty;
        string drop = string.Empty;
        switch (type)
        {
            case Type.Normal:
                eq = isModeEquipSlot ? "卸下" : "装备";
                drop = "丢弃";
                break;
            case Type.Shop:
                eq = "出售";
                drop = "放弃";
                break;
            case Type.Blacksmith:
                eq = "交出";
                drop = "放弃";
                break;
        }
        textButtonEquip.text = eq;
        textButtonDrop.text = drop;
    }

    /// <summary>
    /// Normal mode asks for confirmation through EquipFinalConfirm; shop and blacksmith call the
    /// same ItemButtonClick that PowerUpItem and CloseWindowAndAddTurn use.
    /// </summary>
    public void OnClickDropButton()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        
        switch (type)
        {
            case Type.Normal:
                button.EquipFinalConfirm();
                break;
            case Type.Shop:
                button.ItemButtonClick();
                break;
            case Type.Blacksmith:
                button.ItemButtonClick();
                break;
        }
    }

    void SellItem()
    {
        // お金払い
        PlayerData.GetInstance().AddGold(equipSelect.ItemInfo.EquipData.SellPrice);
        PlayerStatus.GetInstance().ShowStatus(false);
        // DropItem clears equipSelect, which is why the gold was paid first; the drop message
        // DropItem shows is then replaced by the thank-you line.
        DropItem();
        ShowMessage("谢谢惠顾。");
    }

    void ShowMessage(string message)
    {
        textItemDescription.text = message;
    }

    #region battle in

    public void StartCloseWindowInBattle()
    {
        StartCoroutine(CloseWindowAndAddTurn());
    }
    
    IEnumerator CloseWindowAndAddTurn()
    {
        // 入力無効
        button._NormalEvent.DisableInput();

        // Input stays off during the wait, so no other click acts on the window before it closes
        // and the turn advances by one.
        yield return new WaitForSeconds(itemWindowController.intervalCloseWindowInBattle);

        button.ItemButtonClick();
        battleEvent.AddTurn(1);
    }

    #endregion

    #region black smith

    void PowerUpItem()
    {
        PlayerData playerData = PlayerData.GetInstance();
        int price = GetPriceBlackSmith();
        // The crystal check is repeated at the moment of the power-up; with too few crystals the
        // click does nothing beyond the sound played in OnClickEquip.
        if (playerData.CristalCount < price)
        {
            return;
        }

        // 文字色つけたいから、ここで退避
        string itemName = equipSelect.ItemInfo.Name;
        equipSelect.ItemInfo.PowerUp();
        equipLoad.Save(false);
        playerData.MinusCrystal(price);

        string msg1 = "冶炼商独眼巨人\n「给，武器已经强化好了」\n";

        // If PlusAtk is still 0 after the power-up, the message shows 0; otherwise it shows the
        // item's PlusNumber string.
        var addMsg = equipSelect.ItemInfo.PlusAtk == 0 ? "0" : equipSelect.ItemInfo.PlusNumber;
        string msg2 = string.Format("{0}已强化为{1}！", itemName, addMsg);
        battleEvent._NormalEvent.SetMessage(msg1 + Lib.GetStringWithColorTag(msg2, colorBlackSmith));

        // ボタン入力あるとselectクリアしちゃうから、閉じる方向で
        button.ItemButtonClick();
        soundManager.PlaySE(SoundManager.SE.BlackSmith);

        // After an increment to 1, 2 or 3, RandomButton_L is enabled; reaching 4 disables it and
        // resets the count to 0.
        RandomEvent.count++;
        if (RandomEvent.count == 4)
        {
            // アイテム鑑定機を利用不能に
            button.EnableButton(button.RandomButton_L, false);
            RandomEvent.count = 0;
        }
        else
        {
            // アイテム鑑定機を利用可能に
            button.EnableButton(button.RandomButton_L, true);
        }

        // 装備作成直後に反映しておかないといけない（何ででしょうね）
        PlayerStatus.GetInstance().ChangeParamByEquip();
        PlayerStatus.GetInstance().ShowStatus(false);
    }

    int GetPriceBlackSmith()
    {
        if(equipSelect == null)
        {
            return 0;
        }
        // The cost is rarity times PriceCrystalForBlackSmith: rarity 4 at the default of 1 costs 4
        // crystals. With no selection it is 0.
        return equipSelect.ItemInfo.EquipData.EquipRare * PriceCrystalForBlackSmith;
    }

    #endregion
}
