/*
 * Runs turn-based battles inside the dungeon event flow: a monster id is chosen from floor and
 * enemy type, the battle UI is shown, and player turns alternate with monster actions until one
 * side dies, flees, or a final-boss story takes over. The flow is chained rather than looped:
 * player actions end in AddTurn, monster actions in EnemyAttack, and both hand off to
 * AddTurnAfter, which picks the next step from death checks and the monster's turn counter. The
 * current monster lives in _MonsterData, is saved at each playable turn and is rebuilt by Load in
 * Awake, so RestoreBattleStatus can resume it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleEvent : MonoBehaviour
{
    public Text BattleButton_LText;       // 戦闘バー、左ボタンのテキスト
    public Text BattleButton_RText;       // 戦闘バー、右ボタンのテキスト
    public Text SkillUseButtonText;       // スキルメッセージ表示時に表示する使用ボタンのテキスト
    public Text SkillCancelButtonText;    // スキルメッセージ表示時に表示する中止ボタンのテキスト
    public Text SkillMainText;            // スキルメッセージ表示時に表示するテキスト

    public GameObject BattleButton_L;     // 戦闘バー
    public GameObject BattleButton_R;     // 戦闘バー
    public GameObject SkillWindow;        // スキルメニュー
    public GameObject SkillMessageWindow; // スキルメニューでスキルの説明のウィンドウ
    public GameObject SkillUseButton;     // スキル使用ボタン
    public GameObject SkillCancelButton;  // スキル中止ボタン
    public GameObject Monster;            // モンスター
    public GameObject MonsterMask;        // 戦闘中モンスターマスク
    public GameObject Metercount;         // 戦闘中ターンカウンター
    public GameObject EnemyGauge;         // 敵HPゲージ
    public GameObject EnemyTurn;          // 敵ターンゲージ

    public NormalEvent _NormalEvent;
    public TresureEvent _TresureEvent;
    public ShopEvent _ShopEvent;
    public RandomEvent _RandomEvent;
    public PlayerStatus _PlayerStatus;
    public MonsterStatus _MonsterStatus;
    public StageDataStatus _StageDataStatus;
    public CardManager _CardManager;
    public Button _Button;
    public WarpWindowController _WarpWindowController;

    /// <summary>
    /// Each of the seven animations is subscribed to StopAnimation in Start; Slash, Stab, Blow and
    /// Magic are picked by ShowAttackAnimation, while Ice, Fire and Thunder are picked by
    /// UseItemDamageStart.
    /// </summary>
    [SerializeField] SpriteAnimation attackAnimeSlash;      // 斬属性モーションのアニメーションオブジェクト
    [SerializeField] SpriteAnimation attackAnimeStab;       // 突属性モーションのアニメーションオブジェクト
    [SerializeField] SpriteAnimation attackAnimeBlow;       // 打属性モーションのアニメーションオブジェクト
    [SerializeField] SpriteAnimation attackAnimeMagic;      // 魔属性モーションのアニメーションオブジェクト
    [SerializeField] SpriteAnimation attackAnimeIce;        // 氷属性モーションのアニメーションオブジェクト
    [SerializeField] SpriteAnimation attackAnimeFire;       // 炎属性モーションのアニメーションオブジェクト
    [SerializeField] SpriteAnimation attackAnimeThunder;    // 雷属性モーションのアニメーションオブジェクト

    /// <summary>
    /// Built with new MonsterData from the master entry in ShowEnemy or Load; combat changes HP,
    /// turn counter and defense-down on this instance, while UpdateMonsterHpGauge reads the gauge
    /// maximum from the master entry instead.
    /// </summary>
    public MonsterData _MonsterData;                        // 戦闘中のモンスターデータ
    public EnemyType _enemyType;                            // 戦闘中のモンスタータイプ

    UIUpDate uiUpdate;
    PlayerData playerData;
    SoundManager soundManager;

    [SerializeField] GameObject ButtonNextMessage;          //次へボタン
    [SerializeField] Text textButtonNextMessage;            //次へボタン(Text)

    /// <summary>
    /// Set to true only by ResetFirstBadStatusSkipFlag during RestoreBattleStatus; the next
    /// ShowPlayerTurnMessage clears it and skips one round of status ticking and the status death
    /// check.
    /// </summary>
    bool isFirstBadStatusSkip;                              // スキル発動後の直後の死亡判定をスキップするフラグ
    [SerializeField] Color colorDamageFlash;                // ダメージ演出加算色

    /// <summary>
    /// Cleared at the start of each EnemyAttack and set to true by the two hit helpers on a dodge;
    /// the ailment branches read it after the helper returns to decide whether to apply the ailment
    /// and which sound to play.
    /// </summary>
    bool isAvoidEnemyAttack;                // モンスターの攻撃回避フラグ

    /// <summary>
    /// Selects both the id block in ShowEnemy (within floor × 100: Normal 0-19, Rare 20-21, Cross
    /// 30-31, Cemetary 40-41, Boss 50 plus slot, Goddess 80-81, Mimic 90-91) and the appearance
    /// text.
    /// </summary>
    public enum EnemyType
    {
        Normal,
        Rare,
        Cross,
        Cemetary,
        Boss,
        Goddess,
        Mimic,
    }
    const string KEY_IS_IN_BATTLE = "";
    /// <summary>
    /// Each key stores one field of _MonsterData; Save, Load and LoadOldData must use the same set,
    /// so a field added to one needs adding to all three.
    /// </summary>
    const string KEY_MONSTERNAME = "Battle.MonsterName";
    const string KEY_IMAGENAME = "Battle.Imagename";
    const string KEY_MONSTERATT = "Battle.MonsterAtt";
    const string KEY_MONSTERATE = "Battle.Monsterate";
    const string KEY_TURN = "Battle.Turn";
    const string KEY_MONSTERHP = "Battle.Monsterhp";
    const string KEY_MONSTERMAXHP = "Battle.Monstermaxhp";
    const string KEY_MONSTERATK = "Battle.Monsteratk";
    const string KEY_MONSTERDEF = "Battle.Monsterdef";
    const string KEY_MONSTERMAG = "Battle.Monstermag";
    const string KEY_MONSTERAGI = "Battle.Monsteragi";
    const string KEY_ACTRATE01 = "Battle.Actrate01";
    const string KEY_ACTRATE02 = "Battle.Actrate02";
    const string KEY_ACTRATE03 = "Battle.Actrate03";
    const string KEY_ACTRATE04 = "Battle.Actrate04";
    const string KEY_ACTRATE05 = "Battle.Actrate05";
    const string KEY_ACTRATE06 = "Battle.Actrate06";
    const string KEY_ACTRATE07 = "Battle.Actrate07";
    const string KEY_ACTRATE08 = "Battle.Actrate08";
    const string KEY_ACTRATE09 = "Battle.Actrate09";
    const string KEY_ACTRATE10 = "Battle.Actrate10";
    const string KEY_MONSTERGOLD = "Battle.Monstergold";
    const string KEY_MONSTEREXP = "Battle.Monsterexp";
    const string KEY_MONSTERDROP = "Battle.Monsterdrop";
    const string KEY_DROPRATE = "Battle.Droprate";
    /// <summary>
    /// Holds the master id of the current monster, or -1 when there is none; both loaders rebuild
    /// _MonsterData only for values above -1.
    /// </summary>
    const string KEY_ORGMONSTERDATAID = "Battle.orgMonsterDataId";
    const string KEY_DOWNDEFPERCENT = "Battle.DownDefPercent";

    /// <summary>
    /// Captured in Awake before any repositioning, so SetMonsterImage can put a normal monster back
    /// after the last-boss layout moved it.
    /// </summary>
    float MonsterPosY;              // 通常イベントのときのモンスター画像のオリジナルY座標
    [SerializeField] public int MonsterFlashTimes = 10;        // ラスボス不死時の画像のフラッシュ回数
    [SerializeField] public float MonsterFlashSecond = 0.05f;  // ラスボス不死時の画像のフラッシュ時間
    /// <summary>
    /// Set by OnClickNextMessage and polled by StartPlayBattleMessage to advance one story message.
    /// </summary>
    bool isPushNext;                // 次へボタン押下フラグ

    /// <summary>
    /// Set true in ShowEnemy, cleared in BattleWin and DestroyedLastBoss, and written by Save;
    /// AddTurnCheckBadStatus uses it to choose between continuing the battle and resuming the
    /// normal event.
    /// </summary>
    public bool IsInBattle { get; set; }    // 戦闘中フラグ

    /// <summary>
    /// Resources-relative folder; ShowBattleImage appends Imagename, so Imagename "x" loads the
    /// sprite at Images/Monster/x.
    /// </summary>
    string imagePath = "Images/Monster/";  // 画像パス


    [SerializeField] float intervalEnemyAttackPre = 1.5f;  // モンスター攻撃開始の表示時間
    [SerializeField] float intervalEnemyAttackAfter = 2.0f;  // モンスター攻撃後の表示時間

    [SerializeField] Color colorStatusUp = Color.yellow;  // ステータス加算時に使用する色
    [SerializeField] float intervalPlayerTurnMsg = 1.5f; // プレイヤーターンのメッセージ表示時間
    [SerializeField] public float intervalPlayerAttackPre = 1.0f; // プレイヤーターン攻撃開始の表示時間
    [SerializeField] public float intervalPlayerAttackAfter = 0.5f; // プレイヤーターン攻撃後の表示時間

    [SerializeField] float intervalBattleStartWait = 2.0f;  // 戦闘開始後、プレイヤーターンが開始するまでの時間

    [Header("打倒～后，获得经验值和金钱的信息显示时间")]
    [SerializeField] float intervalBattleAfterMsg = 2.5f;    // 戦闘終了後、獲得経験値、獲得金銭を表示する時間
    [Header("战斗结束后，等级提升、诅咒解除等信息的显示时间")]
    [SerializeField] float intervalBattleAfterMsgPlus = 1.5f; // 戦闘終了後、付加メッセージ(レベルアップ等)を表示する時間

    [SerializeField] Color colorSkill = Color.yellow; // スキル使用時に使用する色
    [SerializeField] Color colorDamageBadStatus = Color.red; // ダメージ系状態異常加算色

    [Header("攻击时，不同属性的武器、道具获得的攻击倍率加成")]
    [SerializeField] public float AttackWeaponPlusRate = 1.5f;  // 攻撃属性 装備・アイテム得る時の攻撃補正
    [Header("攻击时，不同属性的其他装备获得的攻击倍率加成")]
    [SerializeField] public float AttackOtherPlusRate = 0.25f;  // 攻撃属性 防具得る時の攻撃補正

    /// <summary>
    /// With intervalDamageFlash this sets the blink rate in PlayerDamageAnimation: 10 × 2 = 20
    /// steps over 1.0 s, 0.05 s per step.
    /// </summary>
    [SerializeField] int countDamageFlash = 10;            // ダメージ演出回数
    [SerializeField] float intervalDamageFlash = 1.0f;     // ダメージ演出の時間
    [SerializeField] Color colorHealFlash = Color.green;   // 回復演出加算色
    [SerializeField] Color colorGuadAnimation = Color.yellow;   // ガード演出加算色
    [SerializeField] float intervalAfterFlashMessage = 1.0f;     // 演出後メッセージ表示時間

    [SerializeField] Color colorBindingFlash = Color.white;         // 足止めの札の演出加算色
    [SerializeField] Color colorEscapeFlash = Color.gray;           // 逃避の札の演出加算色

    /// <summary>
    /// LastBossImageAnimation lowers the image from this Y to BossMonsterPosYEnd one unit per
    /// yield, 370 steps with the defaults.
    /// </summary>
    [SerializeField] float BossMonsterPosYStart = 470;    // ラスボスオープニング開始時のY座標
    [SerializeField] float BossMonsterPosYEnd = 100;      // ラスボスオープニング終了時のY座標

    [Header("头目效果淡出时间")]
    [SerializeField] float intervalBossFade = 1f;            // 头目战前淡入淡出
    [SerializeField] float intervalBossBlackOut = 0.5f;        // 头目战前淡入淡出

    // スキル発動後の直後の死亡判定をスキップするフラグをリセットする
    void ResetFirstBadStatusSkipFlag()
    {
        isFirstBadStatusSkip = true;
    }

    /// <summary>
    /// Looks up the scene object named GameEventManager on every call and returns its BattleEvent;
    /// returns null when no such object exists.
    /// </summary>
    public static BattleEvent GetInstance()
    {
        GameObject obj = GameObject.Find("GameEventManager");
        if (obj != null)
        {
            return obj.GetComponent<BattleEvent>();
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Picks the enemy kind for a random encounter: the boss when the meter sits on a boss
    /// position, otherwise Normal when Probability.DetectFromPercent(95) is true and Rare when it
    /// is false.
    /// </summary>
    public void BattleEventRaise()
    {
        int Floor = playerData.StageNumber;
        if (IsBossBattle())
        {
            ShowEnemy(Floor, EnemyType.Boss);
        }
        else if (Probability.DetectFromPercent(95))
        {
            // 通常敵10種
            ShowEnemy(Floor, EnemyType.Normal);
        }
        else
        {
            // レア敵1種
            ShowEnemy(Floor, EnemyType.Rare);
        }
    }
    // 1章モンスター 1-1 ～ 1-10
    int getNormalEnemyId(int floor)
    {
        // Floor 3 before the stage midpoint gives 300 plus 0..9, ids 300-309; from the midpoint on
        // the base is 310, giving 310-319, because integer Random.Range excludes its upper bound.
        int id = floor * 100 + (isStageHalfBefore() ? 0 : 10);
        return id + UnityEngine.Random.Range(0, 10);
    }
    // レアモンスターを取得する 1-20～1-21
    int getRareEnemyId(int floor)
    {
        // Integer Random.Range excludes the maximum, so floor 2 yields 220 or 221; the Cross,
        // Cemetary, Goddess and Mimic helpers below use the same two-id pattern at offsets 30, 40,
        // 80 and 90.
        return UnityEngine.Random.Range(floor * 100 + 20, floor * 100 + 22);
    }
    // 交叉路のモンスターを取得する 1-30～1-31
    int getCrossEnemyId(int floor)
    {
        return UnityEngine.Random.Range(floor * 100 + 30, floor * 100 + 32);
    }
    // 石棺のモンスターを取得する 1-40～1-41
    int getCemetaryEnemyId(int floor)
    {
        return UnityEngine.Random.Range(floor * 100 + 40, floor * 100 + 42);
    }
    // 頭目、ボスのモンスターを取得する 1-55～1-59
    int getBossEnemyId(int floor)
    {
        // Boss slot 1 on floor 2 gives 251, and stage 6 slot 7 gives 657; the slot is read from
        // the current meter at call time.
        return floor * 100 + GetBossNumber() + 50;
    }
    // 女神像モンスターを取得する 1-80、1-81
    int getGoddessEnemyId(int floor)
    {
        return UnityEngine.Random.Range(floor * 100 + 80, floor * 100 + 82);
    }
    // 擬態モンスターを取得する 1-90、1-91
    int getMimicEnemyId(int floor)
    {
        return UnityEngine.Random.Range(floor * 100 + 90, floor * 100 + 92);
    }

    /// <summary>
    /// Starts a fight: the BGM is set first because it depends on the boss slot, IsInBattle is
    /// marked, per-battle player values reset, the id block for the enemy type is chosen, the
    /// monster instance is built, and the appearance message and battle UI are shown with input
    /// disabled. The first player turn then begins after intervalBattleStartWait, except for the
    /// stage 6 scripted fights, which return early into a story sequence.
    /// </summary>
    public void ShowEnemy(int Floor, EnemyType enemy)
    {
        SetBGM();

        IsInBattle = true;


        playerData.ResetBattleParameter();
        _CardManager.ShowCardScreen(false, true);

        //モンスターリストの中から、現在の場所になり、ターン制モンスターを選択する
        // ボス、レア、ランダムに出てくる「苦悩と絶望」から決める

        int no = getNormalEnemyId(Floor);

        if (enemy == EnemyType.Normal)
        {
            no = getNormalEnemyId(Floor);

        }
        else if (enemy == EnemyType.Rare)
        {
            no = getRareEnemyId(Floor);
        }
        else if (enemy == EnemyType.Cross)
        {
            no = getCrossEnemyId(Floor);
        }
        else if (enemy == EnemyType.Cemetary)
        {
            no = getCemetaryEnemyId(Floor);
        }
        else if (enemy == EnemyType.Boss)
        {
            no = getBossEnemyId(Floor);
        }
        else if (enemy == EnemyType.Goddess)
        {
            no = getGoddessEnemyId(Floor);

        }
        else if (enemy == EnemyType.Mimic)
        {
            no = getMimicEnemyId(Floor);
        }

        // The master entry is fetched by id; _MonsterData is then built from it with new
        // MonsterData, and that instance is what the fight changes.
        MonsterData monsterData = _MonsterStatus.GetMonsterData(no);

        _MonsterData = new MonsterData(monsterData);

        string msgFormat = string.Empty;
        if (enemy == EnemyType.Normal)
        {
            msgFormat = "{0}出现了！";
        }
        else if (enemy == EnemyType.Rare)
        {
            msgFormat = "{0}出现了！";
        }
        else if (enemy == EnemyType.Cross)
        {
            msgFormat = "影子其实是{0}！";
        }
        else if (enemy == EnemyType.Cemetary)
        {
            msgFormat = "石棺中出现了{0}！";
        }
        else if (enemy == EnemyType.Boss)
        {
            msgFormat = "{0}出现了！";
        }
        else if (enemy == EnemyType.Goddess)
        {
            msgFormat = "女神像其实是{0}拟态的！";
        }
        else if (enemy == EnemyType.Mimic)
        {
            msgFormat = "宝箱{0}了！";
        }



        //NormalEventに必要なものをBattleEventに渡しておく返す
        _NormalEvent.SetMessage(string.Format(msgFormat, _MonsterData.MonsterName));

        ShowBattleImage();

        // Input stays locked until ShowPlayerTurnMessage or a story callback enables it again.
        _NormalEvent.DisableInput();
        // Stage 6 boss slots 5, 6 and 7 are the scripted fights; each plays its intro and only its
        // callback starts the player turn, so returning here keeps a second StartPlayerTurn from
        // running.
        if (playerData.StageNumber == 6 && IsBossBattle())
        {
            switch (GetBossNumber())
            {
                case 5:
                    PlayMessageLastBoss1Pre();
                    return;
                case 6:
                    PlayMessageLastBoss2Pre();
                    return;
                case 7:
                    PlayMessageLastBoss3Pre();
                    return;
                default:
                    break;
            }
        }

        StartPlayerTurn(intervalBattleStartWait);
    }

    /// <summary>
    /// Opens the confirmation window for the skill _CardManager currently offers; with no usable
    /// skill (null) nothing opens. Confirming goes through OnCkickUseSkill.
    /// </summary>
    public void SkillMode()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 使用可能なスキルを取得する
        Entity_SkillData.Param skillData = _CardManager.GetSkillData();
        if (skillData == null)
        {
            // 使用可能なスキルがない→スキル画面を出さない
            return;
        }
        SkillWindow.SetActive(true);
        SkillUseButton.SetActive(true);
        SkillCancelButton.SetActive(true);
        SkillMessageWindow.SetActive(true);
        SkillUseButtonText.text = "使用";
        SkillCancelButtonText.text = "放弃";

        string description = _CardManager.GetSkillDescription(skillData);
        SkillMainText.text = description;
    }

    /// <summary>
    /// Re-reads the skill at click time, so a null result does nothing. After locking input and
    /// closing the button panel it shows the skill message, lets _CardManager play its visuals,
    /// then applies the effect: Slash raises attack, Stab adds a defense-down percent to the
    /// monster, Blow adds monster turns, Spell raises magic, Heal heals, Guard raises avoidance.
    /// </summary>
    public void OnCkickUseSkill()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // 使用可能なスキルを取得する
        Entity_SkillData.Param skillData = _CardManager.GetSkillData();
        if (skillData == null)
        {
            // 使用可能なスキルがない
            return;
        }

        CardStatus.Effect effect = (CardStatus.Effect)skillData.EffectType;

        _NormalEvent.DisableInput();
        _NormalEvent.MainText.text = string.Empty;

        _Button.CloseButtonClick();
        _NormalEvent.SetMessage(skillData.Message);

        soundManager.PlaySE(SoundManager.SE.SkillUse);

        // 画面表示もろもろ
        _CardManager.UseSkill(effect);

        // スキル使用
        switch (effect)
        {
            case CardStatus.Effect.Slash:
                playerData.SkillUpAtk(skillData.EffectVolume);
                break;
            case CardStatus.Effect.Stab:
                _MonsterData.AddDownDefPercent(skillData.EffectVolume);
                break;
            case CardStatus.Effect.Blow:
                // EffectVolume is truncated to int, so 2.7 adds 2 to the monster's turn counter.
                AddMonsterTurn((int)skillData.EffectVolume);
                break;
            case CardStatus.Effect.Spell:
                playerData.SkillUpMagic(skillData.EffectVolume);
                break;
            case CardStatus.Effect.Heal:
                playerData.SkillHeal(skillData.EffectVolume, skillData.Number);
                break;
            case CardStatus.Effect.Guard:
                playerData.SkillUpAvoid(skillData.EffectVolume);
                break;
            default:
                break;
        }
        // Redraws the HP bar from the current _MonsterData once the effect has been applied.
        UpdateMonsterHpGauge();
    }

    /// <summary>
    /// Run button handler. In the arena the button reads 传送 and opens the warp window instead of
    /// fleeing. In a boss fight it only shows the refusal and hides ButtonScreen. Otherwise it
    /// disables cards and input, announces the attempt and calls BattleEscape(false) one second
    /// later through waitforSecond.
    /// </summary>
    public void EscapeMode()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if (playerData.IsInArena())
        {
            _WarpWindowController.WarpMode(); // 闘技場で使用した場合は戦闘から離脱してワープ画面
            return;
        }

        if (IsBossBattle())
        {
            SetMessage(string.Format("无法从这场战斗中逃走……"));
            _NormalEvent.ButtonScreen.SetActive(false);
            return;
        }
        soundManager.PlaySE(SoundManager.SE.FootStep);

        _CardManager.SetEnableCard(false);
        _NormalEvent.DisableInput();
        _NormalEvent.SetMessage(string.Format("{0}逃掉了！", playerData.PlayerName));
        _NormalEvent.ButtonScreen.SetActive(true);
        StartCoroutine(waitforSecond(1.0f));
    }

    public void BattleEscape(bool isForceEscape = false)
    {
        // Escape succeeds when this roll returns false; the value passed is monster agility × 3
        // minus player AvoidRate, so agility 10 with AvoidRate 5 passes 25.
        bool isSuccess =
            Probability.DetectFromPercent(_MonsterData.Monsteragi * 3 - _PlayerStatus.AvoidRate) == false;
        bool IsBoss = IsBossBattle();

        // A forced escape ignores the roll, but the boss rule still wins: in a boss fight both
        // conditions are false and the monster attacks.
        if ((isSuccess && !IsBoss) ||
            (isForceEscape && !IsBoss))
        {

            // Success costs a player turn, clears battle-only status and returns to normal mode
            // after 1 s through waitSecond; no gold or experience is granted.
            playerData.AddTurn();
            _NormalEvent.SetMessage("似乎成功逃掉了。");
            playerData.ResetStatusForBattleEnd(true);
            MonsterMask.SetActive(false);
            _NormalEvent.ButtonScreen.SetActive(true);
            StartCoroutine(waitSecond(1.0f));
        }
        else
        {
            _NormalEvent.SetMessage("然而，却没有逃掉！！");
            _NormalEvent.ButtonScreen.SetActive(false);
            // Failure hands the turn straight to the monster; EnemyAttack(true) later lowers its
            // counter by one instead of resetting it.
            StartCoroutine(EnemyAttack(true));
        }
    }

    /// <summary>
    /// Puts the monster at normal scale and the stored Y, loads its sprite, switches on mask, HP
    /// gauge, turn gauge and both battle buttons, and labels the right button warp in the arena and
    /// flee elsewhere before drawing HP and turn values. Used for new encounters and for
    /// RestoreBattleStatus.
    /// </summary>
    public void ShowBattleImage()
    {
        SetMonsterImage();

        Monster.GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + _MonsterData.Imagename);
        MonsterMask.SetActive(true);
        EnemyGauge.SetActive(true);
        EnemyTurn.SetActive(true);
        BattleButton_L.SetActive(true);
        BattleButton_R.SetActive(true);
        BattleButton_LText.text = "技能";
        BattleButton_RText.text = playerData.IsInArena() ? "传送" : "逃跑";

        BattleButton_L.SetActive(true);
        BattleButton_R.SetActive(true);
        MonsterMask.SetActive(true);
        EnemyGauge.SetActive(true);
        EnemyTurn.SetActive(true);

        UpdateMonsterHpGauge();
        UpdateMonsterTurn();
    }

    public void UpdateMonsterHpGauge()
    {
        // The maximum comes from the master entry for Monsterid rather than
        // _MonsterData.Monstermaxhp; HP is clamped into 0..max so the fill stays within 0..1, e.g.
        // 45 of 90 gives 0.5.
        int maxHp = _MonsterStatus.GetMonsterData(_MonsterData.Monsterid).Monsterhp;
        int value = Mathf.Clamp(_MonsterData.Monsterhp, 0, maxHp);
        EnemyGauge.GetComponent<Image>().fillAmount = (float)value / maxHp;
    }
    /// <summary>
    /// Hides the widgets ShowBattleImage switched on; the Monster object itself is not deactivated
    /// here.
    /// </summary>
    public void DeleteBattleImage()
    {
        MonsterMask.SetActive(false);
        EnemyGauge.SetActive(false);
        EnemyTurn.SetActive(false);
        BattleButton_L.SetActive(false);
        BattleButton_R.SetActive(false);
    }

    /// <summary>
    /// Gives the flee sound and message one second on screen before BattleEscape rolls.
    /// </summary>
    IEnumerator waitforSecond(float sec)
    {
        yield return new WaitForSeconds(sec);
        BattleEscape(false);
    }

    /// <summary>
    /// Keeps input locked for the delay, then returns control to the normal event; BattleWin passes
    /// 0 when nothing drops.
    /// </summary>
    IEnumerator waitSecond(float sec)
    {
        _NormalEvent.DisableInput();
        yield return new WaitForSeconds(sec);
        _NormalEvent.GetNormalMode();
    }


    /// <summary>
    /// Sends turn count and HP ratio to UIUpDate; the ratio uses Monstermaxhp from _MonsterData,
    /// unlike UpdateMonsterHpGauge.
    /// </summary>
    void UpdateMonsterTurn()
    {
        uiUpdate.EnemyTurn(_MonsterData.Turn);
        uiUpdate.EnemyLife((float)_MonsterData.Monsterhp / (float)_MonsterData.Monstermaxhp);
    }

    /// <summary>
    /// Ends a player action: MinusTurn is called with turn (default 1), both sides' turn-limited
    /// skill effects update, status is redrawn and AddTurnAfter decides who acts next. Called here
    /// after item use and after a paralysed turn.
    /// </summary>
    public void AddTurn(int turn = 1)
    {
        // カードを裏返しながら入力を受け付けないようにする
        _NormalEvent.DisableInput();

        _MonsterData.MinusTurn(turn);
        UpdateMonsterTurn();
        UpdateMonsterHpGauge();
        playerData.AddTurn();
        playerData.UpdateSkillParamByTurn();
        _MonsterData.UpdateSkillParamByTurn();
        _PlayerStatus.ShowStatus(true);
        AddTurnAfter();
    }

    /// <summary>
    /// Ticks damaging status effects outside the player-turn start path. Curse or stone death ends
    /// in GameOver and stops the coroutine. Otherwise each active poison or bleed adds a line and
    /// one extra second, so both together wait intervalDamageFlash + 2 s, 3 s with the defaults.
    /// Afterwards the battle continues through AddTurnAfter, or the normal event resumes when no
    /// battle is running.
    /// </summary>
    public IEnumerator AddTurnCheckBadStatus()
    {
        // ターン経過時の状態異常と継続ダメージ処理
        if (playerData.isBadStatusForTurnDamage())
        {
            float wait = 0;
            // 状態異常の変更、連続ダメージの取得
            playerData.ChangeStatusByTurn();
            _PlayerStatus.ShowStatus(false);
            // 死亡判定
            if (playerData.IsCurseDead())
            {
                SetMessage(string.Format("受到死亡诅咒，最终死掉了……"));
                _NormalEvent.GameOver();
                yield break;
            }
            else if (playerData.IsStoneDead())
            {
                SetMessage(string.Format("最终最终完全石化并死掉了……"));
                _NormalEvent.GameOver();
                yield break;
            }

            // ターン経過時の状態異常のダメージメッセージ表示
            string msgDamage = string.Empty;
            if (playerData.IsPoison)
            {
                // Poison scales with max HP: 200 at 0.1 deals 20; the int cast truncates, so a
                // small max HP can give 0.
                msgDamage = AddDamageMessage(msgDamage, "猛毒", (int)(playerData.PlayerMaxHp * playerData.PoisonDamagePercent));
                wait++;
            }
            if (playerData.IsBleed)
            {
                // Bleed scales with current HP and is raised to at least 1: 5 HP at 0.1 gives
                // (int)0.5 = 0, which becomes 1.
                msgDamage = AddDamageMessage(msgDamage, "出血", Mathf.Max(1, (int)(playerData.PlayerHp * playerData.BleedDamagePercent)));
                wait++;
            }

            SetMessage(msgDamage);
            yield return new WaitForSeconds(intervalDamageFlash);
            yield return new WaitForSeconds(wait);
        }

        if (IsInBattle)
        {
            AddTurnAfter();
        }
        else
        {
            // 通常イベント中
            // カードを表にして入力を受け付ける
            _NormalEvent.AdvanceEventAfter();
        }
    }
    /// <summary>
    /// Appends one damage line and applies that damage at once through playerData.AddDamage, so
    /// building the text is also when HP drops. The first line starts with a newline and the player
    /// name, later ones with a newline and 受到了.
    /// </summary>
    string AddDamageMessage(string msg, string because, int damage)
    {
        string left = string.Empty;
        if (msg == string.Empty)
        {
            left = string.Format("\n{0}", playerData.PlayerName);
        }
        else
        {
            left = string.Format("\n受到了");
        }
        left = string.Format("{0}受到{1}的{2}伤害。", left, because, damage);

        msg = string.Format("{0}{1}", msg, left);
        playerData.AddDamage(damage);
        return msg;
    }

    /// <summary>
    /// Dispatcher after every action. Cards are disabled first so nothing is clickable while the
    /// next step is chosen, and tutorial play takes over entirely. Player death is checked before
    /// monster death, so when both reach zero the game is over. A dead monster either starts a
    /// final-boss story (BGM stopped, BattleWin runs from the story callback) or BattleWin
    /// directly; otherwise the monster's turn state chooses between EnemyAttack and a new player
    /// turn.
    /// </summary>
    void AddTurnAfter()
    {
        _CardManager.SetEnableCard(false);
        if (IsInTutorial())
        {
            TutorialPlay();
            return;
        }

        if (playerData.IsDead())
        {
            _NormalEvent.GameOver();
        }
        else if (_MonsterData.IsDead())
        {
            if (CheckBossDestroyedMessage())
            {
                soundManager.StopBGM();
                return;
            }
            StartCoroutine(BattleWin());
        }
        else if (_MonsterData.IsMonsterTurn())
        {
            // モンスターのターンの時
            _NormalEvent.DisableInput();
            StartCoroutine(EnemyAttack(false));
        }
        else
        {
            // プレイヤーのターンの時
            StartPlayerTurn(intervalPlayerTurnMsg);
        }
    }

    /// <summary>
    /// Victory sequence. Gold, experience and IsInBattle = false are set before the first wait.
    /// LevelUp is called at most once per win here. Curse release is found by reading IsCurse
    /// before and after ResetStatusForBattleEnd(false). A drop starts the treasure flow; otherwise
    /// control returns to normal mode.
    /// </summary>
    IEnumerator BattleWin()
    {
        soundManager.StopBGM();
        soundManager.PlaySE(SoundManager.SE.WinBattle);

        _NormalEvent.DisableInput();

        _CardManager.SetEnableCard(false);

        // 戦闘終了
        MonsterMask.SetActive(false);

        string msg =
            string.Format(
                "{0}倒下了。\n已获得{1}经验值及{2}金钱！",
                _MonsterData.MonsterName,
                _MonsterData.Monsterexp,
                _MonsterData.Monstergold);
        playerData.AddGold(_MonsterData.Monstergold);
        playerData.AddExp(_MonsterData.Monsterexp);
        IsInBattle = false;

        _PlayerStatus.ShowStatus(false);

        _NormalEvent.SetMessage(msg);
        yield return new WaitForSeconds(intervalBattleAfterMsg);

        if (playerData.isCanLeveUp())
        {
            // レベルアップ
            soundManager.PlaySE(SoundManager.SE.LvUp);

            playerData.LevelUp();
            _PlayerStatus.ShowStatus(false);
            msg = string.Format("{0}的等级变为{1}了！", playerData.PlayerName, playerData.PlayerLv);
            _NormalEvent.SetMessage(msg);
            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);
        }

        // 呪いの解除のメッセージ表示
        bool isCursed = playerData.IsCurse;
        playerData.ResetStatusForBattleEnd(false);
        // The message appears only when the reset lifted a curse that was active before it.
        if (isCursed && !playerData.IsCurse)
        {
            _NormalEvent.SetMessage(string.Format("死亡诅咒解除了！"));
            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);
        }

        // アイテムをドロップしたら、アイテム入手イベント
        if (Lib.IsPercent100(_MonsterData.Droprate))
        {
            // The treasure event receives the monster first; after the pause input is enabled
            // again for TreasureGet.
            _TresureEvent.MonsterDropItemGet(_MonsterData);
            yield return new WaitForSeconds(intervalBattleAfterMsgPlus);
            _NormalEvent.EnableInput(false);
            _TresureEvent.TreasureGet();

        }
        else
        {
            StartCoroutine(waitSecond(0.0f));
        }
    }
    /// <summary>
    /// True means a story sequence now owns the flow and the caller must not start BattleWin
    /// itself. Stage 6 slots 5 and 7 play closing messages whose callback runs BattleWin; slot 6
    /// and every other case return false.
    /// </summary>
    public bool CheckBossDestroyedMessage()
    {
        int bossNumber = GetBossNumber();
        if (playerData.StageNumber == 6 && bossNumber >= 5)
        { // ラスボス戦終了
            switch (bossNumber)
            {
                case 5:
                    PlayMessageLastBoss1After();
                    return true;
                case 6:
                    // 次の頭目戦に続く
                    break;
                case 7:
                    PlayMessageLastBoss3After();
                    return true;
                default:
                    break;
            }
        }
        return false;
    }
    /// <summary>
    /// IsInBattle is cleared before Save, which writes that flag, so the stored state no longer
    /// marks a running battle.
    /// </summary>
    public void DestroyedLastBoss()
    {
        IsInBattle = false;
        playerData.SetClearFlag(playerData.StageNumber, true);
        playerData.RegisterMinClearTurn();
        playerData.AddClearCount();
        playerData.ResetGameClear();
        // Clear flag, best turn count, clear count and the new run at stage 1 are saved, then the ending scene loads.
        Save();
        playerData.Save(true);
        SceneFadeManager.GetInstance().MoveScene("EndingScene");
    }
    /// <summary>
    /// Any slot above zero counts, including the stage 6 slots 6 and 7.
    /// </summary>
    public bool IsBossBattle()
    {
        return GetBossNumber() > 0;
    }
    /// <summary>
    /// Maps the current meter to a boss slot: 1-5 when it equals Boss1Length..Boss5Length, tested
    /// in that order so the first match wins. On stage 6 two more slots sit 10 and 20 meters after
    /// Boss5Length: with Boss5Length 100, meter 110 gives 6 and 120 gives 7. Any other meter gives
    /// 0. It is recomputed on every call, so it follows MeterCount.
    /// </summary>
    public int GetBossNumber()
    {
        int stage = playerData.StageNumber;
        StageData stageData = _StageDataStatus.GetData(playerData.StageNumber);
        int metercount = playerData.MeterCount;

        //現在がボスターンか？
        int no = 0;
        if (stageData.Boss1Length == metercount)
        {
            no = 1;
        }
        else if (stageData.Boss2Length == metercount)
        {
            no = 2;
        }
        else if (stageData.Boss3Length == metercount)
        {
            no = 3;
        }
        else if (stageData.Boss4Length == metercount)
        {
            no = 4;
        }
        else if (stageData.Boss5Length == metercount)
        {
            no = 5;
        }

        if (stage == 6 && metercount == stageData.Boss5Length + 10)
        {
            no = 6;
        }
        if (stage == 6 && metercount == stageData.Boss5Length + 20)
        {
            no = 7;
        }
        Debug.Log($"Meter:{metercount} BossNo:{no}");
        return no;
    }

    /// <summary>
    /// Caches the singleton services, restores any saved monster through Load, and records the
    /// monster image's starting Y for SetMonsterImage.
    /// </summary>
    private void Awake()
    {
        uiUpdate = UIUpDate.GetInstance();
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();


        Load();

        RectTransform rtmon = Monster.GetComponent<RectTransform>();
        MonsterPosY = rtmon.anchoredPosition.y;
    }

    private void Start()
    {
        InitDungeonAnimation();
    }

    private void Update()
    {

    }

    #region モーション
    /// <summary>
    /// Subscribes StopAnimation to all seven onFinished events; called once from Start, and a
    /// second call would add each handler again.
    /// </summary>
    void InitDungeonAnimation()
    {
        attackAnimeSlash.onFinished += StopAnimation;
        attackAnimeStab.onFinished += StopAnimation;
        attackAnimeBlow.onFinished += StopAnimation;
        attackAnimeMagic.onFinished += StopAnimation;
        attackAnimeIce.onFinished += StopAnimation;
        attackAnimeFire.onFinished += StopAnimation;
        attackAnimeThunder.onFinished += StopAnimation;
    }

    //モーション終了
    void StopAnimation()
    {
        attackAnimeSlash.HideAnimationObject();

    }

    /// <summary>
    /// モーションを再生する
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public float ShowAttackAnimation(CardStatus.Effect type)
    {
        float waitSecond = 0;

        SpriteAnimation target = null;
        switch (type)
        {
            case CardStatus.Effect.Slash:
                target = attackAnimeSlash;
                break;
            case CardStatus.Effect.Stab: target = attackAnimeStab;
                break;
            case CardStatus.Effect.Blow: target = attackAnimeBlow;
                break;
            case CardStatus.Effect.Spell: target = attackAnimeMagic;
                break;
            case CardStatus.Effect.Heal:
                break;
            case CardStatus.Effect.Guard:
                break;
            default:
                break;
        }

        if (target)
        {
            target.PlayAnimation();
            waitSecond = target.GetAnimationSecond();
        }

        return waitSecond;
    }
    #endregion

    #region 呪文に関するメソッド

    /// <summary>
    /// スキルが使用可能か調べます
    /// true：使用できる　false：使用できない
    /// </summary>
    public bool SkillCheck()
    {
        // 使用不可フラグを立てる
        _CardManager.ResetSkillDisableFlag();
        Entity_SkillData.Param skillData = _CardManager.GetSkillData();
        bool isEnable = skillData != null;
        if (skillData != null)
        {
            UnityEngine.Debug.Log("発動可能スキル：" + skillData.Name);
            try
            {
                _CardManager.ShowSkill((CardStatus.Effect)skillData.EffectType);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
        else
        {
            _CardManager.HideSkill();
        }
        BattleButton_L.GetComponent<UnityEngine.UI.Button>().interactable = isEnable;
        BattleButton_LText.color = isEnable ? Color.white : Color.gray;

        return isEnable;
    }
    #endregion

    /// <summary>
    /// Adds to Turn directly and redraws; UseItemBlindingStart goes through _MonsterData.AddTurn
    /// instead.
    /// </summary>
    public void AddMonsterTurn(int turn)
    {
        _MonsterData.Turn += turn;
        UpdateMonsterTurn();
    }


    /***********************************敵の行動*************************************/
    #region 敵の行動
    public void SetMessage(string message)
    {
        _NormalEvent.SetMessage(message);
    }


    //敵のターン 


    public IEnumerator EnemyAttack(bool isEscapeFailed = false)
    {
        yield return new WaitForSeconds(intervalPlayerTurnMsg);

        string msg1 = string.Empty;
        string msg2 = string.Empty;

        string playerName = playerData.PlayerName;

        bool isEscape = false;
        bool isCardLevelDown = false;

        SoundManager.SE se = SoundManager.SE.MonsterAttack;

        // Reset here because the hit helpers only ever set it to true.
        isAvoidEnemyAttack = false;

        EquipLoad equipLoad = _PlayerStatus.equipLoad;

        //カード降格判定
        if (isHitPercent(_MonsterData.Actrate10))
        {
            msg1 = "{0}发出大声吼叫！";
            msg2 = "全部卡牌的等级都降低了！";
            se = SoundManager.SE.Monster_Cry;
            isCardLevelDown = true;
        }
        else if (isHitPercent(_MonsterData.Actrate09))
        { // 死亡呪い判定
            msg1 = "{0}发动了死亡诅咒！";
            se = SoundManager.SE.Monster_Curse;
            // Resisting equipment blocks the curse; this branch makes no dodge roll.
            if (equipLoad.IsResistCurse())
            {
                msg2 = GetResistMessage();
            }
            else if (playerData.SetCurse())
            {
                // SetCurse returning true shows the countdown and the flash; false shows the
                // already-cursed text below.
                msg2 = string.Format("{0}在{1}回合后应该就会死亡吧。", playerName, playerData.MaxTurnCurse);
                StartPlayerDamageAnimation();
            }
            else
            {
                msg2 = string.Format("然而，{0}已经受到了诅咒……", playerName);
            }
        }
        else if (isHitPercent(_MonsterData.Actrate08))
        { //出血判定
            msg1 = "{0}敏捷的砍了过来！";

            if (equipLoad.IsResistBleed())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                msg2 = EnemySpecialAttackToPlayer("{0}陷入了出血状态。");
                // The ailment is applied only when EnemySpecialAttackToPlayer did not record a
                // dodge.
                if (isAvoidEnemyAttack == false) playerData.SetBleed();
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.Avoid : SoundManager.SE.Monster_bleed;
        }
        else if (isHitPercent(_MonsterData.Actrate07))
        { // 石化判定
            msg1 = "{0}的双眼发出炫目的光芒！";

            if (equipLoad.IsResistStone())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                // On a hit the returned text is replaced in both branches below; only on a dodge
                // is the helper's dodge text kept.
                msg2 = EnemySpecialAttackToPlayer("dummy");
                if (isAvoidEnemyAttack == false)
                {
                    if (playerData.SetStone())
                    {
                        msg2 = string.Format("{0}在{1}回合后应该就会石化吧。", playerName, playerData.MaxTurnStone);
                        StartPlayerDamageAnimation();
                    }
                    else
                    {
                        msg2 = string.Format("然而，{0}已经陷入了石化状态……", playerName);
                    }
                }
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.Avoid : SoundManager.SE.Monster_Stone;
        }
        else if (isHitPercent(_MonsterData.Actrate06))
        { // 麻痺判定
            msg1 = "{0}用尖针刺了过来！";

            if (equipLoad.IsResistPalysis())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                msg2 = EnemySpecialAttackToPlayer("{0}陷入了麻痹状态。");
                if (isAvoidEnemyAttack == false) playerData.SetParalysis();
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.Avoid : SoundManager.SE.Monster_palaly;
        }
        else if (isHitPercent(_MonsterData.Actrate05))
        { // 毒判定
            msg1 = "{0}用毒牙咬了过来！";

            if (equipLoad.IsResistPoison())
            {
                msg2 = GetResistMessage();
            }
            else
            {
                msg2 = EnemySpecialAttackToPlayer("{0}陷入了猛毒状态。");
                if (isAvoidEnemyAttack == false) playerData.SetPoison();
            }
            se = isAvoidEnemyAttack ? SoundManager.SE.Avoid : SoundManager.SE.Monster_Poison;
        }
        else if (isHitPercent(_MonsterData.Actrate04))
        { // HP回復判定
            msg1 = "{0}咏唱了恢复魔法！";
            // Asks for Monstermag × 2 (mag 15 asks for 30); the message reports the value AddHp
            // returns.
            int recoverHp = _MonsterData.Monstermag * 2;
            recoverHp = _MonsterData.AddHp(recoverHp);
            msg2 = string.Format("{0}的HP恢复了{1}！", _MonsterData.MonsterName, recoverHp);
            se = SoundManager.SE.HpRecoverry;
        }
        else if (isHitPercent(_MonsterData.Actrate03))
        { // 魔法判定
            msg1 = "{0}咏唱了魔法！";
            // Magic uses Monstermag against a quarter of the player's MagTotal: mag 40 against
            // MagTotal 40 deals 40 − 10 = 30.
            msg2 = EnemyAttackToPlayer(_MonsterData.Monstermag, _PlayerStatus.MagTotal / 4);
            se = isAvoidEnemyAttack ? SoundManager.SE.Avoid : SoundManager.SE.Monster_Magic;
        }
        else if (isHitPercent(_MonsterData.Actrate02))
        { // 必殺判定
            msg1 = "{0}发动了猛烈一击！";
            // Subtracts only a quarter of DefTotal, against half for a normal attack: atk 30 with
            // DefTotal 20 deals 25 here and 20 in the fallback.
            msg2 = EnemyAttackToPlayer(_MonsterData.Monsteratk, _PlayerStatus.DefTotal / 4);
            se = isAvoidEnemyAttack ? SoundManager.SE.Avoid : SoundManager.SE.Monster_Attack;
        }
        else if (isHitPercent(_MonsterData.Actrate01))
        { // 逃亡判定
            // The monster flees; after the messages the game returns to normal mode and no rewards
            // are given.
            msg1 = "{0}逃掉了！";
            isEscape = true;
            se = SoundManager.SE.FootStep;
        }
        else
        {
            // 通常攻撃
            msg1 = "{0}发动了攻击！";
            msg2 = EnemyAttackToPlayer(_MonsterData.Monsteratk, _PlayerStatus.DefTotal / 2);
            se = isAvoidEnemyAttack ? SoundManager.SE.Avoid : SoundManager.SE.Monster_Attack;
        }

        soundManager.PlaySE(se);
        SetMessage(string.Format(msg1, _MonsterData.MonsterName));

        yield return new WaitForSeconds(intervalEnemyAttackPre);

        // The card level drop plays after the first pause so it lines up with the second message.
        if (isCardLevelDown)
        {
            // カードレベルを1段階まで下げる演出
            _CardManager.LevelDown(1);
        }

        SetMessage(msg2);
        UpdateMonsterHpGauge();
        _PlayerStatus.ShowStatus(false);

        yield return new WaitForSeconds(intervalEnemyAttackAfter);

        // The player's turn count advances for every monster action, including the one after a
        // failed escape.
        playerData.AddTurn();

        if (isEscape)
        {
            _NormalEvent.GetNormalMode();
        }
        else
        {
            // After a failed escape the counter drops by one; after a regular monster action it is
            // reset.
            if (isEscapeFailed)
            {
                _MonsterData.MinusTurn(1);
            }
            else
            {
                _MonsterData.ResetTurn();
            }
            UpdateMonsterTurn();
            playerData.UpdateSkillParamByTurn();
            _MonsterData.UpdateSkillParamByTurn();
            AddTurnAfter();
        }
    }

    string GetResistMessage()
    {
        return string.Format("然而，对{0}没有任何效果！", playerData.PlayerName);
    }
    /// <summary>
    /// 戦闘BGMを必要に応じて変更する
    /// </summary>
    public void SetBGM()
    {
        SoundManager.BGM bgm = IsBossBattle() ? SoundManager.BGM.BossBattle : SoundManager.BGM.NormalBattle;
        if (GetBossNumber() == 7)
        { // 二週目ラスボスのみ特別BGMを使用する
            bgm = SoundManager.BGM.LastBossBattle;
        }

        soundManager.PlayBGM(bgm, false);
    }
    /// <summary>
    /// プレイヤーのターンを開始する
    /// </summary>
    public void StartPlayerTurn(float wait)
    {
        StartCoroutine(ShowPlayerTurnMessage(wait));
    }
    /// <summary>
    /// Starts a player turn after wait seconds: refreshes the skill offer, rolls paralysis, ticks
    /// status effects unless the skip flag is set, and may end in game over. A paralysed player
    /// sees the message, waits wait again and goes through AddTurn(1). Otherwise battle and player
    /// data are saved and input and cards are enabled; RestoreBattleStatus resumes through this
    /// method.
    /// </summary>
    IEnumerator ShowPlayerTurnMessage(float wait)
    {

        yield return new WaitForSeconds(wait);

        SkillCheck();

        // ターンのメッセージ
        string msg = string.Format("{0}在观望。", _MonsterData.MonsterName);
        bool isParalysys = false;

        // 戦闘開始からの状態異常
        if (playerData.IsParalysis)
        {
            // 麻痺状態時の行動分岐
            // 確率行動
            if (UnityEngine.Random.Range(0, 100) < (int)(playerData.ParalysisPercent * 100))
            {
                // 行動不能メッセージ表示
                msg = string.Format("{0}的身体麻痹了无法行动！", playerData.PlayerName);
                // ParalysisPercent 0.3 becomes 30, so rolls 0-29 of 0-99 freeze the player, 30%.
                isParalysys = true;
                soundManager.PlaySE(SoundManager.SE.Monster_palaly);
            }
        }

        if (isFirstBadStatusSkip)
        { // スキル使用後の状態異常直後死亡判定のスキップフラグ発動中→状態異常のスキップと死亡フラグをOFFにする
            isFirstBadStatusSkip = false;
        }
        else
        {
            // スキップフラグがオフの時は通常処理
            msg = CheckBadStatusAndGetMessage(msg);
            if (playerData.IsDead())
            {
                // 状態異常死亡
                SetMessage(msg);
                _PlayerStatus.ShowStatus(false);
                // Status damage killed the player; game over with no delay, and the coroutine
                // stops before input is enabled.
                _NormalEvent.DelayGameOver(0);
                yield break;
            }
        }

        bool isInTutorial = IsInTutorial(); // チュートリアル中、ターンのメッセージを表示しないようにする。
        if (!isInTutorial)
        {
            SetMessage(msg);
        }

        if (isParalysys)
        {
            // 行動不能
            yield return new WaitForSeconds(wait);
            AddTurn(1); // 行動不能→最初のカード選択画面へ（プレイヤーのターンへ戻る）
            yield break;
        }

        _PlayerStatus.ShowStatus(true);
        // Saved at each playable turn after the death checks, so reloading resumes at a living
        // player's turn.
        Save();
        playerData.Save(true);

        _NormalEvent.EnableInput(false);
        _CardManager.SetEnableCard(true);
        if (isInTutorial)
        {
            _NormalEvent._TutorialController.EnableInput();
        }

    }

    /// <summary>
    /// AvoidRate works as a percent: 15 dodges on rolls 0-14, 15%; 0 never dodges, 100 or more
    /// always does.
    /// </summary>
    bool IsAvoidMonsterAttack()
    {
        return UnityEngine.Random.Range(0, 100) < _PlayerStatus.AvoidRate;
    }

    /// <summary>
    /// モンスターの特殊攻撃時の回避判定を行い、メッセージを返す
    /// </summary>
    public string EnemySpecialAttackToPlayer(string msgFormat)
    {
        // 回避判定
        if (IsAvoidMonsterAttack())
        {
            isAvoidEnemyAttack = true;
            msgFormat = "{0}闪过了攻击！";
        }
        else
        {
            // 攻撃演出】
            StartPlayerDamageAnimation();
        }
        return string.Format(msgFormat, playerData.PlayerName);
    }
    // 変わす可能性あり
    string EnemyAttackToPlayer(int atk, int def, bool isDoubleDamage = false)
    {
        // 回避判定
        if (IsAvoidMonsterAttack() && !IsInTutorial())
        {
            isAvoidEnemyAttack = true;
            return string.Format("{0}闪过了攻击！", playerData.PlayerName);
        }
        else
        {
            // 攻撃演出
            StartPlayerDamageAnimation();
        }

        // ダメージ計算
        int damage = Mathf.Max(1, (int)(atk * (isDoubleDamage ? 1.5f : 1.0f)) - def);
        playerData.AddDamage(damage);
        return string.Format("{0}受到{1}伤害！", playerData.PlayerName, damage);
    }


    /// <summary>
    /// Percent check for EnemyAttack: 30 hits on 0-29 of 0-99; 0 or less never hits, 100 or more
    /// always hits.
    /// </summary>
    bool isHitPercent(int percent)
    {
        return UnityEngine.Random.Range(0, 100) < percent;
    }

    #endregion

    #region 演出

    public void StartPlayerDamageAnimation()
    {
        StartCoroutine(PlayerDamageAnimation(this.colorDamageFlash));
    }
    /// <summary>
    /// Returns flash time plus message pause, 2.0 s with the defaults, for callers to wait on.
    /// </summary>
    public float StartPlayerHealAnimation()
    {
        StartCoroutine(PlayerDamageAnimation(this.colorHealFlash));
        return intervalDamageFlash + intervalAfterFlashMessage;
    }
    public float StartPlayerGuardAnimation()
    {
        StartCoroutine(PlayerDamageAnimation(this.colorGuadAnimation));
        return intervalDamageFlash + intervalAfterFlashMessage;
    }
    /// <summary>
    /// Blinks the touch-cancel panel: even steps show color, odd steps clear, 20 steps of 0.05 s
    /// with the defaults, ending clear. Overlapping calls run side by side on the same Image, and
    /// the last step to run sets its color.
    /// </summary>
    IEnumerator PlayerDamageAnimation(Color color)
    {
        int count = countDamageFlash * 2;
        float interval = intervalDamageFlash / count;
        Image image = _NormalEvent.ToutchCancelPanel.GetComponent<Image>();
        for (int i = 0; i < count; i++)
        {
            image.color = i % 2 == 0 ? color : Color.clear;
            yield return new WaitForSeconds(interval);
        }
        image.color = Color.clear;
    }

    #endregion


    #region アイテム使用
    /// <summary>
    /// 足止めの札を使用後の行動
    /// </summary>
    public void UseItemBlinding(ItemData itemData, string msg1)
    {
        StartCoroutine(UseItemBlindingStart(itemData, msg1));
    }
    /// <summary>
    /// Shows the item text and a flash, then adds turns to the monster's counter; EffectVolume 0 or
    /// less falls back to 3. Ends with AddTurn(1), which calls MinusTurn(1) on that same counter
    /// before AddTurnAfter.
    /// </summary>
    IEnumerator UseItemBlindingStart(ItemData itemData, string msg1)
    {
        SetMessage(msg1 + "\n" + itemData.ItemComment2);
        StartCoroutine(PlayerDamageAnimation(colorBindingFlash));

        yield return new WaitForSeconds(intervalEnemyAttackPre);


        int turn = itemData.EffectVolume > 0 ? itemData.EffectVolume : 3;
        _MonsterData.AddTurn(turn);
        UpdateMonsterTurn();
        // エフェクト（文字を増やしてみる）
        SetMessage(string.Format("{0}的剩余回合数增加了{1}！", _MonsterData.MonsterName, turn));

        yield return new WaitForSeconds(intervalEnemyAttackAfter);

        //ターン経過
        AddTurn(1);
    }

    /// <summary>
    /// 攻撃効果アイテム
    /// </summary>
    public void UseItemDamage(ItemData itemData, string msg1)
    {
        StartCoroutine(UseItemDamageStart(itemData, msg1));
    }
    /// <summary>
    /// Plays an element animation picked from ItemAtt (Fire, Water and Dragon map to fire, ice and
    /// thunder; any other value uses the ice animation with the generic item sound), waits its
    /// length, then deals EffectVolume damage and ends the turn with AddTurn(1).
    /// </summary>
    IEnumerator UseItemDamageStart(ItemData itemData, string msg1)
    {
        // すぐにメッセージを出して、演出にかかる時間だけ待つ
        SetMessage(msg1 + "\n" + itemData.ItemComment2);

        yield return new WaitForSeconds(intervalEnemyAttackPre);

        // 演出開始
        SpriteAnimation anime = attackAnimeIce;
        EquipData.AttributeType animeType = (EquipData.AttributeType)itemData.ItemAtt;//その他の攻撃

        SoundManager.SE se = SoundManager.SE.AttackItem;

        switch (animeType)
        {
            case EquipData.AttributeType.Fire:
                anime = attackAnimeFire;
                se = SoundManager.SE.Magic_Flame;
                break;
            case EquipData.AttributeType.Water:
                anime = attackAnimeIce;
                se = SoundManager.SE.Magic_Ice;
                break;
            case EquipData.AttributeType.Dragon:
                anime = attackAnimeThunder;
                se = SoundManager.SE.Magic_Thunder;
                break;
            default:
                break;
        }
        anime.PlayAnimation();
        soundManager.PlaySE(se);
        yield return new WaitForSeconds(anime.GetAnimationSecond());

        // 属性が一致する場合はAttackWeaponPlusRateだけ強化

        float powerUpRate = 1;
        // MonsterAtt 0 is excluded, so attribute 0 never earns the bonus even when both sides are
        // 0.
        if (_MonsterData.MonsterAtt != 0 && itemData.ItemAtt == _MonsterData.MonsterAtt)
        {
            // 属性攻撃の場合
            powerUpRate = AttackWeaponPlusRate;
        }
        Debug.Log("powerUpRate:" + powerUpRate);
        int damage = (int)(itemData.EffectVolume * powerUpRate);
        SetMessage(string.Format("给{0}造成了{1}伤害！", _MonsterData.MonsterName, damage));

        _MonsterData.AddDamage(damage);
        UpdateMonsterHpGauge();

        yield return new WaitForSeconds(intervalEnemyAttackAfter);
        AddTurn(1);
    }

    /// <summary>
    /// 逃走付与アイテム
    /// </summary>
    public void UseItemEscape(ItemData itemData, string msg1)
    {
        StartCoroutine(UseItemEscapeStart(itemData, msg1));
    }
    /// <summary>
    /// Forced escape unless this is a boss fight; there BattleEscape takes the failure path and the
    /// monster attacks.
    /// </summary>
    IEnumerator UseItemEscapeStart(ItemData itemData, string msg1)
    {
        SetMessage(msg1 + "\n" + itemData.ItemComment2);
        StartCoroutine(PlayerDamageAnimation(colorEscapeFlash));

        yield return new WaitForSeconds(intervalEnemyAttackPre);

        BattleEscape(IsBossBattle() == false);
    }
    #endregion



    #region 変数保存

    /// <summary>
    /// Stores only the battle flag, through Lib.GetIntValueByBool, and needs no instance.
    /// </summary>
    public static void SaveBattleFlag(bool isInBattle)
    {
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_IN_BATTLE, Lib.GetIntValueByBool(isInBattle));
    }
    /// <summary>
    /// Writes IsInBattle, every monster field and the master id; with no monster only the flag and
    /// -1 are written, so earlier monster keys are left in place but Load ignores them because the
    /// id is -1.
    /// </summary>
    public void Save()
    {
        SaveBattleFlag(IsInBattle);

        int orgMonsterDataId = -1;

        if(_MonsterData !=null)
        {

            PreviewLabs.PlayerPrefs.SetString(KEY_MONSTERNAME, _MonsterData.MonsterName);
            PreviewLabs.PlayerPrefs.SetString(KEY_IMAGENAME, _MonsterData.Imagename);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERATT, _MonsterData.MonsterAtt);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERATE, _MonsterData.Monsterate);
            PreviewLabs.PlayerPrefs.SetInt(KEY_TURN, _MonsterData.Turn);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERHP, _MonsterData.Monsterhp);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERMAXHP, _MonsterData.Monstermaxhp);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERATK, _MonsterData.Monsteratk);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERDEF, _MonsterData.Monsterdef);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERMAG, _MonsterData.Monstermag);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERAGI, _MonsterData.Monsteragi);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE01, _MonsterData.Actrate01);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE02, _MonsterData.Actrate02);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE03, _MonsterData.Actrate03);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE04, _MonsterData.Actrate04);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE05, _MonsterData.Actrate05);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE06, _MonsterData.Actrate06);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE07, _MonsterData.Actrate07);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE08, _MonsterData.Actrate08);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE09, _MonsterData.Actrate09);
            PreviewLabs.PlayerPrefs.SetInt(KEY_ACTRATE10, _MonsterData.Actrate10);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERGOLD, _MonsterData.Monstergold);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTEREXP, _MonsterData.Monsterexp);
            PreviewLabs.PlayerPrefs.SetInt(KEY_MONSTERDROP, _MonsterData.Monsterdrop);
            PreviewLabs.PlayerPrefs.SetInt(KEY_DROPRATE, _MonsterData.Droprate);
            // playerData.Saveの後に実行する
            PreviewLabs.PlayerPrefs.SetFloat(KEY_DOWNDEFPERCENT, _MonsterData.DownDefPercent);

            // The master id lets Load rebuild the object from master data before overlaying the
            // saved fields.
            orgMonsterDataId = _MonsterData.orgMonsterData.Monsterid;
        }
        PreviewLabs.PlayerPrefs.SetInt(KEY_ORGMONSTERDATAID, orgMonsterDataId);
    }
    /// <summary>
    /// Reads the same keys from UnityEngine.PlayerPrefs instead of the PreviewLabs store; Load
    /// calls it only when the PreviewLabs store lacks the battle flag key and then calls Save, so
    /// later loads take the main path.
    /// </summary>
    void LoadOldData()
    {
        IsInBattle = Lib.IsFlagByInt(PlayerPrefs.GetInt(KEY_IS_IN_BATTLE, 0));
        int orgMonsterDataId = PlayerPrefs.GetInt(KEY_ORGMONSTERDATAID, -1);
        if (orgMonsterDataId > -1)
        {
            MonsterData orgMonsterData = _MonsterStatus.GetMonsterData(orgMonsterDataId);
            _MonsterData = new MonsterData(orgMonsterData);
            _MonsterData.orgMonsterData = orgMonsterData;
            _MonsterData.MonsterName = PlayerPrefs.GetString(KEY_MONSTERNAME, string.Empty);
            _MonsterData.Imagename = PlayerPrefs.GetString(KEY_IMAGENAME, string.Empty);
            _MonsterData.MonsterAtt = PlayerPrefs.GetInt(KEY_MONSTERATT, 0);
            _MonsterData.Monsterate = PlayerPrefs.GetInt(KEY_MONSTERATE, 0);
            _MonsterData.Turn = PlayerPrefs.GetInt(KEY_TURN, 0);
            _MonsterData.Monsterhp = PlayerPrefs.GetInt(KEY_MONSTERHP, 0);
            _MonsterData.Monstermaxhp = PlayerPrefs.GetInt(KEY_MONSTERMAXHP, 0);
            _MonsterData.Monsteratk = PlayerPrefs.GetInt(KEY_MONSTERATK, 0);
            _MonsterData.Monsterdef = PlayerPrefs.GetInt(KEY_MONSTERDEF, 0);
            _MonsterData.Monstermag = PlayerPrefs.GetInt(KEY_MONSTERMAG, 0);
            _MonsterData.Monsteragi = PlayerPrefs.GetInt(KEY_MONSTERAGI, 0);
            _MonsterData.Actrate01 = PlayerPrefs.GetInt(KEY_ACTRATE01, 0);
            _MonsterData.Actrate02 = PlayerPrefs.GetInt(KEY_ACTRATE02, 0);
            _MonsterData.Actrate03 = PlayerPrefs.GetInt(KEY_ACTRATE03, 0);
            _MonsterData.Actrate04 = PlayerPrefs.GetInt(KEY_ACTRATE04, 0);
            _MonsterData.Actrate05 = PlayerPrefs.GetInt(KEY_ACTRATE05, 0);
            _MonsterData.Actrate06 = PlayerPrefs.GetInt(KEY_ACTRATE06, 0);
            _MonsterData.Actrate07 = PlayerPrefs.GetInt(KEY_ACTRATE07, 0);
            _MonsterData.Actrate08 = PlayerPrefs.GetInt(KEY_ACTRATE08, 0);
            _MonsterData.Actrate09 = PlayerPrefs.GetInt(KEY_ACTRATE09, 0);
            _MonsterData.Actrate10 = PlayerPrefs.GetInt(KEY_ACTRATE10, 0);
            _MonsterData.Monstergold = PlayerPrefs.GetInt(KEY_MONSTERGOLD, 0);
            _MonsterData.Monsterexp = PlayerPrefs.GetInt(KEY_MONSTEREXP, 0);
            _MonsterData.Monsterdrop = PlayerPrefs.GetInt(KEY_MONSTERDROP, 0);
            _MonsterData.Droprate = PlayerPrefs.GetInt(KEY_DROPRATE, 0);
            // playerData.Loadの後に実行する
            _MonsterData.DownDefPercent = PlayerPrefs.GetFloat(KEY_DOWNDEFPERCENT, 0);
        }
    }
    /// <summary>
    /// Rebuilds _MonsterData from the master entry and overwrites each saved field, so saved HP,
    /// turn and stats win over master values; a missing key falls back to 0 or an empty string.
    /// </summary>
    public void Load()
    {
        // 旧データ対応
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_IS_IN_BATTLE))
        {
            LoadOldData();
            Save();
            return;
        }

        IsInBattle = Lib.IsFlagByInt(PreviewLabs.PlayerPrefs.GetInt(KEY_IS_IN_BATTLE, 0));
        int orgMonsterDataId = PreviewLabs.PlayerPrefs.GetInt(KEY_ORGMONSTERDATAID, -1);
        if (orgMonsterDataId > -1)
        {
            MonsterData orgMonsterData = _MonsterStatus.GetMonsterData(orgMonsterDataId);
            _MonsterData = new MonsterData(orgMonsterData);
            // Assigned explicitly because Save reads orgMonsterData.Monsterid.
            _MonsterData.orgMonsterData = orgMonsterData;
            _MonsterData.MonsterName = PreviewLabs.PlayerPrefs.GetString(KEY_MONSTERNAME, string.Empty);
            _MonsterData.Imagename = PreviewLabs.PlayerPrefs.GetString(KEY_IMAGENAME, string.Empty);
            _MonsterData.MonsterAtt = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERATT, 0);
            _MonsterData.Monsterate = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERATE, 0);
            _MonsterData.Turn = PreviewLabs.PlayerPrefs.GetInt(KEY_TURN, 0);
            _MonsterData.Monsterhp = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERHP, 0);
            _MonsterData.Monstermaxhp = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERMAXHP, 0);
            _MonsterData.Monsteratk = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERATK, 0);
            _MonsterData.Monsterdef = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERDEF, 0);
            _MonsterData.Monstermag = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERMAG, 0);
            _MonsterData.Monsteragi = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERAGI, 0);
            _MonsterData.Actrate01 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE01, 0);
            _MonsterData.Actrate02 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE02, 0);
            _MonsterData.Actrate03 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE03, 0);
            _MonsterData.Actrate04 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE04, 0);
            _MonsterData.Actrate05 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE05, 0);
            _MonsterData.Actrate06 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE06, 0);
            _MonsterData.Actrate07 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE07, 0);
            _MonsterData.Actrate08 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE08, 0);
            _MonsterData.Actrate09 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE09, 0);
            _MonsterData.Actrate10 = PreviewLabs.PlayerPrefs.GetInt(KEY_ACTRATE10, 0);
            _MonsterData.Monstergold = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERGOLD, 0);
            _MonsterData.Monsterexp = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTEREXP, 0);
            _MonsterData.Monsterdrop = PreviewLabs.PlayerPrefs.GetInt(KEY_MONSTERDROP, 0);
            _MonsterData.Droprate = PreviewLabs.PlayerPrefs.GetInt(KEY_DROPRATE, 0);
            // playerData.Loadの後に実行する
            _MonsterData.DownDefPercent = PreviewLabs.PlayerPrefs.GetFloat(KEY_DOWNDEFPERCENT, 0);
        }

    }

    /// <summary>
    /// 戦闘中のデータを復旧する
    /// </summary>
    public void RestoreBattleStatus()
    {
        SetBGM(); // BGM変更（ボスBGMの場合があるので変更する）

        _CardManager.ShowCardScreen(false, true);

        _NormalEvent.DeleteNormalImage(); // 通常イベントの表示、入力を止める
        ShowBattleImage(); // バトル画像を表示

        _NormalEvent.SetBackGround(playerData.StageNumber, GetBossNumber()); // 背景を変更

        if (playerData.StageNumber == 6 && GetBossNumber() == 5)
        {
            // ラスボス戦1の場合は実行せず、ラスボス戦1のストーリークリア時に実行する
            // この状況で復旧してくることはないはず。
            SetMonsterImage(true, true); // ラスボス戦1では最終位置にする
        }
        SetMessage(string.Format("{0}出现了！", _MonsterData.MonsterName));

        if (playerData.IsDead())
        {
            // 戦闘復旧時初期HP0は死亡判定
            _NormalEvent.GameOver();
            return;
        }

        ResetFirstBadStatusSkipFlag(); // スキル使用後の状態異常直後死亡判定のスキップフラグをONにする
        _NormalEvent.SkippedFirstNormalEventFlag(); // ごみノーマルイベントを読み込まないように、一回目のノーマルイベントスキップフラグをONにする

        StartPlayerTurn(intervalPlayerTurnMsg);
    }

    // 現在のメーターから、現在の階層の半分のメーターより小さいことを調べる
    int GetStageHalfMeter()
    {
        // Integer division: a length of 41 gives 20, so isStageHalfBefore is true for meters 0-19
        // and picks the first normal-monster block.
        return _StageDataStatus.GetData(playerData.StageNumber).Length / 2;
    }
    bool isStageHalfBefore()
    {
        return GetStageHalfMeter() > playerData.MeterCount;
    }

    /// <summary>
    /// 状態異常の変化と改変を行い、表示するメッセージを取得する
    /// </summary>
    /// <param name="msg"></param>
    /// <returns></returns>
    public string CheckBadStatusAndGetMessage(string msg)
    {
        // ターン経過時の状態異常と継続ダメージ処理
        if (playerData.isBadStatusForTurnDamage())
        {
            float wait = 0;
            // 状態異常の変更、連続ダメージの取得
            playerData.ChangeStatusByTurn();
            _PlayerStatus.ShowStatus(false);
            // 死亡判定
            if (playerData.IsCurseDead())
            {
                // 死亡判定（死亡判定のスキップフラグONの状態でやられて、状態異常判定のくそでかダメージで死亡した場合）
                playerData.AddDamage(playerData.PlayerHp);
                msg = string.Format("受到死亡诅咒，最终死掉了……");
                return msg;
            }
            else if (playerData.IsStoneDead())
            {
                // 死亡判定（死亡判定のスキップフラグONの状態でやられて、状態異常判定のくそでかダメージで死亡した場合）
                playerData.AddDamage(playerData.PlayerHp);
                msg = string.Format("最终最终完全石化并死掉了……");
                return msg;
            }

            // ターン経過時の状態異常のダメージメッセージ表示
            string msgDamage = string.Empty;
            if (playerData.IsPoison)
            {
                msgDamage = AddDamageMessage(msgDamage, "猛毒", (int)(playerData.PlayerMaxHp * playerData.PoisonDamagePercent));
            }
            if (playerData.IsBleed)
            {
                msgDamage = AddDamageMessage(msgDamage, "出血", Mathf.Max(1, (int)(playerData.PlayerHp * playerData.BleedDamagePercent)));
            }

            // ターン経過中の死亡判定は後でやる

            if (msgDamage.Length > 0)
            {
                msg += Lib.GetStringWithColorTag(msgDamage, colorDamageBadStatus);
            }
        }
        return msg;
    }

    // ボス戦ならノーマルイベントでの画像の位置をずらす
    void SetMonsterImage(bool isLastBoss = false, bool isMoveEnd = false)
    {
        RectTransform rtmon = Monster.GetComponent<RectTransform>();
        if (isLastBoss)
        {
            rtmon.localScale = new Vector3(8, 8, 1);

            float posy = isMoveEnd ? BossMonsterPosYEnd : BossMonsterPosYStart;
            rtmon.anchoredPosition = new Vector2(2, posy);
        }
        else
        {
            rtmon.localScale = new Vector3(4, 4, 1);
            rtmon.anchoredPosition = new Vector2(2, MonsterPosY);
        }
    }

    /// <summary>
    /// Starts at the top position and lowers the image one unit per yield, clamped so the last step
    /// lands exactly on BossMonsterPosYEnd, which ends the loop; a start at or below the end snaps
    /// to the end in one pass.
    /// </summary>
    IEnumerator LastBossImageAnimation()
    {
        SetMonsterImage(true);
        // モンスターの位置を変更する
        RectTransform rtmon = Monster.GetComponent<RectTransform>();

        Vector2 pos = rtmon.anchoredPosition;
        float plus = -1;
        do
        {
            pos.y = Mathf.Max(pos.y + plus, BossMonsterPosYEnd);
            rtmon.anchoredPosition = pos;
            yield return new WaitForSeconds(0);

        } while (pos.y > BossMonsterPosYEnd);
    }

    /// <summary>
    /// The intro runs alongside the descent animation; the player turn starts only after the last
    /// message.
    /// </summary>
    void PlayMessageLastBoss1Pre()
    {
        // ラスボス登場時メッセージ
        string[] messages = new string[]
        {
            "魔王希克\n「拥有不死之身者啊，我一直在等你！」",
            "「你似乎成长了不少，就让我亲自确认一下，你到底变强了多少吧！」",
            "「来吧，用尽一切手段攻击我吧！」",
        };
        PlayBattleMessage(messages, () =>
        {
            StartPlayerTurn(intervalBattleStartWait);
        });
        // モンスターを暴れさせる
        StartCoroutine(LastBossImageAnimation());
    }
    /// <summary>
    /// The player name is inserted when the array is built; BattleWin runs only after the final
    /// message.
    /// </summary>
    void PlayMessageLastBoss1After()
    {
        // ラスボスを倒したときのメッセージ
        string[] messages = new string[]
        {
            "魔王希克\n「……我输了……」",
            "「真是了不起，我的孩子"+playerData.PlayerName+"啊……」",
            "「也难怪你会吃惊……毕竟是数百年前的事情了……想必你没有留下记忆……」",
            "「而且……你出生后不久……我们就被消灭了……」",
            "「被那个明明是我的心腹却背叛了我……自称勇者的男人消灭了……」",
            "「你已经明白了吧……没错……那位勇者的名字就是……」",
            "「巴托斯！现在的国王……」",
            "「那家伙……夺取自己孩子的身体反复返老还童……以此获得永生……」",
            "「必须打倒巴托斯……这个世界才会恢复光明……」",
            "「去吧……勇敢地……前往黑暗深处……」",
            "「获得……真正的……自由吧……」",
        };
        PlayBattleMessage(messages, () =>
        {
            StartCoroutine(BattleWin());
        });
    }
    void PlayMessageLastBoss2Pre()
    {
        // ラスボス登場時メッセージ
        string[] messages = new string[]
        {
            "国王巴托斯\n「你怎么会在这里？你是怎么离开那地方的……？」",
            "「……我懂了！你打倒了魔王希克吧？做得好……容我向你道谢。」",
            "「这样吧，我来给你些奖赏，赐予你最想要的东西。」",
            "「你最想要的东西……想必是……世间常理……」",
            "「也就是有限的生命——死亡吧？」",
            "「好吧！我会亲手令你灰飞烟灭。」",
            "「你们一家人就在另一个世界好好生活吧！」",
        };
        PlayBattleMessage(messages, () =>
        {
            StartPlayerTurn(intervalBattleStartWait);
        });
    }
    void PlayMessageLastBoss3Pre()
    {
        // ラスボス登場時メッセージ
        string[] messages = new string[]
        {
            "恶灵・巴托斯\n「真没想到我会再次现出这种丑陋的姿态……」",
            "「你……不可原谅……我要把你吃掉」" };
        PlayBattleMessage(messages, () =>
        {
            StartPlayerTurn(intervalBattleStartWait);
        });
    }
    void PlayMessageLastBoss3After()
    {
        // ラスボスを倒したときのメッセージ
        string[] messages = new string[]
        {
            "恶灵・巴托斯\n「怎么可能……身为勇者后代的我，竟然输给了肮脏血统的继承人……」",
            "恶灵・巴托斯\n「啊啊……终于……我可以死去了……」",

        };
        PlayBattleMessage(messages, () =>
        {
            StartCoroutine(BattleWin());
        });
    }
    /// <summary>
    /// Shows the messages one at a time and runs action after the last; the story sequences rely on
    /// it for their next step.
    /// </summary>
    public void PlayBattleMessage(string[] listMessage, Action action)
    {
        StartCoroutine(StartPlayBattleMessage(listMessage, action));
    }
    /// <summary>
    /// The option button is off during the sequence and back on before action runs. Each message
    /// ignores input for 0.5 s: isPushNext is cleared after that delay, so a press during it is
    /// dropped. An empty array runs action right after setup.
    /// </summary>
    IEnumerator StartPlayBattleMessage(string[] listMessage, Action action)
    {
        _NormalEvent.ButtonScreen.SetActive(true);
        _NormalEvent.EnableOptionButton(false);
        ButtonNextMessage.SetActive(true);
        textButtonNextMessage.text = "继续";
        float intervalNoInput = 0.5f;


        foreach (string msg in listMessage)
        {
            SetMessage(msg);
            yield return new WaitForSeconds(intervalNoInput);
            isPushNext = false;
            yield return new WaitUntil(() => isPushNext);
        }
        ButtonNextMessage.SetActive(false);
        _NormalEvent.ButtonScreen.SetActive(false);
        _NormalEvent.EnableOptionButton(true);
        action();
    }

    /// <summary>
    /// Sets the flag at any time, but it only advances a message while StartPlayBattleMessage is
    /// waiting.
    /// </summary>
    public void OnClickNextMessage()
    {
        isPushNext = true;
    }

    #endregion

    /// <summary>
    /// Chained transition: music and screen fade out over intervalBossFade; while dark the text is
    /// cleared and the background set for the current boss slot; after intervalBossBlackOut the
    /// screen fades in and EventRaise starts the next event. Each step starts only from the
    /// previous callback.
    /// </summary>
    public void StartBossFade()
    {
        soundManager.FadeOutBGM(intervalBossFade);
        SceneFadeManager.GetInstance().FadeOut(intervalBossFade, () =>
        {
            _NormalEvent.MainText.text = string.Empty;
            _NormalEvent.SetBackGround(playerData.StageNumber, GetBossNumber()); // 背景を変更
            soundManager.WaitCallback(intervalBossBlackOut, () =>
            {
                SceneFadeManager.GetInstance().FadeIn(intervalBossFade, () =>
                {
                    _NormalEvent.EventRaise();
                });
            });

        });
    }

    bool IsInTutorial()
    {
        return _NormalEvent._TutorialController.IsInTutorial();
    }

    void TutorialPlay()
    {
        _NormalEvent._TutorialController.PlayNext();
    }

}
