/*
 * Runs the dungeon's walking loop: it moves the player a step, draws the next event by chained
 * chance and hands it to the battle, random, shop or treasure handler, or shows a no-event
 * message. Each drawn event is encoded as one index (category times 100 plus random sub-type).
 * That index is kept with PreviewLabs.PlayerPrefs so the same event is not drawn twice in a row,
 * except battles up to a cap or boss battles. AdvanceEvent steps forward and starts the stage's
 * dungeon animation, whose onFinished (wired in Start) calls EventRaise. GetNormalMode returns the
 * screen to walking after checking death, bad status, goal, last boss, warp and arena clear.
 * Messages are typed out by a coroutine that copies rich-text tags whole and appends the pending
 * closing tag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

//ノーマルイベント制御　ランダムにByゲームへ負荷
public class NormalEvent : MonoBehaviour
{
    public static string SceneTitle = "TitleScene";

    public UnityEngine.UI.Text MainText;

    public UnityEngine.UI.Text NormalButton_LText;
    public UnityEngine.UI.Text NormalButton_RText;

    public UnityEngine.UI.Text CancelButtonText;
    public GameObject NormalButton_L;
    public GameObject NormalButton_R;

    public GameObject ShopWindow;

    public GameObject SkillWindow;
    public GameObject ItemWindow;
    public GameObject EquipWindow;
    public GameObject StatusWindow;
    public GameObject StatusMessageWindow;
    public GameObject ItemMessageWindow;

    public GameObject ToutchCancelPanel;
    public GameObject ButtonScreen;
    public GameObject OptionButtonScreen;

    public GameObject CanvasUI;

    public TresureEvent _TresureEvent;
    public BattleEvent _BattleEvent;
    public ShopEvent _ShopEvent;
    public RandomEvent _RandomEvent;
    public PlayerStatus _PlayerStatus;

    public StageDataStatus _StageDataStatus;
    public GameOverWindowController _GameOverWindowController;
    public ClearWindowController _ClearWindowController;

    public TutorialController _TutorialController;

    /// <summary>
    /// Walking animations per stage; GetCurrentDungeonAnimation maps stages 8 to 10 to
    /// dugeonAnim08, and each one's onFinished triggers EventRaise.
    /// </summary>
    [SerializeField] private SpriteAnimation dugeonAnim01;
    [SerializeField] private SpriteAnimation dugeonAnim02;
    [SerializeField] private SpriteAnimation dugeonAnim03;
    [SerializeField] private SpriteAnimation dugeonAnim04;
    [SerializeField] private SpriteAnimation dugeonAnim05;
    [SerializeField] private SpriteAnimation dugeonAnim06;
    [SerializeField] private SpriteAnimation dugeonAnim07;
    [SerializeField] private SpriteAnimation dugeonAnim08; // ラスボス前、ボス、クリア
    [SerializeField] private SpriteAnimation warpAnimation;

    [SerializeField] private UnityEngine.UI.Image imageBackGround;

    [Header("是否允许连续发生相同事件（Debug用）")] [SerializeField]
    private bool isSameEventOk = false;

    private PlayerData playerData;
    private SoundManager soundManager;

    // Save Data
    private int oldEventIndex = 0;
    /// <summary>
    /// Counts consecutive draws of the same battle index; EventRaise sets it to 1 on a new battle,
    /// 0 on another new event, and raises it on an allowed repeat.
    /// </summary>
    private int battleContinuingCount = 0;

    /// <summary>
    /// Separates category from random sub-type in one int, e.g. Random (2) with a sub-type valued 3
    /// gives 203, which decodes back to 2 and 3; sub-type values must stay within 0 to 99 for this
    /// to hold.
    /// </summary>
    private const int NormalEventOffsetIndex = 100;

    /// <summary>
    /// The numeric values are stored in saved indexes, so their order must not change; None is 0,
    /// so index 0 decodes to None.
    /// </summary>
    enum EventType
    {
        None,
        Battle,
        Random,
        Shop,
        Treasure,
    }

    private const string KEY_OLD_EVENT_INDEX = "NormalEvent.oldEventIndex";
    private const string KEY_BATTLE_CONTINUING_COUNT = "NormalEvent.battleContinuingCount";

    /// <summary>
    /// Set when EventRaise hands the stage 6 boss 5 over to StartBossFade, so the next EventRaise
    /// for that boss goes on to normal dispatch instead of fading again.
    /// </summary>
    private bool isBossFadeExecute = false;
    private bool isFirstNormalEvent = true; // 初回はメッセージを更新しない
    /// <summary>
    /// Each StartTextEffect sets this at its start; an older effect that sees it after a wait
    /// writes its whole message and stops.
    /// </summary>
    private bool isStopStartTextEffect = false; // テキストエフェクトを中止するか

    /// <summary>
    /// Also the default for DelayGameOver when it is given 0.
    /// </summary>
    [SerializeField] private float intervalDeadByBadStatus = 2.5f;

    /// <summary>
    /// The three chances are checked in a chain, each only if the earlier ones fail; if each check
    /// succeeds with its given percent, 40/60/30 gives battle 40%, random 0.6×0.6 = 36%, shop
    /// 0.6×0.4×0.3 = 7.2% and treasure the remaining 16.8%.
    /// </summary>
    [Header("事件发生概率")] [SerializeField] private int percentBattle = 40;
    [SerializeField] private int percentRandom = 60;
    [SerializeField] private int percentShop = 30;

    [Header("什么也没发生的事件信息显示的时间")] [SerializeField]
    private float intervalNoEvent = 3f;

    /// <summary>
    /// A repeated non-boss battle is allowed only while battleContinuingCount is below this.
    /// </summary>
    [Header("可连续发生战斗的最大次数")] [SerializeField]
    private int MaxBattleContinuingCount = 3;

    [Header("传送时的效果时间")] [SerializeField]
    public float intervalWarpFade = 1.5f;

    [Header("文字效果：更新速度")] [SerializeField]
    private float intervalTextEffect = 0.015f;

    /// <summary>
    /// Characters added per wait in StartTextEffect; a whole tag counts as one step.
    /// </summary>
    [Header("文字效果：一次显示的文字数")] [SerializeField]
    public int textEffectCharNum = 2;

    /// <summary>
    /// Makes the next GetNormalMode skip the bad-status check.
    /// </summary>
    public void ResetFirstNormalEventFlag()
    {
        isFirstNormalEvent = true;
    }

    public void SkippedFirstNormalEventFlag()
    {
        isFirstNormalEvent = false;
    }


    /// <summary>
    /// Looks the object up by name on every call; returns null if no object has that name.
    /// </summary>
    public static NormalEvent GetInstance()
    {
        GameObject obj = GameObject.Find("GameEventManager");
        if (obj != null)
            return obj.GetComponent<NormalEvent>();
        return null;
    }


    /// <summary>
    /// Writes only to the PreviewLabs store; Load reads it back.
    /// </summary>
    private void Save()
    {
        PreviewLabs.PlayerPrefs.SetInt(KEY_OLD_EVENT_INDEX, oldEventIndex);
        PreviewLabs.PlayerPrefs.SetInt(KEY_BATTLE_CONTINUING_COUNT, battleContinuingCount);
    }

    // なるべく最新のInstanceから最初に処理すること
    private void Load()
    {
        // When the PreviewLabs store lacks the key, both values come from Unity's PlayerPrefs (0
        // if absent there too) and are saved at once, so later loads use the PreviewLabs store.
        if (!PreviewLabs.PlayerPrefs.HasKey(KEY_OLD_EVENT_INDEX))
        {
            // 前回のデータがない場合はデフォルトデータを読み込む。
            oldEventIndex = UnityEngine.PlayerPrefs.GetInt(KEY_OLD_EVENT_INDEX, 0);
            battleContinuingCount = UnityEngine.PlayerPrefs.GetInt(KEY_BATTLE_CONTINUING_COUNT, 0);
            Save();
        }
        else
        {
            oldEventIndex = PreviewLabs.PlayerPrefs.GetInt(KEY_OLD_EVENT_INDEX, 0);
            battleContinuingCount = PreviewLabs.PlayerPrefs.GetInt(KEY_BATTLE_CONTINUING_COUNT, 0);
        }
    }

    /// <summary>
    /// For example Shop (3) with Normal gives 300 plus Normal's value; non-random categories always
    /// pass Normal.
    /// </summary>
    private int GetEventIndex(EventType type, RandomEvent.EventType randomEventType)
    {
        // 大分類のタイプを統合した変数を生成
        return (int) type * NormalEventOffsetIndex + (int) randomEventType;
    }

    /// <summary>
    /// Drops the remainder, then divides: 203 becomes (203 - 3) / 100 = 2, which is Random.
    /// </summary>
    private EventType GetEventTypeByIndex(int index)
    {
        return (EventType) ((index - (index % NormalEventOffsetIndex)) / NormalEventOffsetIndex);
    }

    /// <summary>
    /// Only the Random category carries a real sub-type; any other category reports Normal.
    /// </summary>
    private RandomEvent.EventType GetRandomEventTypeByIndex(int index)
    {
        EventType type = GetEventTypeByIndex(index);
        if (type == EventType.Random)
            return (RandomEvent.EventType) (index % NormalEventOffsetIndex);

        return RandomEvent.EventType.Normal;
    }

    /// <summary>
    /// A boss battle forces the Battle category without rolling; otherwise the chained chances
    /// decide.
    /// </summary>
    private int GetSelectEventIndex()
    {
        EventType nextType = EventType.None;
        RandomEvent.EventType nextRandomEventType = RandomEvent.EventType.Normal;
        bool isBossBattle = _BattleEvent.IsBossBattle();
        if (isBossBattle || Probability.DetectFromPercent(percentBattle))
            nextType = EventType.Battle;
        else if (Probability.DetectFromPercent(percentRandom))
        {
            nextType = EventType.Random;
            // A sub-type is drawn only for Random, so other categories keep Normal in the index.
            nextRandomEventType = _RandomEvent.SelectEvent();
        }
        else if (Probability.DetectFromPercent(percentShop))
        {
            nextType = EventType.Shop;
        }
        else
        {
            nextType = EventType.Treasure;
        }

        return GetEventIndex(nextType, nextRandomEventType);
    }

    // ここから次へ進んだ際に未知のイベントが発生
    public void EventRaise()
    {
        // A draw that differs from the previous index is accepted; a repeat is accepted only as a
        // boss battle or a battle under the cap, and otherwise becomes the empty None event.
        bool isEnd = false;
        int resultIndex = 0;
        EventType resultType = EventType.None;
        RandomEvent.EventType resultRandomEventType = RandomEvent.EventType.Normal;
        bool isBossBattle = _BattleEvent.IsBossBattle();

        int drawCount = 0;
        do
        {
            resultIndex = GetSelectEventIndex();
            resultType = GetEventTypeByIndex(resultIndex);
            resultRandomEventType = GetRandomEventTypeByIndex(resultIndex);

            // 前回と異なるイベントなら抽選を終了
            if (resultIndex != oldEventIndex)
            {
                isEnd = true;
                // A battle that follows a different event starts the run at 1.
                battleContinuingCount = (resultType == EventType.Battle) ? 1 : 0;
            }
            else
            {
                // 前回と同じイベントでBossバトルならどうしても発生させる。

                // 前回と同じイベントでもイベント発生回数内のバトルは発生
                if (resultType == EventType.Battle)
                {
                    // With the cap at 3, one battle run allows the count 1 → 2 → 3; the fourth
                    // repeat in a row fails and yields None.
                    if (isBossBattle || battleContinuingCount < MaxBattleContinuingCount)
                    {
                        battleContinuingCount++;
                        isEnd = true;
                        // Skips the draw counter and ends the loop, since isEnd is already true.
                        continue;
                    }
                }

                // 前回と同じイベントかつバトルじゃないなら空のイベント
                resultType = EventType.None;
                // GetSelectEventIndex never yields None, so storing 0 makes the next draw always
                // differ and be accepted; empty events never come twice in a row.
                resultIndex = 0;
                isEnd = true;
            }

            drawCount++;
            if (drawCount > 10 && !isEnd)
            {
                isEnd = true;
            }
        } while (!isEnd);

        // The choice is saved before dispatch, so a reload still sees it as the previous event.
        oldEventIndex = resultIndex;
        Save();

        // Shows the boss background before the battle starts, using the boss number for the image.
        if (isBossBattle) // 次のフロアの背景を表示しておく
        {
            SetBackGround(playerData.StageNumber, _BattleEvent.GetBossNumber());
            // 全世界侵食ボスは背景変更演出があるので別進行する。
            if (playerData.StageNumber == 6 && _BattleEvent.GetBossNumber() == 5 && isBossFadeExecute == false)
            {
                isBossFadeExecute = true; // 背景変ボスステップ２を呼び出した時用のフラグ
                // Returns before images are cleared and before dispatch; StartBossFade takes over
                // from here.
                _BattleEvent.StartBossFade();
                return;
            }
        }

        isBossFadeExecute = false; // 見た目だけで背景変更ボスを呼び出したときように戻しておく

        // Clears every handler's image and the walk buttons so only the new event is shown.
        _BattleEvent.DeleteBattleImage();
        _TresureEvent.DeleteTresureImage();
        _RandomEvent.DeleteRandomImage();
        _ShopEvent.DeleteShopImage();
        DeleteNormalImage();

        ShopWindow.SetActive(false);
        ToutchCancelPanel.SetActive(false);

        switch (resultType)
        {
            case EventType.Battle:
                _BattleEvent.BattleEventRaise();
                break;

            case EventType.Random:
                _RandomEvent.RandomEventRaise(resultRandomEventType);
                break;

            case EventType.Shop:
                _ShopEvent.ShopEventRaise();
                break;

            case EventType.Treasure:
                _TresureEvent.TresureEventRaise();
                break;

            case EventType.None:
                // The stage's no-event message is shown with input blocked, then GetNormalMode
                // runs after intervalNoEvent seconds.
                DisableInput();
                NormalButton_L.SetActive(true);
                NormalButton_R.SetActive(true);
                SetMessage(_StageDataStatus.GetData(playerData.StageNumber).NoEventMessage);
                StartCoroutine(StartDeleyNormalMode(intervalNoEvent));
                break;
        }
    }

    // 全体連打対策
    public void GetNormalMode()
    {
        GetNormalMode(false);
    }

    /// <summary>
    /// The order of checks matters: death, then bad status (skipped on the first call), goal, last
    /// boss, warp, arena clear and arena auto-advance, each of which can end the call before the
    /// walk message is shown.
    /// </summary>
    public void GetNormalMode(bool isNoMessage = false)
    {
        soundManager.PlayBGM(SoundManager.BGM.Dungeon, false);

        CardManager.GetInstance().SetEnableCard(false);
        ToutchCancelPanel.SetActive(false);
        ButtonScreen.SetActive(false);

        _TresureEvent.DeleteTresureImage();
        _TresureEvent._eventType = TresureEvent.EventType.Normal;
        _RandomEvent.DeleteRandomImage();
        _BattleEvent.DeleteBattleImage();
        _ShopEvent.DeleteShopImage();

        // Checked before anything is saved, so a dead player's state is not written back as
        // walking.
        if (playerData.IsDead())
        {
            GameOver();
            return;
        }

        SetBackGround(playerData.StageNumber, _BattleEvent.GetBossNumber());
        _PlayerStatus.ShowMeter();

        // MeterCount 0 means the player stands at the stage start, which marks the stage as
        // opened.
        if (playerData.MeterCount == 0)
            playerData.SetStageOpenedFlag(playerData.StageNumber, true);

        // Leaving battle and saving both stores lets a reload take the walking path in
        // RestoreAllStatus.
        _BattleEvent.IsInBattle = false;
        playerData.ResetBattleParameter();
        _BattleEvent.Save();
        playerData.Save(true);

        string message = "黑暗仍然延续到更深处。";
        // Integer half: with Length 15 the midpoint message appears only when MeterCount is
        // exactly 7.
        if (_StageDataStatus.GetData(playerData.StageNumber).Length / 2 == playerData.MeterCount)
        {
            message = "已突破中间地带。";
        }

        playerData.SetMaxStageWalkLength(playerData.StageNumber, playerData.MeterCount);

        string buttonLText = "前进";
        string buttonRText = "传送";
        NormalButton_L.SetActive(true);
        NormalButton_R.SetActive(true);
        NormalButton_LText.text = buttonLText;
        NormalButton_RText.text = buttonRText;

        if (isFirstNormalEvent) // 最初のイベントのときは状態異常でゲームオーバにならない。
        {
            isFirstNormalEvent = false;
        }
        else
        {
            // The message passed in may come back changed by the bad-status check; if that kills
            // the player, the message stays on screen with input blocked for
            // intervalDeadByBadStatus before game over.
            message = _BattleEvent.CheckBadStatusAndGetMessage(message);

            _PlayerStatus.ShowStatus(false);
            if (playerData.IsDead())
            {
                SetMessage(message);
                DisableInput();
                DelayGameOver(intervalDeadByBadStatus);
                return;
            }
        }

        bool isWarpEffect = false;
        int stageNumber = playerData.StageNumber;
        // At a goal below stage 8, stages 1 to 5 are cleared and show the warp circle with the
        // left button relabelled, stage 6 only flags the warp effect, and stage 7 is cleared and
        // opens the clear window.
        if (isGoal() && stageNumber < 8)
        {
            if (stageNumber == 6)
            {
                isWarpEffect = true;
            }
            else
            {
                playerData.SetClearFlag(stageNumber, true);

                if (stageNumber < 6)
                {
                    message = "魔法阵散发出耀眼的光芒。\n这似乎是超越时空的光柱。";
                    buttonLText = "进入";
                    NormalButton_LText.text = buttonLText;

                    warpAnimation.ShowAnimationObject();
                    StartCoroutine(warpAnimation.StartAnimation());
                    // このときは話数カウントを増やさずメーターを進めない。					
                }
                else
                {
                    _ClearWindowController.ShowWindow();
                    return;
                }
            }
        }

        // Boss number 7 is handed to DestroyedLastBoss before the warp and arena checks.
        if (isClearLastBoss())
        {
            _BattleEvent.DestroyedLastBoss();
            return;
        }

        if (isWarpEffect) // 空中庭園のトラップは遭遇データを一つずらす(8」9で同じ敵遭遇を回避する)
        {
            // Stage 6's goal steps the meter once more and starts the boss fade instead of showing
            // a message.
            _PlayerStatus.CountUp();
            _BattleEvent.StartBossFade();
            return;
        }

        // Stage 9 and above at goal count as an arena clear.
        if (isClearArena())
        {
            _ClearWindowController.ShowWindow();
            return;
        }

        // アリーナ内の進行は前進のみ。
        if (playerData.IsInArena())
        {
            // In the arena the player only moves forward, so the next event is raised at once
            // without the walk message.
            _PlayerStatus.CountUp();
            EventRaise();
            return;
        }

        // The warp in AdvanceEvent passes true so its own arrival message is not replaced.
        if (!isNoMessage)
        {
            SetMessage(message);
        }
    }

    /// <summary>
    /// At a goal this warps to the next stage behind a fade instead of stepping; otherwise
    /// AdvanceEventAfter takes the step.
    /// </summary>
    public void AdvanceEvent()
    {
        Debug.Log("Called Advance Event");
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        DisableInput();

        if (isGoal())
        {
            warpAnimation.StopAnimation();
            warpAnimation.HideAnimationObject();
            // Runs before the fade, so the callbacks below already see the new stage number and
            // name.
            playerData.WarpNextStage();
            soundManager.PlaySE(SoundManager.SE.FootStep);

            SceneFadeManager.GetInstance().FadeOut(intervalWarpFade, () =>
            {
                // Runs while the screen is dark, with isNoMessage true so the arrival message set
                // next stays.
                GetNormalMode(true);
                SetMessage(string.Format("已传送至{0}。                                         ",
                    _StageDataStatus.GetData(playerData.StageNumber).Name));
                SceneFadeManager.GetInstance().FadeIn(intervalWarpFade, () =>
                {
                    // After arriving at stage 2 or 5, the review prompt is shown once the fade-in
                    // ends.
                    if (playerData.StageNumber == 2 || playerData.StageNumber == 5)
                    {
                        ReviewManager.ShowReview(CanvasUI);
                    }
                });
            });
            return;
        }

        AdvanceEventAfter();
    }

    /// <summary>
    /// Steps the meter and turn; arena stages raise the next event at once, other stages play the
    /// stage animation whose onFinished calls EventRaise.
    /// </summary>
    public void AdvanceEventAfter()
    {
        if (playerData.IsDead())
        {
            GameOver();
            return;
        }

        soundManager.PlaySE(SoundManager.SE.FootStep);
        _PlayerStatus.CountUp();
        playerData.AddTurn();

        SpriteAnimation currentAnimation = GetCurrentDungeonAnimation(playerData.StageNumber);
        if (playerData.IsStageArena())
        {
            EventRaise();
            return;
        }

        SetMessage(playerData.PlayerName + "前往黑暗深处……");
        StartCoroutine(currentAnimation.StartAnimation());

        // Input stays blocked while the animation plays.
        ToutchCancelPanel.SetActive(true);
    }

    private void AnimationEnd()
    {
        ToutchCancelPanel.SetActive(true);
    }

    public void DeleteNormalImage()
    {
        NormalButton_L.SetActive(false);
        NormalButton_R.SetActive(false);
    }

    /// <summary>
    /// Load must run before RestoreAllStatus, which can reach EventRaise and read oldEventIndex.
    /// </summary>
    void Start()
    {
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
        InitDungeonAnimation();
        Load();
        RestoreAllStatus();
    }

    void Update()
    {
    }

    public void PrintMemoryData(string filename)
    {
    }

    /// <summary>
    /// Stage 1 maps to index 0; stages 8, 9 and 10 share dugeonAnim08, and any stage outside 1 to
    /// 10 falls back to stage 1's animation.
    /// </summary>
    private SpriteAnimation GetCurrentDungeonAnimation(int stageNumber)
    {
        SpriteAnimation[] dungeonAnimation = new SpriteAnimation[]
        {
            dugeonAnim01, dugeonAnim02, dugeonAnim03, dugeonAnim04, dugeonAnim05, dugeonAnim06, dugeonAnim07,
            dugeonAnim08, dugeonAnim08, dugeonAnim08
        };

        int index = stageNumber - 1;
        if (index < 0 || index >= dungeonAnimation.Length)
            index = 0;

        return dungeonAnimation[index];
    }

    /// <summary>
    /// Each Start adds EventRaise once to every animation's finish callback.
    /// </summary>
    private void InitDungeonAnimation()
    {
        dugeonAnim01.onFinished += EventRaise;
        dugeonAnim02.onFinished += EventRaise;
        dugeonAnim03.onFinished += EventRaise;
        dugeonAnim04.onFinished += EventRaise;
        dugeonAnim05.onFinished += EventRaise;
        dugeonAnim06.onFinished += EventRaise;
        dugeonAnim07.onFinished += EventRaise;
        dugeonAnim08.onFinished += EventRaise;
    }


    /// <summary>
    /// Picks a background path: normally image _3; a background boss (5 or more) or reaching the
    /// goal gives _4. Stage 9 or above uses Dungeon10/Background10 for stage 9 (stage + 1). Bosses
    /// 6 and 7 below stage 9 use Dungeon09/Background09. {0:00} pads to two digits.
    /// </summary>
    public void SetBackGround(int stageNumber, int bossNo = 0)
    {
        bool isBackBoss = bossNo >= 5; // 背景変わるボス？
        string bgImagePath = (isBackBoss || isGoal())
            ? "Images/Background/Dungeon{0:00}/Background{0:00}_4" // ボス戦背負う
            : "Images/Background/Dungeon{0:00}/Background{0:00}_3";

        int dungeonNumber = stageNumber;

        if (stageNumber >= 9)
        {
            // ラスボス前以降は背景画像が11Fの直前なので
            dungeonNumber = stageNumber + 1;
            bgImagePath = "Images/Background/Dungeon{0:00}/Background{0:00}";
        } // 魔王戦なら11Fの部屋
        else if (bossNo == 6 || bossNo == 7)
        {
            dungeonNumber = 9;
            bgImagePath = "Images/Background/Dungeon{0:00}/Background{0:00}";
        }

        string path = string.Format(bgImagePath, dungeonNumber);
        Debug.Log(string.Format("SetBackGround: stage:{0} bossNo:{1} path:{2}", stageNumber, bossNo, path));
        imageBackGround.sprite = Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// Reaching or passing the stage length counts as the goal.
    /// </summary>
    private bool isGoal()
    {
        return playerData.MeterCount >= _StageDataStatus.GetData(playerData.StageNumber).Length;
    }

    private bool isClearArena()
    {
        return isGoal() && playerData.StageNumber >= 9;
    }

    private bool isClearLastBoss()
    {
        return _BattleEvent.GetBossNumber() == 7;
    }

    private bool isStartBattleForLastBoss()
    {
        return _BattleEvent.GetBossNumber() == 6;
    }

    public void SetMessageNoEffect(string message)
    {
        MainText.text = message;
    }

    /// <summary>
    /// Always typed out with the text effect; SetMessageNoEffect sets text at once.
    /// </summary>
    public void SetMessage(string message)
    {
        SetMessageWithEffect(message);
    }

    /// <summary>
    /// The parameter is inverted: the panel is active, blocking touches, when isDisable is true, so
    /// EnableInput() with no argument hides it.
    /// </summary>
    public void EnableInput(bool isDisable = false)
    {
        ToutchCancelPanel.SetActive(isDisable);
    }

    public void DisableInput()
    {
        EnableInput(true);
    }

    public void GameOver()
    {
        _GameOverWindowController.ShowWindow();
    }

    /// <summary>
    /// A pending tutorial comes first and ends the restore; otherwise a saved battle is restored,
    /// or the walking screen is shown.
    /// </summary>
    private void RestoreAllStatus()
    {
        SetBackGround(playerData.StageNumber);
        _PlayerStatus.ShowMeter();

        // オートトリガーで通過していないチュートリアルが未来のフェーズにあるなら開始する。
        // おそらくチュートリアルと戦闘中は同時に発生しない
        if (_TutorialController.IsSwitchToTutorial())
        {
            if (_TutorialController.phase != TutorialController.Phase.None)
                _TutorialController.InitCommon();
            _TutorialController.Play();
            return;
        }

        if (_BattleEvent.IsInBattle)
        {
            _BattleEvent.RestoreBattleStatus();
        }
        else
        {
            GetNormalMode();
        }
    }


    /// <summary>
    /// Null text means the main message text.
    /// </summary>
    public void SetMessageWithEffect(string msg, UnityEngine.UI.Text text = null)
    {
        if (text == null)
            text = MainText;
        StartCoroutine(StartTextEffect(msg, text));
    }

    IEnumerator StartTextEffect(string msg, UnityEngine.UI.Text text)
    {
        isStopStartTextEffect = true;
        text.text = string.Empty;

        // An older effect that checks the stop flag during this pause writes its full message and
        // ends; this one then clears the flag and rebuilds from empty.
        yield return new WaitForSeconds(0.05f); // メッセージ終了を通知するための待ち時間

        isStopStartTextEffect = false;
        int max = msg.Length;
        string data = string.Empty;
        bool isColorTag = false;
        string tag = string.Empty;
        bool isSkip = false;

        int charNum = 0;
        for (int i = 0; i < max; i++)
        {
            char c = msg[i];
            isSkip = false;
            // A tag is copied whole in one step and flips isColorTag; for "<color=red>A</color>"
            // step i=0 copies the opening tag and 'A', then step 12 copies "</color>" and flips
            // the flag back.
            if (c == '<')
            {
                isColorTag = !isColorTag;
                bool isEnd = false;
                for (int j = i; j < max; j++)
                {
                    c = msg[j];
                    if (isEnd)
                    {
                        i = j;
                        // A tag right after this one is copied in the same step.
                        if (c != '<') break;
                        isColorTag = !isColorTag;
                        isEnd = false;
                    }

                    data += c;
                    if (c == '>')
                    {
                        isEnd = true;
                        // When the tag ends the string there is no following character, so isSkip
                        // stops '>' from being appended twice.
                        if (j + 1 == max) // 余分なところで抜けないように
                        {
                            i = j;
                            isSkip = true;
                        }
                    }
                }
            }

            if (!isSkip)
                data += c;

            tag = string.Empty;
            if (isColorTag)
            {
                // Appends the next closing tag so partial text stays balanced rich text, e.g.
                // "<color=red>A" shows as "<color=red>A</color>".
                tag = FindCloseTag(msg, i);
            }

            text.text = data + tag;

            // 一気に文字数を描画する
            charNum++;
            // With textEffectCharNum 2, the effect waits after every second step.
            if (charNum < textEffectCharNum)
                continue;
            charNum = 0;
            yield return new WaitForSeconds(intervalTextEffect);

            // A newer message asked this effect to stop, so it shows its whole message and ends.
            if (isStopStartTextEffect)
            {
                text.text = msg;
                break;
            }
        }
    }

    /// <summary>
    /// Returns 0 when the character does not occur from startIndex on.
    /// </summary>
    int GetFindIndex(string msg, char tag, int startIndex)
    {
        for (int i = startIndex; i < msg.Length; i++)
        {
            if (msg[i] == tag)
                return i;
        }

        return 0;
    }

    /// <summary>
    /// Returns the text from the next '&lt;' through the following '&gt;', inclusive.
    /// </summary>
    string FindCloseTag(string msg, int startIndex)
    {
        int start = GetFindIndex(msg, '<', startIndex);
        int end = GetFindIndex(msg, '>', start);
        return msg.Substring(start, (end - start) + 1);
    }

    public void DelayGameOver(float interval = 0f)
    {
        // 0 means the default intervalDeadByBadStatus.
        if (interval == 0f)
            interval = intervalDeadByBadStatus;
        StartCoroutine(StartDelayGameOver(interval));
    }

    IEnumerator StartDelayGameOver(float interval)
    {
        yield return new WaitForSeconds(interval);
        GameOver();
    }

    IEnumerator StartDeleyNormalMode(float interval)
    {
        yield return new WaitForSeconds(interval);
        GetNormalMode();
    }

    public void EnableOptionButton(bool isEnable)
    {
        // The screen is activated when isEnable is false.
        OptionButtonScreen.SetActive(!isEnable);
    }

    public void EnableButtonScreen(bool isEnable)
    {
        ButtonScreen.SetActive(isEnable);
    }

    /// <summary>
    /// True turns ButtonScreen and OptionButtonScreen off; false turns both on.
    /// </summary>
    public void EnableAllButton(bool isEnable)
    {
        EnableButtonScreen(!isEnable);
        EnableOptionButton(isEnable);
    }
}
