/*
 * Handles the field-screen menu buttons. Each click handler first plays the button sound. It then
 * switches which of the item, equip, status, warp, stone-add and skill windows are visible,
 * relabels the action buttons and swaps the item and status button sprites between their normal
 * and cancel images. The windows and message texts live on the NormalEvent, WarpWindowController
 * and StoneAddController references, so those must be assigned before any click. Closing the item
 * window hands control to the clear window or the treasure event. The FinalConfirm methods show
 * the discard yes/no pairs and the Delete methods hide them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Button : MonoBehaviour
{
    public Text MainText;
    public Text SkillButtonText;
    public Text ItemUseButtonText;
    public Text DisposeButtonText;
    public Text CancelButtonText; 
    public Text EquipButtonText;
    public Text EquipDisposeButtonText;
    public Text GrowTypeButtonText;

    public Text SkillMainText;   //カード効果の説明文
    public Text StatusMainText;  //経験値などの説明文
    public Text ItemMainText;    //アイテム効果の説明文
    public Text EquipMainText;   //装備効果の説明文
    public Text WarpMainText;    //ワープメッセージ
    public Text ItemConfirmButton_LText;
    public Text ItemConfirmButton_RText;
    public Text EquipConfirmButton_LText;
    public Text EquipConfirmButton_RText;

    public GameObject CardScreen;
    public GameObject ItemButton;
    public GameObject StatusButton;
    public GameObject SkillButton;
    public GameObject ItemUseButton;
    public GameObject DisposeButton;
    public GameObject CancelButton;
    public GameObject EquipButton;
    public GameObject EquipDisposeButton;
    public GameObject NormalButton_L;
    public GameObject NormalButton_R;
    public GameObject RandomButton_L;
    public GameObject RandomButton_R;
    public GameObject TresureButton_L;
    public GameObject TresureButton_R;
    public GameObject ItemConfirmButton_L;
    public GameObject ItemConfirmButton_R;
    public GameObject EquipConfirmButton_L;
    public GameObject EquipConfirmButton_R;
    public GameObject GrowTypeButton;
    public GameObject ItemChangeButton1;  //本当はチェンジボタンだったけど機能変わった
    public GameObject ItemChangeButton2;

    public NormalEvent _NormalEvent;
    public WarpWindowController _WarpWindowController;
    public StoneAddController _StoneAddController;
    public ClearWindowController _ClearWindowController;

    SoundManager soundManager;

    /// <summary>
    /// EnableButton applies these colours to a button's child Text for the enabled and disabled
    /// states. Both can be overridden in the Inspector.
    /// </summary>
    [SerializeField] public Color colorButtonTextEnable = Color.white;
    [SerializeField] public Color colorButtonTextDisable = Color.gray;

    /// <summary>
    /// Sprites are loaded with Resources.Load from this folder, so each name appended to it must
    /// exist under a Resources folder, or the loaded sprite is null.
    /// </summary>
    private string imagePath = "Images/Button/"; 

    public void ItemButtonClick()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // If the equip window is open, the item button acts as a cancel: it forces the item window
        // closed instead of toggling it, and the equip window is closed just below. One press
        // therefore closes whichever of the two is open.
        if (!_NormalEvent.EquipWindow.activeSelf)
        {
            _NormalEvent.ItemWindow.SetActive(!_NormalEvent.ItemWindow.activeSelf);
        }
        else
        {
            _NormalEvent.ItemWindow.SetActive(false);
        }
        _NormalEvent.EquipWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _StoneAddController.StoneAddWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        ItemUseButton.SetActive(true);
        DisposeButton.SetActive(true);
        ItemUseButton.SetActive(true);

        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);

        // While the item window is up, the cancel button's label is reused as the discard label.
        ItemUseButtonText.text = "使用";
        CancelButtonText.text = "丢弃";
        _NormalEvent.ItemMessageWindow.SetActive(true);
        ItemMainText.text = "道具名\n道具效果";
        ItemWindowController itemWindow = _NormalEvent.ItemWindow.GetComponent<ItemWindowController>();
        EquipWindowController equipWindow = _NormalEvent.EquipWindow.GetComponent<EquipWindowController>();

        ItemChangeButton1.SetActive(true);

        // This branches on the state just set above: true means this click opened the item window,
        // false means it closed it.
        if ( _NormalEvent.ItemWindow.activeSelf == true )
        {
            // ボタンの画像変更
            ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton"); // キャンセルボタンに変える
            StatusButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton"); // ステータスボタンに戻す

            // ウィンドウのリセット
            itemWindow.UpdateItemList();
            itemWindow.ResetSelectCursor(true);
            equipWindow.ResetSelectCursor(true);

            // NPCからの命令
            if ( equipWindow.IsBlacksmith )
            {
                _NormalEvent.ItemWindow.SetActive(false);   // アイテムウィンドウを消す
                _NormalEvent.EquipWindow.SetActive(true);   // 装備ウィンドウを強制表示
                equipWindow.UpdateItemList();               // 強制更新
                ItemChangeButton1.SetActive(false);     // 装備切り替えボタン削除
                EquipButton.SetActive(true);            // 装備ボタン表示
                EquipDisposeButton.SetActive(true);     // 消去ボタン表示
            }

            // チュートリアル
            if ( TutorialController.GetInstance().IsInTutorial() )
            {
                TutorialController.GetInstance().PlayNext();
            }
        }
        else
        {
            // Closing clears the shop flag on both window controllers, so the next opening starts
            // with it false.
            _NormalEvent.ItemWindow.GetComponent<ItemWindowController>().IsShop = false;
            _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsShop = false;
            ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton"); // ボタンを元に戻す

            //クリアウィンドウの場合はクリアウィンドウに通知
            //宝箱イベントの場合も通知
            if (_ClearWindowController.IsActive())
            {
                _ClearWindowController.OnCloseItemWindow();
            }
            else
            {
                switch (GetComponent<TresureEvent>()._eventType)
                {
                    case TresureEvent.EventType.ItemReplace:
                    case TresureEvent.EventType.EquipReplace:
                        GetComponent<TresureEvent>().CheckItemSlotAndGetTreasure();
                        break;
                }
            }
        }
    }
    public void ChangeWindowButton1Click()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Unlike ItemButtonClick, this forces the item window open instead of toggling it. The
        // item button ends with the cancel sprite either way.
        _NormalEvent.ItemWindow.SetActive(true);
        _NormalEvent.EquipWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        ItemUseButton.SetActive(true);
        DisposeButton.SetActive(true);

        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);

        ItemMainText.text = "道具名\n道具效果";
        ItemUseButtonText.text = "使用";
        CancelButtonText.text = "丢弃";
        if (_NormalEvent.ItemWindow.activeSelf == true)
        {
            //ボタンの画像変更
            ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton"); //キャンセルボタンに変える
            StatusButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton"); //ステータスボタンに戻す
        }
        else
        {
            //ボタンの画像変更
            ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton"); //キャンセルボタンに変える
        }
    }

    public void ChangeWindowButton2Click()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        _NormalEvent.ItemWindow.SetActive(false);
        // This toggles the equip window while always closing the item window. Pressing it from the
        // item list switches to equipment, and pressing it again closes equipment.
        _NormalEvent.EquipWindow.SetActive(!_NormalEvent.EquipWindow.activeSelf);
        EquipButton.SetActive(true);
        EquipDisposeButton.SetActive(true);
        _NormalEvent.StatusWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        ItemUseButton.SetActive(false);
        DisposeButton.SetActive(false);

        EquipConfirmButton_L.SetActive(false);
        EquipConfirmButton_R.SetActive(false);

        EquipButtonText.text = "装备";
        EquipDisposeButtonText.text = "丢弃";

        EquipMainText.text = "变更武器类别后，持有卡牌也将重置";

        if (_NormalEvent.EquipWindow.activeSelf == true)
        {
            //ボタンの画像変更
            ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton"); //キャンセルボタンに変える
            StatusButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton"); //ステータスボタンに戻す

            // With equipment open, the cancel and item-use buttons are hidden, so only the equip
            // and equip-discard actions remain.
            CancelButton.SetActive(false);

            ItemUseButton.SetActive(false);

            _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().UpdateItemList();

            //チュートリアル
            if (TutorialController.GetInstance().IsInTutorial())
            {
                TutorialController.GetInstance().PlayNext();
            }
        }
        else
        {
            //ボタンの画像変更
            ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton"); //アイテムボタンに戻す
        }
    }

    public void StatusButtonClick()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // The status toggle works like the item toggle. The other windows and the skill button are
        // closed unconditionally, and the growth-type button is shown on every press.
        GrowTypeButton.SetActive(true);
        _NormalEvent.StatusWindow.SetActive(!_NormalEvent.StatusWindow.activeSelf);
        _NormalEvent.ItemWindow.SetActive(false);
        _NormalEvent.EquipWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        SkillButton.SetActive(false);
        _NormalEvent.StatusMessageWindow.SetActive(true);
        GrowTypeButtonText.text = "变更成长类型";
        if ( _NormalEvent.StatusWindow.activeSelf == true )
        {
            // Only one of the two buttons shows the cancel image at a time, so opening status
            // restores the item button's sprite.
            StatusButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Cancelbutton"); //キャンセルボタンに変える
            ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton"); //アイテムボタンに戻す
            CancelButton.SetActive(false);
            ItemUseButton.SetActive(false);
        }
        else
        {
            StatusButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton"); //ボタンを元の画像に戻す 
        }
    }

    public void CloseButtonClick() {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // This hides the item, warp, stone-add, skill and shop windows and restores both sprites.
        // The equip and status windows keep their current state.
        _NormalEvent.ItemWindow.SetActive(false);
        _WarpWindowController.WarpWindow.SetActive(false);
        _StoneAddController.StoneAddWindow.SetActive(false);
        _NormalEvent.SkillWindow.SetActive(false);
        _NormalEvent.ShopWindow.SetActive(false);
        SkillButton.SetActive(false);
        CancelButton.SetActive(false);
        ItemButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Itembutton"); //ボタンを元の画像に戻す
        StatusButton.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(imagePath + "Statusbutton"); //ボタンを元の画像に戻す 
    }

    public void ItemFinalConfirm()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Shows the yes/no pair for discarding an item, with yes on the left, and writes the
        // question into the item message text. DeleteItemConfirmButton hides the pair again.
        ItemConfirmButton_L.SetActive(true);
        ItemConfirmButton_R.SetActive(true);
        ItemConfirmButton_LText.text = "是";
        ItemConfirmButton_RText.text = "否";

        NormalEvent.GetInstance().SetMessageWithEffect("确定要丢弃吗？", ItemMainText);
    }

    public void EquipFinalConfirm()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // This is the equipment counterpart of ItemFinalConfirm, paired with
        // DeleteEquipConfirmButton.
        EquipConfirmButton_L.SetActive(true);
        EquipConfirmButton_R.SetActive(true);

        EquipConfirmButton_LText.text = "是";
        EquipConfirmButton_RText.text = "否";

        NormalEvent.GetInstance().SetMessageWithEffect("确定要丢弃吗？", EquipMainText);
    }

    public void DeleteItemConfirmButton()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        ItemConfirmButton_L.SetActive(false);
        ItemConfirmButton_R.SetActive(false);
    }

    public void DeleteEquipConfirmButton()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        EquipConfirmButton_L.SetActive(false);
        EquipConfirmButton_R.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // soundManager must be set here, because every click handler plays a sound first. The item
        // and status windows start hidden, so the first toggle of each opens it.
        soundManager = SoundManager.GetInstance();
        _NormalEvent.ItemWindow.SetActive(false);
        _NormalEvent.StatusWindow.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void EnableButton( GameObject buttonObject, bool isEnable )
    {
        // This needs a UI Button on the object itself and a Text on it or its children. If the
        // Button is missing, an error is logged and nothing changes. If only the Text is missing,
        // interactable is still set but the colour stays.
        UnityEngine.UI.Button button = buttonObject.GetComponent<UnityEngine.UI.Button>();
        if (button != null)
        {
            button.interactable = isEnable;
            UnityEngine.UI.Text text = buttonObject.transform.GetComponentInChildren<UnityEngine.UI.Text>();
            if (text != null)
            {
                text.color = isEnable ? colorButtonTextEnable : colorButtonTextDisable;
            }
            else
            {
                Debug.LogError("EnableButton: text not found " + buttonObject.name);
            }
        }
        else
        {
            Debug.LogError("EnableButton: button not found " + buttonObject.name);
        }
    }
}
