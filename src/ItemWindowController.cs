/*
 * Drives the item window. On Awake it gathers the slot objects named Item{column}_{row}, and
 * UpdateItemList fills them from the inventory held by itemLoad. Clicking a slot through
 * ItemSelect moves the cursor, shows the item's text and enables the use and drop buttons;
 * itemSelect keeps that slot until a later use, drop, sell or reset. UseItem dispatches on the
 * item's effect type, and each handler either refuses with a message or consumes the item. When
 * IsShop is set, the same buttons sell the item or close the window instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemWindowController : MonoBehaviour
{
    #region INSPECTOR_VARIABLE
    
    [SerializeField]
    private ItemLoad itemLoad;
    [SerializeField]
    private GameObject cursorObject;
    [SerializeField]
    private Text textItemDescription;
    [SerializeField]
    private UnityEngine.UI.Button buttonUse;
    [SerializeField]
    private UnityEngine.UI.Button buttonDrop;
    [SerializeField]
    private Text textButtonUse;
    [SerializeField]
    private Text textButtonDrop;
    [SerializeField]
    private GameObject shopWindow;
    [SerializeField]
    private Color colorPrice;
    [SerializeField]
    private Button button;
    [SerializeField]
    private GameObject itemWindow;
    [SerializeField]
    public float intervalCloseWindowInBattle = 1.0f;


    /// <summary>
    /// These three lists are filled together in Initialize, so one index refers to the same slot in
    /// each. UpdateItemList treats that index as the inventory position.
    /// </summary>
    private List<GameObject> listItemObject = new List<GameObject>();
    private List<Image> listItemImage = new List<Image>();
    private List<ItemSelect> listItemSelect = new List<ItemSelect>();
    /// <summary>
    /// Holds the slot chosen by the last OnClickItem, or null after ResetSelectCursor. The use and
    /// drop buttons become interactable only in OnClickItem, which is also the only place that sets
    /// this field.
    /// </summary>
    private ItemSelect itemSelect;
    private PlayerData playerData;
    private BattleEvent battleEvent;
    private SoundManager soundManager;

    #endregion //INSPECTOR_VARIABLE
    #region PROPERTY
    /// <summary>
    /// SHOP内から開かれているか
    /// </summary>
    public bool IsShop { get; set; }
    
    #endregion //PROPERTY

    private void Awake()
    {
        Initialize();
    }

    void Start()
    {
        // Runs again after Awake's Initialize, so the cursor starts hidden, the description shows
        // placeholders and both buttons are disabled.
        ResetSelectCursor(true);
    }

    void Update()
    {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Initialize()
    {
        playerData = PlayerData.GetInstance();
        battleEvent = BattleEvent.GetInstance();
        soundManager = SoundManager.GetInstance();
        // Singletons are fetched on every call, but the slots are collected only once. A repeated
        // call therefore never appends duplicate slots.
        if (listItemImage.Count > 0) return;

        // Rows i = 0..4 form the outer loop and columns j = 1..6 the inner one, giving the order
        // Item1_0 … Item6_0, then Item1_1, and so on. When every name exists, index = i*6 + (j-1);
        // for example, Item3_2 is at index 14. A missing name is skipped and shifts all later
        // indices down by one.
        for (int i = 0; i <= 4; i++)
        {
            for(int j = 1; j <= 6; j++)
            {
                string findName = string.Format("Item{0}_{1}", j, i);
                Transform itemT = itemWindow.transform.Find(findName);
                if (itemT)
                {
                    GameObject item = itemT.gameObject;
                    listItemObject.Add(item);
                    listItemImage.Add(item.GetComponent<Image>());
                    listItemSelect.Add(item.GetComponent<ItemSelect>());
                }
            }
        }
        ResetSelectCursor(true);
    }
    /// <summary>
    /// アイテム表示更新
    /// </summary>
    public void UpdateItemList()
    {
        UpdateButtonText();
        // Every slot up to MaxItemCount is rewritten. With 3 items and a MaxItemCount of 30, slots
        // 0–2 get their item id and image, and slots 3–29 get id 0 and the Item000 image. Indexing
        // listItemSelect[i] requires Initialize to have found at least MaxItemCount slots.
        int maxItemCount = itemLoad.MaxItemCount;
        for (int i = 0; i < maxItemCount; i++)
        {
            string itemImageName = "Item000";
            int itemId = 0;
            if (itemLoad.ListItem.Count > i)
            {
                itemId = itemLoad.ListItem[i];
                itemImageName = itemLoad._ItemStatus.GetItemData(itemId).ItemImage;
            }
            listItemSelect[i].ItemId = itemId;
            // ItemIndex stores the inventory position, which DropItem and SellItem pass to
            // itemLoad.DropItem.
            listItemSelect[i].ItemIndex = i;
            listItemImage[i].sprite = Resources.Load<Sprite>(itemLoad.ImagePath + itemImageName);
        }
    }

    #region CURSOR_OPERATING
    /// <summary>
    /// 選択に使うカーソルをオフにする
    /// </summary>
    /// <param name="isResetDescription">説明領域もリセットする</param>
    public void ResetSelectCursor(bool isResetDescription = true)
    {
        // Hiding the cursor and clearing itemSelect, and not only disabling the buttons, means
        // OnClickItemTab will also treat the window as having no selection.
        cursorObject.SetActive(false);
        itemSelect = null;
        // Passing -1 shows the placeholder name and effect labels, unless some item has id -1.
        // Callers that have just written a message pass false so that message stays on screen.
        if(isResetDescription) UpdateItemDescription(-1);
        EnableButton(false);
    }
    /// <summary>
    /// ボタンを有効化 or 無効化
    /// </summary>
    /// <param name="isEnable">するかしないか</param>
    private void EnableButton(bool isEnable)
    {
        buttonUse.interactable =  isEnable;
        buttonDrop.interactable = isEnable;
        // Label colours for the enabled and disabled states come from the Button component, so
        // both labels always change together.
        textButtonUse.color = isEnable ? button.colorButtonTextEnable : button.colorButtonTextDisable;
        textButtonDrop.color = isEnable ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }
    /// <summary>
    /// ボタンのテキストを更新
    /// </summary>
    private void UpdateButtonText()
    {
        // Called from UpdateItemList, so IsShop must be set before the list is refreshed for the
        // labels to match the mode.
        textButtonUse.text = IsShop ? "出售" : "使用";
        textButtonDrop.text = IsShop ? "放弃" : "丢弃";
    }

#endregion //CURSOR_OPERATING
    #region BUTTON_EVENT
    /// <summary>
    /// アイテム選択
    /// </summary>
    /// <param name="gameObject">指定オブジェクト</param>
    /// <param name="itemId">指定アイテムのID</param>
    public void OnClickItem(GameObject gameObject, int itemId)
    {
        cursorObject.transform.localPosition = gameObject.transform.localPosition;
        cursorObject.SetActive(true);
        UpdateItemDescription(itemId);

        // The selection is read from the clicked object and not from the itemId argument. Later
        // actions therefore use that slot's current ItemId and ItemIndex.
        itemSelect = gameObject.GetComponent<ItemSelect>();
        EnableButton(true);
    }
    /// <summary>
    /// 選択中のアイテムの説明を更新
    /// </summary>
    /// <param name="itemId">指定アイテムのID</param>
    private void UpdateItemDescription(int itemId)
    {
        // A null result, from -1 or an unknown id, leaves the placeholder name and effect labels
        // in place.
        ItemData itemData = itemLoad._ItemStatus.GetItemData(itemId);

        string nameText = "道具名";
        string descriptionText = "道具效果";
        if (itemData != null)
        {
            nameText = itemData.ItemName;
            descriptionText = itemData.ItemComment1;
            if (IsShop)
            {
                // Appends the sell price in a rich-text colour tag built from colorPrice. The
                // value shown is SellPrice, which is also the amount SellItem pays.
                nameText = string.Format("{0} <color={1}>售价 {2}</color>", nameText
                   , Lib.GetColorString(colorPrice)
                   , itemData.SellPrice);
            }
        }
        textItemDescription.text = nameText + "\n" + descriptionText;
    }
    /// <summary>
    /// 捨てるのを取消
    /// </summary>
    public void CancelDropItem()
    {
        // Needs a selection, because it reads itemSelect without checking it.
        UpdateItemDescription(itemSelect.ItemId);
    }
    /// <summary>
    /// アイテム捨てる
    /// </summary>
    public void DropItem()
    {
        // The item is looked up before removal because its name is needed for the message
        // afterwards. The message is written after ResetSelectCursor(true), since the reset would
        // otherwise replace it with placeholders.
        ItemData itemData = itemLoad._ItemStatus.GetItemData(itemSelect.ItemId);
        itemLoad.DropItem(itemSelect.ItemIndex);
        UpdateItemList();
        ResetSelectCursor(true);
        ShowMessage(string.Format("已丢弃{0}。", itemData.ItemName));

        // 無限ループ防止のためバトル中のみ
        if (battleEvent.IsInBattle) StartCloseWindowInBattle();
    }

    /// <summary>
    /// アイテムTAB表示イベント
    /// </summary>
    public void OnClickItemTab()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Unity's object-to-bool check. A selection kept from before switching tabs gets its
        // description redrawn, and otherwise the window is reset.
        if (itemSelect)
        {
            UpdateItemDescription(itemSelect.ItemId);
        }
        else
        {
            ResetSelectCursor(true);
        }

    }
    /// <summary>
    /// アイテム使用
    /// </summary>
    public void UseItem()
    {
        // In shop mode the Use button means sell, so no effect is applied.
        if (IsShop)
        {
            SellItem();
            return;
        }
        // Items that target the enemy are refused outside battle, and the item stays in the
        // inventory.
        ItemData itemData = itemLoad._ItemStatus.GetItemData(itemSelect.ItemId);

        // 戦闘中の攻撃アイテム
        if (!BattleEvent.GetInstance().IsInBattle && itemData.Target == ItemData.TargetType.Enemy)
        {
            ShowMessage("这是会对敌人产生效果的道具。\n" + "在战斗中使用吧。");
            return;
        }

        // Becomes the first line of each handler's message. Effect types without a case do nothing
        // and leave the selection as it is.
        string msg1 = string.Format("已使用{0}！", itemData.ItemName);
        switch (itemData.Type)
        {
            case ItemData.EffectType.Antidote:
                UseItemAntidote(itemData, msg1);
                break;
            case ItemData.EffectType.Blinding:
                UseItemBlinding(itemData, msg1);
                break;
            case ItemData.EffectType.CompleteRecovery:
                UseItemCompleteRecovery(itemData, msg1);
                break;
            case ItemData.EffectType.CurseCancelation:
                UseItemCurseCancelation(itemData, msg1);
                break;
            case ItemData.EffectType.Damage:
                UseItemDamage(itemData, msg1);
                break;
            case ItemData.EffectType.Escape:
                UseItemEscape(itemData, msg1);
                break;
            case ItemData.EffectType.Healing:
                UseItemHealing(itemData, msg1);
                break;
            case ItemData.EffectType.LevelUp:
                UseItemLevelUp(itemData, msg1);
                break;
            case ItemData.EffectType.RandomBox:
                // Run as a coroutine because the effect waits before rolling.
                StartCoroutine(UseItemRandomBox(itemData, msg1));
                break;
            case ItemData.EffectType.RecoverStone:
                UseItemRecoverStone(itemData, msg1);
                break;
            case ItemData.EffectType.LevelUpCard:
                UseItemLevelUpCard(itemData, msg1);
                break;
        }
        
    }
    #endregion
    #region ITEM_USE_COMMON
    /// <summary>
    /// アイテム捨てる
    /// </summary>
    private void DropUsedItem()
    {
        // ResetSelectCursor(false) keeps the text just written by the handler. The list is then
        // redrawn so the removed item's slot and every later one shift.
        itemLoad.DropItem(itemSelect.ItemIndex);
        ResetSelectCursor(false);
        UpdateItemList();
    }
    /// <summary>
    /// アイテムを使用した後使う共通処理
    /// </summary>
    private void UseItemAfter()
    {
        // Runs after a handler has shown its message. It removes the item, refreshes the status
        // panel, and in battle closes the window after a delay and advances the turn.
        DropUsedItem();
        PlayerStatus.GetInstance().ShowStatus(false);

        // 無限ループ防止のためバトル中のみ
        if (battleEvent.IsInBattle) StartCloseWindowInBattle();
    }
    /// <summary>
    /// 表示領域にメッセージ表示
    /// </summary>
    /// <param name="msg1">改行前</param>
    /// <param name="msg2">改行後</param>
    private void ShowMessage(string msg1, string msg2 = "")
    {
        // Always writes two lines. With the default second argument the second line is blank.
        textItemDescription.text = string.Format("{0}\n{1}", msg1, msg2);
    }
    /// <summary>
    /// 麻痺を治すアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemAntidote(ItemData itemData, string msg1)
    {
        // Acts only on Player-targeted items. For any other target nothing happens and the item is
        // kept.
        if (itemData.Target == ItemData.TargetType.Player)
        {
            bool isRecover = playerData.RecoverPoisonByItem();
            if (isRecover)
            {
                soundManager.PlaySE(SoundManager.SE.HpRecoverry);
                ShowMessage(msg1, itemData.ItemComment2);
                UseItemAfter();
            }
            else
            {
                ShowMessage("现在没有陷入中毒状态。");
            }
        }
    }
    /// <summary>
    /// 石化状態を治すアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemRecoverStone(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            // When the player is not petrified the item is kept, and only the notice is shown.
            bool isRecover = playerData.RecoveryStoneByItem();
            if (isRecover)
            {
                soundManager.PlaySE(SoundManager.SE.HpRecoverry);
                ShowMessage(msg1, itemData.ItemComment2);
                UseItemAfter();
            }
            else
            {
                ShowMessage("现在没有陷入石化状态。");
            }
        }
    }
    /// <summary>
    /// 呪い状態を治すアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemCurseCancelation(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            // When the player is not cursed the item is kept, and only the notice is shown.
            bool isRecover = playerData.RecoveryCurseByItem();
            if (isRecover)
            {
                soundManager.PlaySE(SoundManager.SE.HpRecoverry);
                ShowMessage(msg1, itemData.ItemComment2);
                UseItemAfter();
            }
            else
            {
                ShowMessage("现在没有陷入诅咒状态。");
            }
        }
    }
    /// <summary>
    /// 状態異常をすべて治すアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    /// <param name="isUseForce">無理矢理使う</param>
    private void UseItemCompleteRecovery(ItemData itemData, string msg1, bool isUseForce = false)
    {
        bool isRecover = playerData.RecoveryComplete();
        // isUseForce consumes the item even when there is nothing to cure. UseItem never passes
        // it, so the default false applies there.
        if (isRecover || isUseForce)
        {
            soundManager.PlaySE(SoundManager.SE.HpRecoverry);
            ShowMessage(msg1, itemData.ItemComment2);
            UseItemAfter();
        }
        else
        {
            ShowMessage("现在是完全恢复状态。");
        }
    }
    /// <summary>
    /// HPを回復するアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemHealing(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            // ItemComment2 is used as a format string with the recovered amount as {0}. For
            // example, if recoverHp is 30, "{0}" in the comment becomes 30. A result of 0 means HP
            // is already full, and the item is kept.
            int recoverHp = playerData.RecoveryHpByItem(itemData.EffectVolume);
            if (recoverHp > 0)
            {
                soundManager.PlaySE(SoundManager.SE.HpRecoverry);
                ShowMessage(msg1, string.Format(itemData.ItemComment2, recoverHp));

                PlayerStatus.GetInstance().ShowStatus(false);

                UseItemAfter();
            }
            else
            {
                ShowMessage("HP已满。");
            }
        }
    }
    /// <summary>
    /// LvUPするアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    /// <param name="isUseForce">無理矢理使う</param>
    private void UseItemLevelUp(ItemData itemData, string msg1, bool isUseForce = false)
    {
        // upLv is the number of levels gained, substituted into ItemComment2. When it is 0, the
        // item is kept unless isUseForce is set.
        int upLv = playerData.LevelUpByItem();
        if (upLv > 0)
        {
            soundManager.PlaySE(SoundManager.SE.LvUp);
            ShowMessage(msg1, string.Format(itemData.ItemComment2, upLv));
            UseItemAfter();
        }
        else
        {
            ShowMessage("但是，什么也没有发生。");
            if (isUseForce) UseItemAfter();
        }
    }
    /// <summary>
    /// 攻撃に使うアイテムを使うときにウィンドウを閉じる
    /// </summary>
    private void CloseWindowForUseBattleItem()
    {
        // Input is blocked before the window is toggled shut, so nothing else can be pressed while
        // the battle takes over.
        button._NormalEvent.DisableInput();
        button.ItemButtonClick();
    }
    /// <summary>
    /// 暗闇になるアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemBlinding(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            Debug.LogError("煙幕のターゲットがプレイヤーになっています");
        }
        else
        {
            // Attack-type items skip UseItemAfter. The item is removed, the window closes at once
            // without the battle delay, and battleEvent handles the effect and its message.
            DropUsedItem();
            CloseWindowForUseBattleItem();
            battleEvent.UseItemBlinding(itemData, msg1);
        }
    }
    /// <summary>
    /// 攻撃アイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemDamage(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            Debug.LogError("煙幕のターゲットがプレイヤーになっています");
        }
        else
        {
            // Same order as Blinding: remove, close, then hand the item and message to
            // battleEvent.UseItemDamage.
            DropUsedItem();
            CloseWindowForUseBattleItem();
            battleEvent.UseItemDamage(itemData, msg1);
        }
    }
    /// <summary>
    /// 逃げるアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemEscape(ItemData itemData, string msg1)
    {
        if (itemData.Target == ItemData.TargetType.Player)
        {
            Debug.LogError("煙幕のターゲットがプレイヤーになっています");
        }
        else
        {
            // Same order as Blinding: remove, close, then hand the item and message to
            // battleEvent.UseItemEscape.
            DropUsedItem();
            CloseWindowForUseBattleItem();
            battleEvent.UseItemEscape(itemData, msg1);
        }
    }
    /// <summary>
    /// ランダム効果を発動させる
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private IEnumerator UseItemRandomBox(ItemData itemData, string msg1)
    {
        // Input stays disabled for the whole delay; in battle it stays so until the close coroutine
        // that UseItemAfter starts passes the turn, else it is enabled again at the end.
        battleEvent._NormalEvent.DisableInput();
        ShowMessage(msg1, itemData.ItemComment2);
        // The first message stays visible for intervalCloseWindowInBattle seconds before the
        // outcome is rolled.
        yield return new WaitForSeconds(intervalCloseWindowInBattle);
        // The integer overload excludes the upper bound, so type is 0, 1 or 2, each with equal
        // chance.
        int type = UnityEngine.Random.Range(0, 3);
        // レベルが上がる
        if (type == 0)
        {
            if(playerData.LevelUpByItem() > 0)
            {
                PlayerStatus.GetInstance().ShowStatus(false);
                ShowMessage("等级提升了！");
                soundManager.PlaySE(SoundManager.SE.LvUp);
            }
            else
            {
                ShowMessage("但是，什么也没有发生。");
            }
            UseItemAfter();
        }
        // すべて回復
        else if (type == 1)
        {
            playerData.RecoveryComplete();
            PlayerStatus.GetInstance().ShowStatus(false);
            soundManager.PlaySE(SoundManager.SE.HpRecoverry);
            ShowMessage(string.Format("完全恢复了！", playerData.PlayerName));
            UseItemAfter();
        }
        // HP1にしてしまう
        else if (type == 2)
        {
            ShowMessage(string.Format("{0}的HP变为1了！！", playerData.PlayerName));
            // Damage equal to HP - 1 leaves exactly 1 HP. For example, 40 HP takes 39 damage, and
            // a player already at 1 HP takes 0.
            playerData.AddDamage(playerData.PlayerHp - 1);
            soundManager.PlaySE(SoundManager.SE.Monster_Cut);
            PlayerStatus.GetInstance().ShowStatus(false);
            UseItemAfter();
        }
        if (!battleEvent.IsInBattle) battleEvent._NormalEvent.EnableInput(false);
    }
    /// <summary>
    /// カードのレベルアップアイテムを使う
    /// </summary>
    /// <param name="itemData">対象アイテムの情報</param>
    /// <param name="msg1">改行前</param>
    private void UseItemLevelUpCard(ItemData itemData, string msg1)
    {
        // A false result means the card is already at its strongest, so the item is kept.
        bool isLevelUp = CardManager.GetInstance().LevelUp(1);
        if (isLevelUp)
        {
            soundManager.PlaySE(SoundManager.SE.CardMatch);
            ShowMessage(msg1, itemData.ItemComment2);
            UseItemAfter();
        }
        else
        {
            ShowMessage("卡牌已达到最强状态。");
        }
    }
    #endregion

    #region ITEM_USE_COMMON_SHOP
    /// <summary>
    /// アイテム破棄の確認orウィンドウを閉じる
    /// </summary>
    public void OnClickDropButton()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        if (!IsShop)
        {
            // Outside the shop, the drop button opens the final confirmation instead of dropping
            // at once. In the shop it closes the window.
            button.ItemFinalConfirm();
        }
        else
        {
            button.ItemButtonClick();
        }
    }
    /// <summary>
    /// アイテムを売る
    /// </summary>
    private void SellItem()
    {
        // The message is written first and kept by ResetSelectCursor(false). Gold is added from
        // the item looked up before DropItem removes it from the inventory.
        ShowMessage("谢谢惠顾。");
        ItemData itemData = itemLoad._ItemStatus.GetItemData(itemSelect.ItemId);
        playerData.AddGold(itemData.SellPrice);
        PlayerStatus.GetInstance().ShowStatus(false);
        itemLoad.DropItem(itemSelect.ItemIndex);
        ResetSelectCursor(false);
        UpdateItemList();
    }
    /// <summary>
    /// バトルのウィンドウを閉じてイベント処理（少しディレイ）
    /// </summary>
    public void StartCloseWindowInBattle()
    {
        StartCoroutine(CloseWindowAndAddTurn());
    }
    /// <summary>
    /// バトルのウィンドウを閉じてイベント処理（少しディレイ）
    /// </summary>
    private IEnumerator CloseWindowAndAddTurn()
    {
        // Input stays disabled during the delay so the player cannot act before the window closes
        // and the turn advances.
        button._NormalEvent.DisableInput();
        yield return new WaitForSeconds(intervalCloseWindowInBattle);
        button.ItemButtonClick();
        battleEvent.AddTurn(1);
    }
    /// <summary>
    /// 表示領域にメッセージ表示
    /// </summary>
    /// <param name="msg1">改行前</param>
    /// <param name="msg2">改行後</param>
    private void ShowBattleMessage(string msg1, string msg2 = "")
    {
        // Writes to the battle message area through battleEvent, instead of the window's
        // description text.
        battleEvent.SetMessage(msg1 + "\n" + msg2);
    }

    #endregion//ITEM_USE_COMMON_SHOP
}
