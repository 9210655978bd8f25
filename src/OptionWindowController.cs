/*
 * Drives the in-game option panel: opening and closing it, highlighting the chosen BGM volume and
 * font, confirming a full data reset, editing the player name, opening a tutorial, and the
 * ad-removal purchase and restore flow. Opening the panel resyncs the volume highlight from
 * SoundManager and shows the purchase button based on PlayerData. A purchase or restore shows a
 * lock screen that Update spins every frame while it is active. Purchaser's callback then hides
 * the lock screen, posts a result message through button._NormalEvent and calls OnClickOption,
 * which toggles the panel. Start must run before any handler, because the handlers use the
 * soundManager and playerData fetched there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

// オプション画面
public class OptionWindowController : MonoBehaviour
{
    // シリアライズ項目 //
    [SerializeField]
    private Text textBgm3;

    [SerializeField]
    private Text textBgm2;

    [SerializeField]
    private Text textBgm1;

    [SerializeField]
    private Text textBgm0;

    /// <summary>
    /// Unselected options use this color and the selected one uses colorEnable; this applies to
    /// both the volume and font text groups.
    /// </summary>
    [SerializeField]
    private Color colorDisable = Color.white;

    [SerializeField]
    private Color colorEnable = Color.green;

    [SerializeField]
    private Text textFontDot;

    [SerializeField]
    private Text textFontNormal;

    [SerializeField]
    private Text textRanking;

    [SerializeField]
    private Text textButtonOption;

    [SerializeField]
    private GameObject optionWindow;

    [SerializeField]
    private GameObject dialogWindow;

    [SerializeField]
    private Text textDialogWindow;

    [SerializeField]
    private Text textDialogButtonL;

    [SerializeField]
    private Text textDialogButtonR;

    [SerializeField]
    private GameObject nameEntryWindow;

    [SerializeField]
    private InputField inputField;

    /// <summary>
    /// This value is added to the base of 6 to give the input field's character limit, so the
    /// default of 10 allows 16 typed characters, while pressing Enter trims the name to 6.
    /// </summary>
    [SerializeField]
    private int playerNameLengthPlus = 10;

    [SerializeField]
    private UnityEngine.UI.Button NameEntryButton;

    [SerializeField]
    private Text NameEntryButtonText;

    [SerializeField]
    private Text textNameEntryDesc;

    // チュートリアル表示
    [SerializeField]
    private Button button;

    [SerializeField]
    private PlayerStatus playerStatus;

    [SerializeField]
    private GameObject prefabTutorial;

    [SerializeField]
    private GameObject canvasUI;

    // IAP
    [SerializeField]
    private Purchaser purchaser;

    [SerializeField]
    private GameObject AdDelete;

    [SerializeField]
    private GameObject RestoreAdDelete;

    // 購入待ちロック画面
    [SerializeField]
    private GameObject lockScreenForPurchase;

    [SerializeField]
    private Text textLockScreen;

    [SerializeField]
    private Text textLockScreenMessage;

    [SerializeField]
    private Image imageLockScreen;

    /// <summary>
    /// This is in degrees per frame around the Y axis; it is not scaled by frame time, so the spin
    /// speed follows the frame rate.
    /// </summary>
    [SerializeField]
    private float rotateImageAngle = 2.0f;

    // 非シリアライズ項目 //
    // サウンド関連 //
    private SoundManager soundManager;

    // プレイヤーデータ関連 //
    private PlayerData playerData;


    // メソッド //

    // Use this for initialization
    void Start()
    {
        // Every click handler uses these cached singletons.
        soundManager = SoundManager.GetInstance();
        playerData = PlayerData.GetInstance();

        // プレイヤー名の最大文字数設定
        inputField.characterLimit = 6 + this.playerNameLengthPlus;

        // 説明テキスト
        this.textNameEntryDesc.text = string.Format("最多{0}文字有效", 6);
    }

    // Update is called once per frame
    void Update()
    {
        // 購入中は画像回転
        if (lockScreenForPurchase.activeSelf)
        {
            // This runs only while the lock screen is active, so the image stops spinning as soon
            // as EnableLockWindow(false) hides it.
            this.RotateImageForPurchasing();
        }
    }

    // BGM関連

    // BGM音量ボタン押下時
    public void OnClickBgm(int volume)
    {
        // The highlight is updated first, and then the volume is handed to SoundManager;
        // OnClickOption later reads it back from there to restore the highlight.
        SetBgmVolume(volume);

        // サウンド再生
        soundManager.Volume = volume;
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

    }

    // BGM音量設定
    private void SetBgmVolume(int volume)
    {
        // For a volume of 0 to 3, exactly one flag is set; any other value leaves all four texts
        // in colorDisable.
        bool isEnable3 = false;
        bool isEnable2 = false;
        bool isEnable1 = false;
        bool isEnable0 = false;

        switch (volume)
        {
            case 3:
                isEnable3 = true;
                break;

            case 2:
                isEnable2 = true;
                break;

            case 1:
                isEnable1 = true;
                break;

            case 0:
                isEnable0 = true;
                break;

            default:
                break;
        }

        // All four texts are recolored on each call, so a previous highlight is always cleared.
        SetTextColor(this.textBgm3, isEnable3 ? this.colorEnable : this.colorDisable);
        SetTextColor(this.textBgm2, isEnable2 ? this.colorEnable : this.colorDisable);
        SetTextColor(this.textBgm1, isEnable1 ? this.colorEnable : this.colorDisable);
        SetTextColor(this.textBgm0, isEnable0 ? this.colorEnable : this.colorDisable);
    }


    // テキスト表示関連

    // テキスト表示ボタン押下
    public void OnClickFont(int type)
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        SetFontType(type);
    }

    // フォント設定
    private void SetFontType(int type)
    {
        // A type of 0 selects dot and 1 selects normal; any other value highlights neither.
        bool isDot = false;
        bool isNormal = false;

        switch (type)
        {
            case 0:
                isDot = true;
                break;

            case 1:
                isNormal = true;
                break;

            default:
                break;
        }

        SetTextColor(this.textFontDot, isDot ? this.colorEnable : this.colorDisable);
        SetTextColor(this.textFontNormal, isNormal ? this.colorEnable : this.colorDisable);
    }

    // テキストの色設定
    private void SetTextColor(Text text, Color color)
    {
        text.color = color;
    }


    // ボタン関連

    // オプションボタン押下
    public void OnClickOption()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // The action is a toggle based on the panel's current state: if it is hidden it opens,
        // otherwise it closes.
        bool isShow = !this.optionWindow.activeSelf;

        // 表示時
        if (isShow)
        {
            // This runs only when opening. The font highlight always resets to 0 because the font
            // choice is not kept anywhere in this class.
            SetBgmVolume(SoundManager.GetInstance().Volume);
            SetFontType(0);
            ShowBuyAdDelete();
        }

        // ダイアログウィンドウを閉じる
        this.ShowDialogWindow(false);

        optionWindow.SetActive(isShow);
        // The toggle button's label switches between its open-state and closed-state text.
        this.textButtonOption.text = isShow ? "返回" : "菜单";
    }

    // ランキング
    public void OnClickRanking()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        Debug.Log("ランキング表示は未実装");
    }

    // タイトルに戻る
    public void OnClickBackTitle()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }

    // 広告非表示ボタンを押したとき
    public void OnClickAdDelete()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // ロック画面
        this.EnableLockWindow(true);

        // The lock screen stays up until Purchaser invokes OnCallbackBuyAdDelete.
        purchaser.BuyItem(Purchaser.Type.AdDelete, new Purchaser.OnCallbackPurchase(OnCallbackBuyAdDelete));
    }

    // 広告非表示復元
    public void OnClickRestoreAdDelete()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // ロック画面
        this.EnableLockWindow(true);

        // Restore shares the purchase callback, which tells the two apart by the Purchaser.Type it
        // receives.
        purchaser.RestorePurchases(new Purchaser.OnCallbackPurchase(OnCallbackBuyAdDelete));
    }


    // 広告非表示購入メッセージ
    public void OnCallbackBuyAdDelete(Purchaser.Type type, bool isSuccess, PurchaseFailureReason failureReason)
    {
        string message = string.Empty;

        // リストアアイテムの場合
        if (type == Purchaser.Type.RestoreAdDelete)
        {
            // A failed restore gets a generic error message and the miss sound; a success plays no
            // sound here.
            if (!isSuccess)
            {
                message = "发生错误。";
                soundManager.PlaySE(SoundManager.SE.AttackMiss);
            }
            else
            {
                message = "恢复处理已完成";
            }

            button._NormalEvent.SetMessage(message);

            // ロック画面
            this.EnableLockWindow(false);

            // OnClickOption toggles the panel and plays ButtonPush as well.
            this.OnClickOption();
            return;
        }


        // エラーの場合
        if (!isSuccess)
        {
            // For a purchase, the failure text comes from Purchaser based on the failure reason.
            message = purchaser.GetErrorMessage(failureReason);
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
        }
        // 購入した場合
        else
        {
            message = "非常感谢您的购买。";
            soundManager.PlaySE(SoundManager.SE.ButtonPush);
        }


        button._NormalEvent.SetMessage(message);


        // ロック画面
        this.EnableLockWindow(false);

        // This mirrors the restore branch: the message is set, the lock screen is hidden, and then
        // the panel is toggled.
        this.OnClickOption();
    }

    // データリセット
    public void OnClickDataResetAll()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Nothing is erased here; the reset only happens if the dialog's left button is pressed.
        ShowDialogWindow(true);
    }

    // ダイアログウィンドウ左ボタン
    public void OnClickDialogButtonL()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        ResetAll();
    }

    // ダイアログウィンドウ右ボタン
    public void OnClickDialogButtonR()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        ShowDialogWindow(false);
    }

    // 確認ダイアログ出現
    public void ShowDialogWindow(bool isShow = true)
    {
        dialogWindow.SetActive(isShow);
    }

    // データリセットメソッド
    private void ResetAll()
    {
        // The data is cleared before the fade to the title scene starts.
        PlayerData.ResetAllData();

        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }


    // UI関連

    // 名前変更ボタン
    public void OnClickNameChange()
    {
        ShowNameEntry();
    }

    // 名前入力出現
    private void ShowNameEntry(bool isShow = true)
    {
        // 表示の場合
        if (isShow)
        {
            // The field is prefilled with the current name and focused, and the OK button state is
            // refreshed to match the prefilled text.
            inputField.text = playerData.PlayerName;
            inputField.ActivateInputField();
            UpdateNameEntryButton();
        }

        nameEntryWindow.SetActive(isShow);
    }

    // インプットフィールド編集
    public void OnEditingName()
    {
        Debug.Log(inputField.text);

        // ボタン状態の更新
        UpdateNameEntryButton();
    }

    // ボタン状態の更新
    private void UpdateNameEntryButton()
    {
        // An empty field disables the OK button, and its text color comes from the colors defined
        // on button.
        bool isEntered = inputField.text.Length > 0;

        // インタラクト状態
        NameEntryButton.interactable = isEntered;

        // 入力されたらボタンのテキストは有効色
        NameEntryButtonText.color = isEntered ? button.colorButtonTextEnable : button.colorButtonTextDisable;
    }

    // インプットフィールドエンター押下
    public void OnEnterName()
    {
        CutPlayerName();
    }

    // プレイヤー名短いでカット
    private void CutPlayerName()
    {
        string name = inputField.text;

        // For example, an 8-character input "ABCDEFGH" becomes "ABCDEF".
        if (name.Length > 6)
        {
            // 長すぎたらカット
            name = name.Substring(0, 6);
        }

        inputField.text = name;

        // ボタン状態更新
        UpdateNameEntryButton();
    }


    // 名前入力完了
    public void OnCkickNameEntryOk()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Whatever is in the field is saved as it stands; the 6-character trim only happens
        // through OnEnterName.
        playerData.PlayerName = inputField.text;
        playerData.Save(isLoad: false);

        // ステータス表示の名前変更
        this.playerStatus.ShowStatus(isOpen: false);

        // 非表示に
        ShowNameEntry(isShow: false);
    }


    // チュートリアルボタン押下
    public void OnClickTutorial()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // The prefab is parented under the UI canvas; passing false keeps its local layout instead
        // of its world position.
        Instantiate(this.prefabTutorial, this.canvasUI.transform, false);
    }


    // 購入時のロック画面の有効設定
    private void EnableLockWindow(bool isEnable)
    {
        // Both texts are rewritten on every call, whether the lock screen is being shown or
        // hidden.
        this.textLockScreen.text = "正在购买";
        this.textLockScreenMessage.text = "请稍候。\n\n在处理过程中强制结束游戏\n可能导致数据损坏。";

        lockScreenForPurchase.SetActive(isEnable);
    }


    // ロック画面の画像回転
    private void RotateImageForPurchasing()
    {
        this.imageLockScreen.transform.Rotate(0.0f, this.rotateImageAngle, 0.0f);
    }


    // アプリ内購入アイテム出現
    private void ShowBuyAdDelete()
    {
        this.AdDelete.SetActive(!playerData.IsDeletedAd);
        // The next line hides RestoreAdDelete unconditionally, so only AdDelete's visibility
        // actually depends on IsDeletedAd.
        this.RestoreAdDelete.SetActive(!playerData.IsDeletedAd);

        // 復元ボタンは非表示
        this.RestoreAdDelete.SetActive(false);
    }
}
