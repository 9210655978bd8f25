/*
 * Runs a scripted in-battle tutorial as a linear state machine over Phase. Play dispatches the
 * current phase to a handler that sets up the hand, the guide's message and the input locks.
 * NextPhase advances by incrementing the enum, persisting it and playing the new phase. Scenario
 * phases advance by themselves once their messages finish, while card, item and equip phases only
 * prepare a player turn. OnNone backs up the player's cards, items, equipment and data and swaps
 * in tutorial data; OnEnd restores them, marks the tutorial passed and reaches Completed, which
 * loads GameScene. Load runs in Awake, before Play or IsSwitchToTutorial can be called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム進行管理用
/// </summary>
public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Declaration order is the tutorial order, because NextPhase moves by incrementing the value.
    /// Inserting, removing or reordering members changes the flow and shifts the integers already
    /// stored under KEY_TUTORIAL_PHASE.
    /// </summary>
    public enum Phase
    {
        None,
        Start,
        UseAttackCard,
        UseMagicCard,
        UseDeffenceCard,
        MonsterAttack,
        MonsterAttackDescription,           //        ダメージを受けました
        UseHealCard,                        //        回復を使ってみよう
        LevelUpCard,
        UseLevevUpCard,                     //        レベルアップ
        MonsterAttack2,                     //        ダメージを受けました
        UseSkill,                           //        必殺技
        OpenItemBox,                        //        アイテムボックスを見る
        UseItemHealingHerb,                 //        薬草を回復しよう
        OpenItemBox2,                       //        アイテムボックスを見る
        OpenEquipTab,                       //        「装備品」タブを開く
        EquipClub,                          //        棍棒を装備してみよう
        LastDescription,                    //        説明
        End,
        Completed,
    }
    
    [Header("强制开始教学时进行检查")]
    [SerializeField] private bool isTest;                   //  強制開始チェック

    [SerializeField] private BattleEvent _BattleEvent;
    [SerializeField] private NormalEvent _NormalEvent;
    [SerializeField] private CardManager _CardManager;
    [SerializeField] private MonsterStatus _MonsterStatus;
    [SerializeField] private ItemLoad _ItemLoad;
    [SerializeField] private EquipLoad _EquipLoad;
    [SerializeField] private PlayerData playerData;
    [Header("教学中登场的敌人ID")]
    [SerializeField] private int TurotialCharacterId = 999;

    [SerializeField] private UnityEngine.UI.Button ItemChangeButton1;
    [SerializeField] private UnityEngine.UI.Button ItemChangeButton2;
    [SerializeField] private UnityEngine.UI.Button EquipChangeButton1;
    [SerializeField] private UnityEngine.UI.Button EquipChangeButton2;
    [SerializeField] private Text ItemWindowMessage;
    [SerializeField] private Text EquipWindowMessage;

    [SerializeField] private GameObject TutorialLockPanel;
    [SerializeField] private GameObject CardLock;
    [SerializeField] private GameObject ItemLock;
    [SerializeField] private GameObject StatusLock;
    [SerializeField] private GameObject AdvanceLock;
    [SerializeField] private GameObject WarpLock;
    [SerializeField] private GameObject OptionLock;

	[Header("デバッグ用に新データをクリアしてからロード")]
    [SerializeField] private bool isDebugResetNewData; 
	
    /// <summary>
    /// Assigning this directly skips the persistence that SetPhase performs.
    /// </summary>
    public Phase phase { get; set; }
    /// <summary>
    /// Backing field for IsPassed; the else branch of Load writes it directly so that reading saved
    /// state does not write it back.
    /// </summary>
    private bool isPassed;

    private const string KEY_TUTORIAL_PHASE = "TutorialController.Phase";
    private const string KEY_TUTORIAL_IS_PASSED = "TutorialController.IsPassed";

    /// <summary>
    /// Setting this also stores the flag in PreviewLabs.PlayerPrefs, converted to an int by
    /// Lib.GetIntValueByBool.
    /// </summary>
    public bool IsPassed
    {
        get
        {
            return isPassed;
        }
        set
        {
            isPassed = value;
            PreviewLabs.PlayerPrefs.SetInt(KEY_TUTORIAL_IS_PASSED, Lib.GetIntValueByBool(value));
        }
    }
    // シーンにあるTutorialControllerスクリプトを取得してインスタンスを取得
    public static TutorialController GetInstance()
    {
        // 処理速度を上げるためにFind関数ではなくシーンのゲームオブジェクトのタグで対象を探す方法もあり
        GameObject gameManagerObject = GameObject.Find("GameManager");
        // Returns null when no GameObject named GameManager exists; GetComponent also yields null
        // when that object lacks this component, so callers must check the result.
        if (gameManagerObject != null)
        {
            return gameManagerObject.GetComponent<TutorialController>();
        }
        return null;
    }

    /// <summary>
    /// Awake runs before any Start, so phase and isPassed are already loaded when other scripts
    /// query this controller in their Start.
    /// </summary>
    void Awake()
    {
        Load();
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Prefers PreviewLabs.PlayerPrefs. When that store has no phase key, both values are read from
    /// Unity's PlayerPrefs, each defaulting to 0 (None and not passed). They are then written back
    /// through SetPhase and the IsPassed setter, so the next load takes the else branch. If the
    /// phase read is one that SetPhase does not store, the key stays absent and this path runs
    /// again on the next load.
    /// </summary>
    public void Load()
    {
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_TUTORIAL_PHASE))
        {
            phase = (Phase)PlayerPrefs.GetInt(KEY_TUTORIAL_PHASE, 0);
            isPassed = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_TUTORIAL_IS_PASSED, 0));
            SetPhase(phase);
            IsPassed = isPassed;
        }
        else
        {
            phase = (Phase)PreviewLabs.PlayerPrefs.GetInt(KEY_TUTORIAL_PHASE, 0);
            isPassed = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_TUTORIAL_IS_PASSED, 0));
        }
    }
    /// <summary>
    /// Four mid-step phases are kept in memory only, so a reload resumes from the last stored
    /// phase. Entering UseItemHealingHerb leaves OpenItemBox stored, OpenEquipTab and EquipClub
    /// leave OpenItemBox2, and UseLevevUpCard leaves LevelUpCard, so the player repeats the step
    /// that opens the window or deals the cards.
    /// </summary>
    public void SetPhase(Phase phase)
    {
        this.phase = phase;
        switch (phase)
        {
            case Phase.UseItemHealingHerb:
            case Phase.OpenEquipTab:
            case Phase.EquipClub:
            case Phase.UseLevevUpCard:
                break;
            default:
                PreviewLabs.PlayerPrefs.SetInt(KEY_TUTORIAL_PHASE, (int)phase);
                break;
        }
    }
    /// <summary>
    /// Stores the next phase, saves battle state and player data (with false), then runs the new
    /// phase's handler unless isPlay is false.
    /// </summary>
    public void NextPhase(bool isPlay = true)
    {
        phase++;
        SetPhase(phase);
        _BattleEvent.Save();
        playerData.Save(false);
        if (isPlay)
        {
            Play();
        }
    }
    /// <summary>
    /// True for every phase except Completed, including None before the tutorial has started.
    /// </summary>
    public bool IsInTutorial()
    {
        return phase != Phase.Completed;
    }
    public void PlayNext()
    {
        NextPhase();
    }
    /// <summary>
    /// MonsterAttack and MonsterAttack2 share OnMonsterAttack; a value with no matching case does
    /// nothing.
    /// </summary>
    public void Play()
    {
        switch (phase)
        {
            case Phase.None:
                OnNone();
                break;
            case Phase.Start:
                OnStart();
                break;
            case Phase.UseAttackCard:
                OnUseAttackCard();
                break;
            case Phase.UseMagicCard:
                OnUseMagicCard();
                break;
            case Phase.UseDeffenceCard:
                OnUseDeffenceCard();
                break;
            case Phase.MonsterAttack:
                OnMonsterAttack();
                break;
            case Phase.MonsterAttackDescription:
                OnMonsterAttackDescription();
                break;
            case Phase.UseHealCard:
                OnUseHealCard();
                break;
            case Phase.LevelUpCard:
                OnLevelUpCard();
                break;
            case Phase.UseLevevUpCard:
                OnUseLevevUpCard();
                break;
            case Phase.UseSkill:
                OnUseSkill();
                break;
            case Phase.MonsterAttack2:
                OnMonsterAttack();
                break;
            case Phase.OpenItemBox:
                OnOpenItemBox();
                break;
            case Phase.UseItemHealingHerb:
                OnUseItemHealingHerb();
                break;
            case Phase.OpenItemBox2:
                OnOpenItemBox2();
                break;
            case Phase.OpenEquipTab:
                OnOpenEquipTab();
                break;
            case Phase.EquipClub:
                OnEquipClub();
                break;
            case Phase.LastDescription:
                OnLastDescription();
                break;
            case Phase.End:
                OnEnd();
                break;
            case Phase.Completed:
                OnCompleted();
                break;
        }
    }

    /// <summary>
    /// シナリオを表示後に更新する場合に使う
    /// </summary>
    private void PlayScenerio(string[] list)
    {
        // Only the advance control stays unlocked while the lines play. The callback runs
        // NextPhase after the last message, so scenario phases advance without any battle action
        // from the player.
        EnableNextOnly();
        _BattleEvent.PlayBattleMessage(list, () =>
        {
            NextPhase();
        });
    }
    /// <summary>
    /// フェーズ変更直後に初期化
    /// </summary>
    private void OnNone()
    {
        // これまでのバックアップを退避
        _CardManager.Backup();
        // The backups are taken before the tutorial items and equipment below overwrite the
        // current ones; OnEnd restores from them.
        _ItemLoad.Backup();
        _EquipLoad.Backup();
        playerData.Backup();

        // チュートリアルにデータを置き換え
        _ItemLoad.SetTutorialItem();
        _EquipLoad.SetTutorialEquip();
        // Recomputes the player's parameters from the tutorial equipment that has just replaced
        // the real equipment.
        _NormalEvent._PlayerStatus.ChangeParamByEquip();
        InitCommon();
        // Moves to Start and plays it, so one Play call in None runs the setup and then the
        // opening scenario.
        NextPhase();
    }
    /// <summary>
    /// Marks the battle as in progress, builds a fresh MonsterData from the TurotialCharacterId
    /// entry, sets the music, and shows the card screen after calling TutorialSetCard with all
    /// zeros. It then swaps the normal image for the battle image and leaves only the advance
    /// control unlocked.
    /// </summary>
    public void InitCommon()
    {
        _BattleEvent.IsInBattle = true;
        _BattleEvent._MonsterData = new MonsterData(_MonsterStatus.GetMonsterData(TurotialCharacterId));
        _BattleEvent.SetBGM();
        _CardManager.ShowCardScreen(true, true);
        _CardManager.TutorialSetCard(0, 0, 0, 0, 0);
        _NormalEvent.DeleteNormalImage();
        _BattleEvent.ShowBattleImage();
        EnableNextOnly();
    }
    private void OnStart()
    {
        string[] scenario =
        {
            "暗骑士\n「继承暗黑之血者啊。」",
            "暗骑士\n「这里可不是像你这样的人该来的地方。」",
            "暗骑士\n「你在害怕吗？但是无论怎样哀嚎，你也无法逃出这里。」",
            "暗骑士\n「获救的方法唯有一个，那就是打倒魔王希克。」",
            "暗骑士\n「不过这里是魔物盘踞的洞窟。一无所长的你根本不可能做到。」",
            "暗骑士\n「好吧。能在这里相遇也是一种缘分。我就指导你一下该如何战斗吧。」"
        };
        PlayScenerio(scenario);
    }
    private void OnUseAttackCard()
    {
        // Each card phase follows the same pattern: a fixed hand through TutorialSetCard, the
        // guide's message, a skill check, locks that leave only the cards usable, and a player
        // turn started with 2.0f. The phase is not advanced here.
        _CardManager.TutorialSetCard(0, 0, 33, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「那是打击卡牌。能够给敌人造成伤害。你对我使用试试看。」");
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnUseMagicCard()
    {
        _CardManager.TutorialSetCard(0, 0, 34, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「那是魔法卡牌。装备魔法道具后即可使用。你试试看。」");
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnUseDeffenceCard()
    {
        _CardManager.TutorialSetCard(0, 0, 36, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「那是防御卡牌。能够暂时提升防御力。你试试看。」");
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    /// <summary>
    /// Shared by MonsterAttack and MonsterAttack2. Input is disabled while the enemy attack
    /// coroutine runs, and the phase is not advanced here.
    /// </summary>
    private void OnMonsterAttack()
    {
        _NormalEvent.DisableInput();
        StartCoroutine(_BattleEvent.EnemyAttack(false));
    }
    private void OnMonsterAttackDescription()
    {
        string[] scenario =
        {
            "暗骑士\n「敌人回合数变为０后，你就会像这样受到攻击。接下来恢复HP试试看吧。」",
        };
        PlayScenerio(scenario);
    }
    private void OnUseHealCard()
    {
        _CardManager.TutorialSetCard(0, 0, 35, 0, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「那是恢复卡牌。能够恢复HP。你试试看。」");
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnLevelUpCard()
    {
        // The same value is passed as the second and fourth arguments, matching the message about
        // merging cards of equal type and number.
        _CardManager.TutorialSetCard(0, 33, 0, 33, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「种类及数字相同的卡牌可以合成。你将卡牌横向移动重叠在一起试试看。」");
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnUseLevevUpCard()
    {
        // Does not call TutorialSetCard, so the hand produced by the merge in LevelUpCard is kept.
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「合成后卡牌等级将会提升１，效果也会提升。来，你试试看。」");
        _BattleEvent.SkillCheck();
        EnableCardOnly();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnUseSkill()
    {
        _CardManager.TutorialSetCard(0, 13, 23, 33, 0);
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("「凑齐３张以上同样种类的卡牌，可以发动技能。按下发光的技能按钮吧。」");
        _BattleEvent.SkillCheck();
        // Here the advance lock is lowered instead of the card lock; every other lock stays
        // active.
        EnableObject(AdvanceLock);
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnOpenItemBox()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「战斗中也可以使用道具。先按下左下方发光的道具按钮吧。」");
        _BattleEvent.SkillCheck();
        EnableObject(ItemLock);
        // Loads the tutorial items again, so the item window shows the tutorial set at this step.
        _ItemLoad.SetTutorialItem();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnUseItemHealingHerb()
    {
        //アイテムの使い方を説明する
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessageWithEffect("暗骑士\n「选择道具栏中的药草，按下『使用』按钮即可使用。」", ItemWindowMessage);
        _BattleEvent.SkillCheck();
        // Deals 1 damage when HP is full, so the herb has HP to restore.
        if (playerData.isHpFull())
        {
            playerData.AddDamage(1);
        }
        // EnableObject lowers the advance lock and CardLock is then lowered too, leaving the item,
        // status, warp and option locks active.
        EnableObject(AdvanceLock);
        CardLock.SetActive(false);
        ItemChangeButton1.interactable = false;
        ItemChangeButton2.interactable = false;
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnOpenItemBox2()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessage("暗骑士\n「没有武器可没办法好好战斗。再按一次左下方的道具按钮吧。」");
        _BattleEvent.SkillCheck();
        EnableObject(ItemLock);
        // Sets the tutorial equipment again before the equip steps that follow.
        _EquipLoad.SetTutorialEquip();
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnOpenEquipTab()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessageWithEffect("暗骑士\n「按下右侧的『装备品』按钮，即可确认现在的装备。」", ItemWindowMessage);
        _BattleEvent.SkillCheck();
        EnableObject(CardLock);
        CardLock.SetActive(false);
        ItemChangeButton1.interactable = false;
        // ItemChangeButton2 is left as the only interactable item change button for this step.
        ItemChangeButton2.interactable = true;
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnEquipClub()
    {
        _CardManager.ShowCardScreen(true, true);
        _NormalEvent.SetMessageWithEffect("暗骑士\n「选择里面的棒子，按下装备按钮。」", EquipWindowMessage);
        _BattleEvent.SkillCheck();
        EnableObject(AdvanceLock);
        CardLock.SetActive(false);
        EquipChangeButton1.interactable = false;
        EquipChangeButton2.interactable = false;
        _BattleEvent.StartPlayerTurn(2.0f);
    }
    private void OnLastDescription()
    {
        string[] scenario =
        {
            "暗骑士\n「这样应该就能造成比之前更大的伤害了。」",
            "暗骑士\n「顺便告诉你，根据装备的武器不同，攻击卡牌的种类也会发生变化。」",
            "暗骑士\n「斧和锤是打击卡牌、剑和刀是斩击卡牌、枪是刺突卡牌。」",
            "暗骑士\n「各种卡牌能使用的技能有所不同，寻找适合自己的武器吧。」",
            "暗骑士\n「敌人攻击前防御，回复要勤快。刚开始时一定要这么做。」",
            "暗骑士\n「以上就是简单的说明了。想必你会渐渐掌握战斗方法吧。」",
            "暗骑士\n「黑暗的彼方有的只是绝望。可是，你万万不要舍弃希望。」",
            "暗骑士\n「你是不死身，因此无论倒下多少次都不要放弃，站起来吧。」",
            "暗骑士\n「总有一天还会再见面的。到时候可能就是敌人了……我等着你。」",
        };
        PlayScenerio(scenario);
    }
    /// <summary>
    /// チュートリアル終了時の情報を再びロード
    /// </summary>
    private void OnEnd()
    {
        // Cards, items, equipment and player data come back from the backups taken in OnNone, and
        // the cleared battle state is saved. IsPassed is set before the final save and NextPhase,
        // so IsSwitchToTutorial returns false from then on. NextPhase then reaches Completed and
        // plays it, which loads GameScene.
        _CardManager.Restore();
        _ItemLoad.Restore();
        _EquipLoad.Restore();
        _BattleEvent.IsInBattle = false;
        _BattleEvent._MonsterData = null;
        _BattleEvent.Save();
        playerData.Restore();
        IsPassed = true;
        playerData.Save(true);
        NextPhase();
    }
    private void OnCompleted()
    {
        // Also reached directly through Play whenever the current phase is Completed.
        SceneFadeManager.GetInstance().MoveScene("GameScene");
    }
    /// <summary>
    /// Only UseAttackCard reapplies a lock; in every other phase this call changes nothing.
    /// </summary>
    public void EnableInput()
    {
        switch (phase)
        {
            case Phase.UseAttackCard:
                //ここがチュートリアルなら攻撃カードを使うしかないんです
                EnableCardOnly();
                break;
        }
    }
    /// <summary>
    /// 攻撃カードのみ入力可能
    /// </summary>
    private void EnableCardOnly()
    {
        EnableObject(CardLock);
    }
    private void EnableNextOnly()
    {
        EnableObject(AdvanceLock);
        // EnableObject has already lowered AdvanceLock, and WarpLock is lowered as well, so both
        // advancing and warping are available.
        WarpLock.SetActive(false);
    }
    /// <summary>
    /// Activates the lock panel and every lock overlay except the one passed in, so exactly one
    /// control is uncovered. An object that is not one of the six locks leaves all of them active.
    /// </summary>
    private void EnableObject(GameObject gameObject)
    {
        TutorialLockPanel.SetActive(true);
        CardLock.SetActive(CardLock != gameObject);
        ItemLock.SetActive(ItemLock != gameObject);
        StatusLock.SetActive(StatusLock != gameObject);
        AdvanceLock.SetActive(AdvanceLock != gameObject);
        WarpLock.SetActive(WarpLock != gameObject);
        OptionLock.SetActive(OptionLock != gameObject);
    }
    /// <summary>
    /// True only in LevelUpCard, where the hand is dealt for merging.
    /// </summary>
    public bool IsDisableAttack()
    {
        return phase == Phase.LevelUpCard;
    }
    /// <summary>
    /// A passed tutorial is forced to Completed and returns false. Phase None starts the tutorial
    /// unless a battle is already in progress, in which case the tutorial is marked passed and
    /// skipped. Any other phase resumes; for example, a stored OpenItemBox2 returns true and the
    /// tutorial continues from there.
    /// </summary>
    public bool IsSwitchToTutorial()
    {
        if (IsPassed)
        {
            SetPhase(Phase.Completed);
            return false;
        }
        //一度も攻略してない状態なら、チュートリアル開始
        if (phase == Phase.None)
        {
            if (_BattleEvent.IsInBattle)
            {
                SetPhase(Phase.Completed);
                IsPassed = true;
                return false;
            }
            SetPhase(Phase.None);
            return true;
        }
        return true;
    }
    /// <summary>
    /// Clears the pass flag and stores None, so the next IsSwitchToTutorial starts the tutorial
    /// again unless a battle is in progress.
    /// </summary>
    public void ResetTutorial()
    {
        IsPassed = false;
        SetPhase(Phase.None);
    }
}
