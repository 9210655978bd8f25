/*
 * Runs the treasure chest event, with _eventType as the state that decides what each button press
 * and timer does. TresureEventRaise shows either a normal chest or one opened by watching an ad.
 * TresureInspectClick rolls a trap, a mimic, an item, gold or equipment. The loot is shown, and
 * after intervalTreasureGet seconds TreasureGet adds it to the inventory; when the inventory is
 * full, the state moves to ItemReplace or EquipReplace until the player makes room. A failed trap
 * disarm plays BombAnim, and its onFinished event, subscribed in Start, applies damage through
 * TresureTrapDamage. Each ending runs waitSecond, which sets the state back to Normal and returns
 * NormalEvent to normal mode.
 */
using System.Collections;
using System.Collections.Generic;
using com.norriria.gameworks;
using UnityEngine;
using UnityEngine.UI;

// 宝箱イベント
public class TresureEvent : MonoBehaviour
{
    public Text ItemGetButtonText;
    public Text CancelButtonText;
    public Text TresureButton_LText;
    public Text TresureButton_RText;
    public Text TrapButton_LText;
    public Text TrapButton_RText;
    public GameObject ItemGetButton;
    public GameObject CancelButton;
    public GameObject TresureButton_L;
    public GameObject TresureButton_R;
    public GameObject TrapButton_L;
    public GameObject TrapButton_R;
    public GameObject ToutchCancelPanel;
    public GameObject TreasureChest;
    public GameObject TreasureChestOpen;
    public GameObject TreasureChestBomb;
    public GameObject TrapMon;
    public GameObject Item;
    public GameObject Gold;
    public GameObject Equip;
    [SerializeField] private GameObject CrystalTreasureChest;
    [SerializeField] private GameObject CrystalTreasureChestOpen;
    
    public NormalEvent _NormalEvent;
    public BattleEvent _BattleEvent;
    public ShopEvent _ShopEvent;
    public RandomEvent _RandomEvent;
    public ItemLoad _ItemLoad;
    public EquipLoad _EquipLoad;
    public ItemData _ItemData;
    public ItemStatus _ItemStatus;
    /// <summary>
    /// The crystal count OnCallbackAddStoneScreen requires before it moves back to the crystal
    /// chest state.
    /// </summary>
    [SerializeField] private int UseCrystalToOpen = 5;
    [SerializeField] private StoneAddController _StoneAddController;
    [SerializeField] private Color colorNote = Color.yellow;
    [SerializeField] private int crystalTreasureLvMin = 3;
    [SerializeField] private int crystalTreasureLvMax = 5;
    [SerializeField] private SpriteAnimation BombAnim;

    // アイテムドロップ状態
    public enum EventType
    {
        Normal,       // 特に何も無し、通常モード
        Trap,         // トラップ発見
        TrapMonster,  // ミミック
        Itemget,      // 宝箱から道具GET
        Equipget,     // 宝箱から装備品GET
        ItemReplace,  // 持っている道具と入替え
        EquipReplace, // 持っている装備品と入替え
        CrystalTreasureBox,  // 基礎魔石数で開封可能な宝箱
        BuyCrystal,          // 魔石購入モード
    }
    /// <summary>
    /// Public, so other components can see the current state. MonsterDropItemGet, the ad callback
    /// and GetAccessory set it before the loot flow, and TreasureGet depends on it being set first.
    /// </summary>
    public EventType _eventType = EventType.Normal;

    private PlayerData playerData;
    private SoundManager soundManager;

    [Header("获得宝箱时的消息等待")]
    [SerializeField] private float intervalTreasureGet = 2.5f;


  void Start()
  {
    // Cached here, so every method that uses playerData or soundManager needs Start to have run
    // first.
    playerData = PlayerData.GetInstance();
    soundManager = SoundManager.GetInstance();
    // TrapDecision only starts the bomb animation; the damage comes from this subscription when
    // the animation finishes.
    BombAnim.onFinished += this.TresureTrapDamage;
  }

  void Update()
  {
  }

    public void TresureEventRaise()
    {
        Debug.Log("TresureEventRaise");

        // 普通の宝箱か、特殊宝箱かの判定
        _eventType = Probability.DetectFromPercent(75) ? EventType.Normal : EventType.CrystalTreasureBox;

        TresureButton_L.SetActive(true);
        TresureButton_R.SetActive(true);
        // ①ノーマル宝箱
        if (_eventType == EventType.Normal)
        {
            TreasureChest.SetActive(true);
            _NormalEvent.SetMessage("发现了宝箱……怎么办？");
            TresureButton_LText.text = "调查";
            TresureButton_RText.text = "无视";
        }
        // ②魔石で開封する宝箱
        else
        {
            CrystalTreasureChest.SetActive(true);
            SetCrystalTreasureMessage();
        }
    }

    // 宝箱メッセージ初期化
    private void SetCrystalTreasureMessage()
    {
        // The same prompt is used both when the chest first appears and when
        // OnCallbackAddStoneScreen moves back to this state.
        _NormalEvent.SetMessage("有个宝箱。需要观看广告才能打开。\n");
        TresureButton_LText.text = "观看";
        TresureButton_RText.text = "无视";

    }

    public void TresureInspectClick()
    {
        // For the ad-opened chest, the inspect button starts the video instead of rolling
        // outcomes.
        if (_eventType == EventType.CrystalTreasureBox)
        {
            TreasureSetCrystalClick();
            return;
        }

        // 宝箱をチェック イベント分岐箇所
        // ① トラップ発見
        if (Probability.DetectFromPercent(40))
        {
            Debug.Log("EventType.Trap");
            _eventType = EventType.Trap;

            TresureButton_L.SetActive(false);
            TresureButton_R.SetActive(false);
            TrapButton_L.SetActive(true);
            TrapButton_R.SetActive(true);

            TreasureChest.SetActive(true);
            _NormalEvent.SetMessage("似乎有个陷阱");
            TrapButton_LText.text = "解除";
            TrapButton_RText.text = "放弃";
        }
        // ② モンスター発見
        else if (Probability.DetectFromPercent(20))
        {
            // The mimic battle is left to BattleEvent; a won battle can come back through
            // MonsterDropItemGet.
            _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Mimic);
            this.TreasureChest.SetActive(false);
            _eventType = EventType.TrapMonster;
         }
        // ③ アイテム入手
        else if (Probability.DetectFromPercent(40))
        {
            Debug.Log("EventType.Itemget");
            _eventType = EventType.Itemget;
            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);
            Item.SetActive(true);

            _ItemLoad.ShowItem(this.playerData.StageNumber);
            // The item name must be read after ShowItem has picked _ItemData for this stage.
            WaitAndGetTreasure(string.Format("里面装有「{0}」！",
                this._ItemLoad._ItemData.ItemName));
        }
        // ④ ゴールド入手
        else if (Probability.DetectFromPercent(30))
        {
            Debug.Log("EventType.Itemget");
            _eventType = EventType.Itemget;

            // ゴールド取得ショートカット
            ItemGetButton.SetActive(true);
            CancelButton.SetActive(true);

            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);
            Gold.SetActive(true);

            _ItemLoad.ShowItem(this.playerData.StageNumber);
            // The gold, PlayerLv × 10 (70 at level 7), is added as soon as it is shown, before the
            // take button is pressed.
            _NormalEvent.SetMessage("里面装有" + playerData.PlayerLv * 10 + "G！");
            playerData.AddGold(playerData.PlayerLv * 10);
            ItemGetButtonText.text = "拿走";
            CancelButtonText.text = "无视";
            _NormalEvent.ButtonScreen.SetActive(true);

            // SE発動
            this.soundManager.PlaySE(SoundManager.SE.TresureGet);

            // waitSecond sets the state to Normal right away, before its wait, so the take button
            // then falls through to TreasureGet's default branch.
            StartCoroutine(waitSecond(3.0f));
            
        }
        // ⑤ 装備入手
        else
        {
            Debug.Log("EventType.Itemget");
            _eventType = EventType.Equipget;
            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);
            Equip.SetActive(true);

            _EquipLoad.ShowEquip(this.playerData.StageNumber);
            WaitAndGetTreasure(string.Format("里面装有「{0}」！",
                this._EquipLoad._EquipItemInfo.Name));
        }
    }

    public void TresureIgnore()
    {
        _NormalEvent.SetMessage("放弃并继续前进。");
        _NormalEvent.ButtonScreen.SetActive(true);
        StartCoroutine(waitSecond(1.5f));
    }

    // ショートカットボタン
    public void TreasureGet()
    {
        string getMsg = "已获得{0}。";
        string itemName = string.Empty;
        switch (_eventType)
        {
            // アイテム入手
            case EventType.Itemget:
                itemName = this._ItemLoad._ItemData.ItemName;
                // The name is read before checking capacity, so the success message still has it.
                if (this._ItemLoad.IsCanAddItem())
                {
                    this._ItemLoad.GetItem();
                    this.TreasureGetEnd(getMsg, itemName);
                }
                else
                {
                    this.SetItemFullMessage();
                    this._eventType = EventType.ItemReplace;
                }
                break;
            case EventType.Equipget:
                itemName = this._EquipLoad._EquipItemInfo.Name;
                if (this._EquipLoad.IsCanAddItem())
                {
                    this._EquipLoad.GetItem();
                    this.TreasureGetEnd(getMsg, itemName);
                }
                else
                {
                    this.SetItemFullMessage();
                    this._eventType = EventType.EquipReplace;
                }
                break;
            case EventType.ItemReplace:
                // Finds the project's Button component on this same GameObject.
                GetComponent<Button>().ItemButtonClick();
                break;
            case EventType.EquipReplace:
                GetComponent<Button>().ItemButtonClick();
                break;

            case EventType.BuyCrystal:
                _StoneAddController.StoneAddMode(OnCallbackAddStoneScreen);
                break;

            default:
                Debug.LogError("TreasureGet no handling!");
                break;
        }
    }

    /// <summary>
    /// Blocks NormalEvent input and hides ButtonScreen, so the only way forward is the sort button
    /// or the give-up button shown here.
    /// </summary>
    private void SetItemFullMessage()
    {
        this._NormalEvent.EnableInput(false);
        this._NormalEvent.SetMessage("但是，已经无法持有更多。\n要整理道具吗？");
        ItemGetButtonText.text = "整理";
        CancelButtonText.text = "放弃";
        ItemGetButton.SetActive(true);
        CancelButton.SetActive(true);
        _NormalEvent.ButtonScreen.SetActive(false);
    }

    // トラップ解除を諦める
    public void TresureEventButton_R()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Only the trap and item states end the event; any other state just plays the sound.
        switch (_eventType)
        {
            case EventType.Trap:
                Debug.Log("トラップ解除を諦める");
                StartCoroutine(waitSecond(1.5f));
                break;
            case EventType.Itemget:
                Debug.Log("入手しない");
                StartCoroutine(waitSecond(1.5f));
                break;
            default:
                break;
        }
    }

    // トラップ解除
    public void TresureEventButton_L()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Only the trap state does anything: it runs the disarm roll.
        switch (_eventType)
        {
            case EventType.Trap:
                TrapDecision();
                Debug.Log("トラップ解除");
                break;
            case EventType.Itemget:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The state is reset before the yield, which happens as soon as StartCoroutine is called, so
    /// any press during the wait is handled as Normal.
    /// </summary>
    private IEnumerator waitSecond(float sec)
    {
        _eventType = EventType.Normal;
        yield return new WaitForSeconds(sec);
        _NormalEvent.GetNormalMode();
    }

    // トラップ解除の判定
    public void TrapDecision()
    {
        Debug.Log("TrapDecision");
        var playerStatus = PlayerStatus.GetInstance();
        // StatusCalc is called first, so TrapAvoidRate reflects the current equipment when it is
        // read.
        playerStatus.StatusCalc();
        if(!Probability.DetectFromPercent(playerStatus.TrapAvoidRate))
        {
            Debug.Log("解除失敗、爆発");
            // The touch-cancel panel is shown while the bomb animation plays, and the event
            // continues in TresureTrapDamage.
            this.ToutchCancelPanel.SetActive(true);
            TreasureChestBomb.SetActive(true);
            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(false);
            StartCoroutine(this.BombAnim.StartAnimation());
            soundManager.PlaySE(SoundManager.SE.TresureBomb);

            _NormalEvent.SetMessage("宝箱爆炸了！");
            TresureButton_LText.text = "前进";
            TresureButton_RText.text = "魔石";
        }
        else if(Probability.DetectFromPercent(50))
        {
            Debug.Log("アイテム入手");
            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);
            Item.SetActive(true);

            _ItemLoad.ShowItem(this.playerData.StageNumber);
            _eventType = EventType.Itemget;
            WaitAndGetTreasure(string.Format("陷阱解除成功！\n宝箱里面装有「{0}」！",
                          this._ItemLoad._ItemData.ItemName));
        }
        else
        {
            Debug.Log("装備入手");
            TreasureChest.SetActive(false);
            TreasureChestOpen.SetActive(true);
            Equip.SetActive(true);

            _EquipLoad.ShowEquip(this.playerData.StageNumber);
            _eventType = EventType.Equipget;
            WaitAndGetTreasure(string.Format("陷阱解除成功！\n宝箱里面装有「{0}」！",
                  this._EquipLoad._EquipItemInfo.Name));
        }
    }


    public void DeleteTresureImage()
    {
        Item.SetActive(false);
        Equip.SetActive(false);
        Gold.SetActive(false);
        TreasureChest.SetActive(false);
        TreasureChestOpen.SetActive(false);
        TreasureChestBomb.SetActive(false);
        this.CrystalTreasureChest.SetActive(false);
        this.CrystalTreasureChestOpen.SetActive(false);
        TrapMon.SetActive(false);
        TresureButton_L.SetActive(false);
        TresureButton_R.SetActive(false);
        TrapButton_L.SetActive(false);
        TrapButton_R.SetActive(false);
        ItemGetButton.SetActive(false);
        CancelButton.SetActive(false);
    }

    // トラップ時のダメージ算出
    public void TresureTrapDamage()
    {
        int TrapDamage = 0;
        // Damage grows with the square of the stage number: stage 3 gives 3 × 3 × 10 = 90.
        TrapDamage = playerData.StageNumber * playerData.StageNumber * 10;
        Debug.Log("トラップダメージ");
        _NormalEvent.SetMessage(""+playerData.PlayerName+"受到了" + TrapDamage + "伤害。");
        playerData.AddDamage(TrapDamage);
        _NormalEvent.DisableInput();
        _BattleEvent.StartPlayerGuardAnimation();
        StartCoroutine(waitSecond(2f));
    }

    // 宝箱を取ろうとした時に道具欄に空きが出来ていたら再度取得を試みる
    public void CheckItemSlotAndGetTreasure()
    {
        switch (_eventType)
        {
            case EventType.ItemReplace:
                // 持ち物に空きがあれば宝箱を試してみる
                if (this._ItemLoad.IsCanAddItem())
                {
                    this._eventType = EventType.Itemget;
                    TreasureGet();
                }
                break;
            case EventType.EquipReplace:
                // 持ち物に空きがあれば宝箱を試してみる
                if (this._EquipLoad.IsCanAddItem())
                {
                    this._eventType = EventType.Equipget;
                    TreasureGet();
                }
                break;
            default:
                // 特に何もなし
                break;
        }
    }

    /// <summary>
    /// The format string is given the item name as argument {0}.
    /// </summary>
    private void TreasureGetEnd(string format, string itemName)
    {
        _NormalEvent.SetMessage(string.Format(format, itemName));
        _NormalEvent.ButtonScreen.SetActive(true);
        StartCoroutine(waitSecond(this.intervalTreasureGet));
    }

    // ミミックドロップ入手(BattleEvent.csから呼び出し)
    public void MonsterDropItemGet(MonsterData monsterData)
    {
        int MonsterDrop = monsterData.Monsterdrop;
        string msgFormat = "{0}持有{1}。";
        string msgItemName = string.Empty;
        // ②ドロップアイテム入手
        if (MonsterDrop < 100)
        {
            _ItemLoad.ShowItemForBattleEnd(MonsterDrop);
            Item.SetActive(true);
            msgItemName = this._ItemLoad._ItemData.ItemName;
            _eventType = EventType.Itemget;
        }
        // ③ドロップ装備入手
        else
        {
            _EquipLoad.ShowItemForBattleEnd(MonsterDrop);
            Equip.SetActive(true);
            msgItemName = this._EquipLoad._EquipItemInfo.Name;
            _eventType = EventType.Equipget;
        }
        this.soundManager.PlaySE(SoundManager.SE.TresureGet);

        _NormalEvent.SetMessage(string.Format(msgFormat, monsterData.MonsterName, msgItemName));


    }

    // 広告視聴で開封する宝箱
    private void TreasureSetCrystalClick()
    {
      // The first callback runs when the video succeeds and the second when it fails.
      SingletonMono<GameAdManager>.Instance.ShowVideo(
            ()=> {
              Debug.Log("视频成功");

              // The state is set before WaitAndGetTreasure, so the timed TreasureGet takes the
              // equipment branch.
              this._eventType = EventType.Equipget;
              this.CrystalTreasureChest.SetActive(false);
              this.CrystalTreasureChestOpen.SetActive(true);
              this.Equip.SetActive(true);
              this._EquipLoad.ShowCrystalTreasureBoxItem(this.playerData.StageNumber);
              this.WaitAndGetTreasure(string.Format("里面装有「{0}」！",
                  this._EquipLoad._EquipItemInfo.Name));
            },
            ()=>	{
              Debug.Log("视频失败");
              _NormalEvent.SetMessage("广告播放失败");
              // After a failure, only the cancel button is offered; the state stays
              // CrystalTreasureBox.
              CancelButton.SetActive(true);
              CancelButtonText.text = "放弃";
            }

        );
    }

    // 魔石購入画面のコールバック
    public void OnCallbackAddStoneScreen()
    {
        // 魔石が足りていたら、開けられる状態に遷移させる
        if (playerData.CristalCount >= UseCrystalToOpen)
        {
            ItemGetButton.SetActive(false);
            CancelButton.SetActive(false);
            this._eventType = EventType.CrystalTreasureBox;
            SetCrystalTreasureMessage();
        }
        else
        {
            // そのまま
        }
    }

    /// <summary>
    /// Locks NormalEvent input, plays the sound and shows the message, then calls TreasureGet after
    /// intervalTreasureGet seconds with whatever _eventType holds by then.
    /// </summary>
    private void WaitAndGetTreasure(string msg)
    {
        this._NormalEvent.DisableInput();
        this.soundManager.PlaySE(SoundManager.SE.TresureGet);
        this._NormalEvent.SetMessage(msg);
        this.StartCoroutine(this.StartWaitAndGetTreasure());
    }

    private IEnumerator StartWaitAndGetTreasure()
    {
        yield return new WaitForSeconds(this.intervalTreasureGet);
        this.TreasureGet();

    }

    /// <summary>
    /// Shows equipment chosen by ShowEquipAccessory for the current stage, then uses the same timed
    /// equipment collection as a chest.
    /// </summary>
    public void GetAccessory()
    {
        this.Equip.SetActive(true);
        _EquipLoad.ShowEquipAccessory(this.playerData.StageNumber);
        _eventType = EventType.Equipget;
        WaitAndGetTreasure(string.Format("石棺里面装有「{0}」！",
            this._EquipLoad._EquipItemInfo.Name));
    }
}
