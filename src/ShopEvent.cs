/*
 * Runs the merchant shop event. ShopEventRaise offers the shop, and the left button then drives
 * ShopMode: the first press opens the window and later presses buy the selected slot, while
 * IgnoreMode leaves the shop. Initialize collects the item and equipment slot objects from the
 * shop window once, and InitializeShopItem fills them with random stage treasure drawn without
 * repeats. Clicking a slot stores it in itemSelect or equipSelect, moves the cursor, shows the
 * slot's description and enables buying only when gold covers the price. OnClickBuyItem adds the
 * chosen entry to the inventory, charges gold and empties that slot, and UpdateItemList redraws
 * every slot's sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopEvent : MonoBehaviour
{
    [SerializeField]
    private GameObject cursorObject;
    [SerializeField]
    private ItemLoad itemLoad;
    [SerializeField]
    private EquipLoad equipLoad;
    [SerializeField]
    private Text textItemDescription;
    [SerializeField]
    private Color colorPrice = Color.white;
    [SerializeField]
    private Color colorButtonTextNormal = Color.white;
    [SerializeField]
    private Color colorButtonTextDisable = Color.gray;
    /// <summary>
    /// Rich-text color values used by GetColorStringParameter for a stat difference of zero, above
    /// zero and below zero.
    /// </summary>
    [SerializeField]
    private string colorParamEqual = "white";
    [SerializeField]
    private string colorParamPlus = "#20ff20";
    [SerializeField]
    private string colorParamMinus = "#ff8080";

    public GameObject DeadMan01;
    public GameObject ShopWindow;
    public GameObject ShopButton_L;
    public GameObject ShopButton_R;
    public GameObject CancelButton;
    public Text ShopButton_LText;
    public Text ShopButton_RText;
    public Text CancelButtonText;
    public NormalEvent _NormalEvent;
    public TresureEvent _TresureEvent;
    public BattleEvent _BattleEvent;
    public RandomEvent _RandomEvent;
    public PlayerStatus _PlayerStatus;
    public Button button;

    /// <summary>
    /// Parallel per-slot lists filled in slot order by Initialize, so index i in the object, image
    /// and select lists refers to the same slot.
    /// </summary>
    List<GameObject> listItemObject = new List<GameObject>();
    List<Image> listItemImage = new List<Image>();
    List<ItemSelect> listItemSelect = new List<ItemSelect>();
    /// <summary>
    /// Ids offered in each item slot by index; 0 marks a slot that is empty or already bought.
    /// </summary>
    List<int> listItemId = new List<int>();
    List<GameObject> listEquipObject = new List<GameObject>();
    List<Image> listEquipImage = new List<Image>();
    List<EquipSelect> listEquipSelect = new List<EquipSelect>();
    /// <summary>
    /// Equipment offered in each equipment slot by index; null marks a slot that is empty or
    /// already bought.
    /// </summary>
    List<EquipItemInfo> listEquipInfo = new List<EquipItemInfo>();

    /// <summary>
    /// At most one of these is non-null at a time, and OnClickBuyItem uses it to decide which kind
    /// of purchase to make.
    /// </summary>
    ItemSelect itemSelect;
    EquipSelect equipSelect;

    const string DUMMY_IMAGE_ITEM = "Item000";
    const string DUMMY_IMAGE_EQUIP = "Equip000";
    /// <summary>
    /// Used both as the number of slots Initialize searches for and as the number of draws
    /// InitializeShopItem makes.
    /// </summary>
    int maxSellItem = 6;

    private PlayerData playerData;

    /// <summary>
    /// False until ShopMode first opens the window, so the same left button opens the shop first
    /// and buys afterwards; only IgnoreMode sets it back to false.
    /// </summary>
    private bool inShop = false;

    void Start()
    {
        Initialize();
    }

    void Update()
    {
    }

    private void Initialize()
    {
        playerData = PlayerData.GetInstance();
        // Stops a second call from appending the same slots again, which would make the lists
        // longer than the number of slots.
        if (listItemImage.Count > 0) return;
        int itemIndexMax = maxSellItem;
        // Item slots are children of ShopWindow named Item1_2 through Item6_2, and equipment slots
        // are named Equip1_3 through Equip6_3; a missing name is skipped, so the lists can hold
        // fewer than maxSellItem entries.
        int lineNumber = 2;
        for (int i=1; i<=itemIndexMax; i++)
        {
            string objName = string.Format("Item{0}_{1}", i, lineNumber);
            Transform objTransform = this.ShopWindow.transform.Find(objName);
            if (objTransform != null)
            {
                GameObject obj = objTransform.gameObject;
                listItemObject.Add(obj);
                listItemImage.Add(obj.GetComponent<Image>());
                listItemSelect.Add(obj.GetComponent<ItemSelect>());
            }
        }
        lineNumber = 3;
        for (int i = 1; i <= itemIndexMax; i++)
        {
            string objName = string.Format("Equip{0}_{1}", i, lineNumber);
            Transform objTransform = this.ShopWindow.transform.Find(objName);
            if (objTransform != null)
            {
                GameObject obj = objTransform.gameObject;
                listEquipObject.Add(obj);
                listEquipImage.Add(obj.GetComponent<Image>());
                EquipSelect equipSelect = obj.GetComponent<EquipSelect>();
                // Marks these as shop slots, so UpdateEquipDescription compares their stats
                // against the equipment the player already has on.
                equipSelect.SlotType = EquipSelect.Type.ItemSlot;
                listEquipSelect.Add(equipSelect);
            }
        }
    }

    public void ShopEventRaise()
    {
        // Sets the merchant's greeting and shows the merchant with both buttons. The left button
        // is enabled here so the shop can be opened before any slot is selected.
        _NormalEvent.SetMessage("亡灵商人\n「买点什么吗？现在有些不错的东西哦……」");

        // ボタンを表示
        ShopButton_LText.text = "购买";
        ShopButton_RText.text = "无视";
        DeadMan01.SetActive(true);
        ShopButton_L.SetActive(true);
        ShopButton_R.SetActive(true);
        EnableButton(true);
    }

    /// <summary>
    /// Hides only the merchant and the two buttons; ShopWindow and inShop are left as they are.
    /// </summary>
    public void DeleteShopImage()
    {
        DeadMan01.SetActive(false);
        ShopButton_L.SetActive(false);
        ShopButton_R.SetActive(false);
    }

    public void ShopMode()
    {
        if (inShop  == false)
        {
            // 商店模式
            _NormalEvent.MainText.text = "道具名";
            this.ShopWindow.SetActive(true);
            ShopButton_RText.text = "放弃";

            // The stock is drawn again on each opening, and then the cursor and selection are
            // cleared, which also disables buying.
            InitializeShopItem();

            ResetSelectCursor();

            UpdateMessage("挑挑想要的东西吧……\n你要是有什么想卖的，我也可以买……", true);


            inShop = true;
        }
        else // 购买
        {
            // 購入処理
            OnClickBuyItem();
        }
    }

    /// <summary>
    /// The window is hidden and inShop is cleared right away, and the coroutine returns to
    /// NormalEvent's normal mode after two seconds.
    /// </summary>
    public void IgnoreMode()
    {
        _NormalEvent.SetMessage("亡灵商人\n「这样啊……那下次再见」");
        _NormalEvent.ButtonScreen.SetActive(true);
        StartCoroutine(waitSecond(2.0f));
        ShopWindow.SetActive(false);
        inShop = false;
    }

    private IEnumerator waitSecond(float sec)
    {
        yield return new WaitForSeconds(sec);
        _NormalEvent.GetNormalMode();

    }

    /// <summary>
    /// Marks the item and equipment windows as being used in the shop before opening them through
    /// the project's own Button component.
    /// </summary>
    public void OnClickSellItem()
    {
        _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = true;
        _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = true;
        button.ItemButtonClick();
    }

    /// <summary>
    /// Each slot index from 0 to maxSellItem-1 is written into listItemSelect and listEquipSelect,
    /// so Initialize must have found all six slots of each kind. Each draw removes the chosen
    /// candidate so it cannot be offered twice. For example, with four item candidates, slots 0–3
    /// get ids, slots 4 and 5 get id 0, and listItemId ends with only four entries.
    /// </summary>
    public void InitializeShopItem()
    {
        int stageNumber = PlayerData.GetInstance().StageNumber;

        // 宝箱の道具候補を作る
        List<ItemData> candidates = itemLoad.CreateTreasureItemList(stageNumber);
        this.listItemId.Clear();
        for (int i = 0; i < maxSellItem; i++)
        {
            int max = candidates.Count;
            int itemId = 0;
            if (max>0)
            {
                // Unity's integer Random.Range excludes its upper bound, so the index always falls
                // within the list.
                ItemData item = candidates[Random.Range(0, max)];
                itemId = item.ItemID;
                this.listItemId.Add(itemId);
                candidates.Remove(item);
            }
            this.listItemSelect[i].ItemId = itemId;
            this.listItemSelect[i].ItemIndex = i;
        }

        // 装備は腕輪を除いてランダム取得
        List<EquipData> candidatesEquip = equipLoad.CreateTreasureItemList(stageNumber);
        // The matches are gathered first and removed afterwards, because removing from
        // candidatesEquip inside its own foreach would throw.
        List<EquipData> removeList = new List<EquipData>();
        foreach (EquipData equip in candidatesEquip)
        {
            switch (equip.EquipID)
            {
                // The eight ids 257–264, which the comments mark as bracelets, are kept out of the
                // shop stock.
                case 257: // 腕輪
                case 258: // 腕輪
                case 259: // 腕輪
                case 260: // 腕輪
                case 261: // 腕輪
                case 262: // 腕輪
                case 263: // 腕輪
                case 264: // 腕輪
                    removeList.Add(equip);
                    break;
            }
        }
        foreach (EquipData equip in removeList)
        {
            candidatesEquip.Remove(equip);
        }
        this.listEquipInfo.Clear();
        for (int i = 0; i < maxSellItem; i++)
        {
            int max = candidatesEquip.Count;
            EquipItemInfo equipInfo = null;
            if (max > 0)
            {
                EquipData equip = candidatesEquip[Random.Range(0, max)];
                // Shop equipment is built with a second argument of 0.
                equipInfo = new EquipItemInfo(equip, 0);
                this.listEquipInfo.Add(equipInfo);
                candidatesEquip.Remove(equip);
            }
            this.listEquipSelect[i].ItemInfo = equipInfo;
            this.listEquipSelect[i].ItemIndex = i;
        }

        UpdateItemList();
        ResetSelectCursor();
    }

    /// <summary>
    /// Hides the cursor and disables the buy button, so nothing can be bought until a slot is
    /// clicked again. Only itemSelect is cleared here, and equipSelect keeps its value.
    /// </summary>
    public void ResetSelectCursor(bool isResetDescription = true)
    {
        cursorObject.SetActive(false);
        this.itemSelect = null;
        if (isResetDescription)
        {
            // Passes -1 as an id for "no selection". When the lookup returns null, the placeholder
            // name and effect text are shown instead.
            UpdateItemDescription(-1);
        }
        EnableButton(false);
    }

    /// <summary>
    /// Redraws every slot from listItemId and listEquipInfo. An index past the list end, an id of 0,
    /// or a null entry shows the placeholder sprite.
    /// </summary>
    public void UpdateItemList()
    {
        for (int i = 0; i < this.listItemObject.Count; i++)
        {
            // A slot at or beyond the end of the list, or one with id 0, loads the placeholder
            // sprite from ImagePath.
            string imageFileName = DUMMY_IMAGE_ITEM;
            int itemId = 0;
            if (this.listItemId.Count > i)
            {
                itemId = this.listItemId[i];
                if (itemId > 0)
                {
                    imageFileName = this.itemLoad._ItemStatus.GetItemData(itemId).ItemImage;
                }
            }
            // The select components are rewritten from the lists, so they match what is drawn even
            // after a purchase has emptied a slot.
            this.listItemSelect[i].ItemId = itemId;
            this.listItemSelect[i].ItemIndex = i;
            this.listItemImage[i].sprite = Resources.Load<Sprite>(this.itemLoad.ImagePath + imageFileName);
        }

        for (int i = 0; i < this.listEquipObject.Count; i++)
        {
            string imageFileName = DUMMY_IMAGE_EQUIP;
            EquipItemInfo equipInfo = null;
            if (this.listEquipInfo.Count > i)
            {

                equipInfo = this.listEquipInfo[i];
                if (equipInfo != null)
                {
                    imageFileName = this.equipLoad._EquipStatus.GetItemData(equipInfo.Id).EquipImage;
                }
            }
            this.listEquipSelect[i].ItemInfo = equipInfo;
            this.listEquipSelect[i].ItemIndex = i;
            this.listEquipImage[i].sprite = Resources.Load<Sprite>(this.equipLoad.ImagePath + imageFileName);
        }
    }

    /// <summary>
    /// Builds a name line with the price in a colorPrice tag, followed by the item's first comment
    /// line. A null lookup falls back to the default texts.
    /// </summary>
    private void UpdateItemDescription(int itemId)
    {
        ItemData itemData = itemLoad._ItemStatus.GetItemData(itemId);
        string itemName = "道具名";
        string itemComment = "道具效果";
        if (itemData != null)
        {
            itemName = string.Format("{0}  <color={1}>售价 {2}</color>", itemData.ItemName, Lib.GetColorString(colorPrice), itemData.ItemPrice);
            itemComment = itemData.ItemComment1;
        }
        UpdateMessage(itemName + "\n" + itemComment);
    }

    /// <summary>
    /// Shows each stat as the shop item's value minus the value of the item worn in the same
    /// equipment type, when one is worn and type is ItemSlot. For example, attack 12 against a worn
    /// 8 shows 4 in colorParamPlus, and defense 5 against 9 shows -4 in colorParamMinus. With no
    /// worn item, the raw stats are shown.
    /// </summary>
    private void UpdateEquipDescription(int itemId, EquipSelect.Type type = EquipSelect.Type.ItemSlot)
    {
        EquipData equipData = equipLoad.GetEquipData(itemId);
        string itemName = "装备品名 ";
        string itemType = "种类";
        string comment = "说明";
        string itemPrice = string.Empty;

        int atk = 0;
        int def = 0;
        int mag = 0;
        int dex = 0;
        int atkEquipSlot = 0;
        int defEquipSlot = 0;
        int magEquipSlot = 0;
        int dexEquipSlot = 0;

        if (equipData != null)
        {
            itemName = equipData.EquipName;
            itemType = equipData.EquipComment1;
            comment = equipData.EquipComment2;
            atk = equipData.EquipAtk;
            def = equipData.EquipDef;
            mag = equipData.EquipMag;
            dex = equipData.EquipAgi;

            // 装備品の場所に行くのなら、現在の装備品と差分をとる
            EquipItemInfo itemInfo = equipLoad.GetEquipSlotItem(equipLoad.GetEquipTypeByEquipItem(equipData.EquipID));
            if (itemInfo != null && type == EquipSelect.Type.ItemSlot)
            {
                atkEquipSlot = itemInfo.Atk;
                defEquipSlot = itemInfo.Def;
                magEquipSlot = itemInfo.Mag;
                dexEquipSlot = itemInfo.EquipData.EquipAgi;
            }

            itemPrice = string.Format("<color={0}>售价 {1}</color>", Lib.GetColorString(colorPrice), equipData.EquipPrice);
        }
        // Argument {7}, the price tag, appears on the first line after the name.
        UpdateMessage(string.Format("{0}  {7}\n{1}\n攻击 {2}／防御 {3}／魔法 {4}／敏捷 {5}", 
            itemName, itemType,
            GetColorStringParameter(atk-atkEquipSlot, type),
            GetColorStringParameter(def - defEquipSlot, type),
            GetColorStringParameter(mag - magEquipSlot, type), 
            GetColorStringParameter(dex - dexEquipSlot, type),
            comment,
            itemPrice
        ));
    }

    // 道具の説明欄
    private void UpdateMessage(string msg, bool isEffect = false)
    {
        // The effect path hands the text to NormalEvent's singleton so it can be displayed into
        // textItemDescription. The plain path replaces the text at once.
        if (isEffect)
        {
            NormalEvent.GetInstance().SetMessageWithEffect(msg, this.textItemDescription);
        }
        else
        {
            this.textItemDescription.text = msg;
        }
    }

    /// <summary>
    /// Toggles only the left button, which is the buy button while the shop is open, and greys out
    /// its label when it is disabled.
    /// </summary>
    private void EnableButton(bool isEnable)
    {
        ShopButton_L.GetComponent<UnityEngine.UI.Button>().interactable = isEnable;
        ShopButton_LText.color = isEnable ? colorButtonTextNormal : colorButtonTextDisable;
    }


    private string GetColorStringParameter(int plus, EquipSelect.Type type)
    {
        // Zero uses colorParamEqual, a positive value colorParamPlus and a negative value
        // colorParamMinus. The number is written with ToString, so negative values keep their
        // minus sign and positive values have no plus sign.
        string colorParam = plus == 0 ? colorParamEqual : (plus > 0 ? colorParamPlus : colorParamMinus);

        return string.Format("<color={0}>{1}</color>", colorParam, plus.ToString());
    }

    public void OnClickItem(GameObject gameObject, int itemId)
    {
        // Copying localPosition lines the cursor up with the slot only when both share the same
        // parent.
        this.cursorObject.transform.localPosition = gameObject.transform.localPosition;
        this.cursorObject.SetActive(true);
        UpdateItemDescription(itemId);
        this.itemSelect = gameObject.GetComponent<ItemSelect>();
        // Clearing the other selection makes sure OnClickBuyItem buys only this kind of entry.
        this.equipSelect = null;

        // 購入ボタンを押せるか
        int itemPrice = itemLoad._ItemStatus.GetItemData(itemId).ItemPrice;
        // For example, 100 gold against a price of 120 leaves the buy button disabled.
        EnableButton(playerData.GoldCount >= itemPrice);
    }

    public void OnClickEquip(GameObject gameObject, EquipItemInfo itemInfo)
    {
        this.cursorObject.transform.localPosition = gameObject.transform.localPosition;
        this.cursorObject.SetActive(true);

        this.equipSelect = gameObject.GetComponent<EquipSelect>();
        this.itemSelect = null;
        // The description uses the id from the slot's own EquipSelect, while the price check below
        // uses the itemInfo argument.
        UpdateEquipDescription(this.equipSelect.ItemInfo.Id, this.equipSelect.SlotType);

        // 購入ボタンを押せるか
        int itemPrice = this.equipLoad._EquipStatus.GetItemData(itemInfo.Id).EquipPrice;
        EnableButton(playerData.GoldCount >= itemPrice);
    }

    /// <summary>
    /// Uses Unity's object truth test on itemSelect and equipSelect; when neither is set, only the
    /// button sound plays.
    /// </summary>
    public void OnClickBuyItem()
    {
        SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
        string msgFull = "持有品似乎满了。\n先卖出一些吧。";
        string msgEnd = "谢谢惠顾。";
        if (this.itemSelect)
        {
            // The capacity check comes before anything changes, so a full inventory leaves the
            // gold, the stock and the selection as they were.
            if (!this.itemLoad.IsCanAddItem())
            {
                UpdateMessage(msgFull, true);
                return;
            }

            // 購入処理
            this.itemLoad.AddItem(itemSelect.ItemId);

            // ゴールドを消費する
            playerData.MinusGold(this.itemLoad._ItemStatus.GetItemData(itemSelect.ItemId).ItemPrice);
            _PlayerStatus.ShowStatus(false);

            // リストから削除する
            this.listItemId[this.itemSelect.ItemIndex] = 0;
            this.listItemSelect[this.itemSelect.ItemIndex].ItemId = 0;

            // 更新する
            UpdateItemList();

            ResetSelectCursor(true);

            UpdateMessage(msgEnd, true);
        }
        else if (this.equipSelect)
        {
            // This runs the same steps as the item branch, but the emptied slot is marked with
            // null instead of 0.
            if (!this.equipLoad.IsCanAddItem())
            {
                UpdateMessage(msgFull, true);
                return;
            }

            // 購入処理
            this.equipLoad.AddItem(this.equipSelect.ItemInfo);

            // ゴールドを消費する
            playerData.MinusGold(equipLoad._EquipStatus.GetItemData(equipSelect.ItemInfo.Id).EquipPrice);
            _PlayerStatus.ShowStatus(false);

            // リストから削除する
            this.listEquipInfo[equipSelect.ItemIndex] = null;
            this.listEquipSelect[equipSelect.ItemIndex].ItemInfo = null;

            // 更新する
            UpdateItemList();

            ResetSelectCursor(true);

            UpdateMessage(msgEnd, true);
        }
    }
}
