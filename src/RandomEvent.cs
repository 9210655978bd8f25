/*
 * Runs the dungeon's random events: it picks an event type from a chain of percent checks, sets up
 * the message, picture and two button labels for it, and then handles the left and right button
 * presses. A left press usually shows an interim message, waits two seconds in a coroutine and
 * then calls the matching decision method, which rolls the outcome and changes the player's data.
 * Each decision stores EventEnd or EventBattle in the shared _eventType field, so the next button
 * press closes the screen instead of replaying the event. Most paths end in waitSecond, which
 * returns to normal mode through _NormalEvent.GetNormalMode after a delay. RandomEventRaise must
 * run before a button press, because the press handlers act on whatever _eventType it stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomEvent : MonoBehaviour {
    //================================================================================
    // 변수
    //================================================================================
    public static int count = 1;

    // ランダムイベント用ボタン
    public Text RandomButton_LText;
    public Text RandomButton_RText;
    /// <summary>
    /// Shown by RandomEventRaise for every event type, and hidden again together with
    /// RandomButton_R in DeleteRandomImage.
    /// </summary>
    public GameObject RandomButton_L;
    public GameObject RandomButton_R;

    // 통상 화면
    public GameObject LeftButton;
    public GameObject RightButton;

    // ランダムイベント１
    public GameObject Monster;
    public GameObject DeadMan02;
    public GameObject DeadMan03;

    // ランダムイベント２
    public GameObject FloorTrap;
    public GameObject Devilstatue;
    public GameObject Godstatue;
    public GameObject Cemetary;
    public GameObject Gold;
    public GameObject Stone;
    public GameObject Blacksmith;

    /// <summary>
    /// Helper components on other objects that this class calls for messages, windows, battles,
    /// warps and the item button; all of them must be assigned in the Inspector.
    /// </summary>
    public NormalEvent _NormalEvent;
    public TresureEvent _TresureEvent;
    public ShopEvent _ShopEvent;
    public BattleEvent _BattleEvent;
    public WarpWindowController _WarpWindowController;
    public ItemData _ItemData;
    public Button _Button;

    //通常ダンジョン用エフェクト
    [SerializeField] SpriteAnimation dugeonAnim01;
    /// <summary>
    /// Start subscribes to the onFinished of both animations: dugeonAnim01 returns to normal mode,
    /// and TrapAnim01 deals the floor trap damage.
    /// </summary>
    [SerializeField] SpriteAnimation TrapAnim01;

    [Header("事件发生概率")]

    #region [事件发生概率]

    [SerializeField] int percentPowerup;
    /// <summary>
    /// SelectEvent checks these in declaration order, each only after all earlier checks failed. A
    /// later field therefore works out to a lower real chance than its number, e.g. 20 for Powerup
    /// and 50 for Heal gives Heal 80% × 50% = 40%.
    /// </summary>
    [SerializeField] int percentHeal;
    [SerializeField] int percentChase;
    [SerializeField] int percentDevilstatue = 0;
    [SerializeField] int percentGodstatue = 0;
    [SerializeField] int percentCemetary = 0;
    /// <summary>
    /// With the defaults the three statue and coffin events are set to 0 and the blacksmith to 100,
    /// so these values decide whether the blacksmith or the floor check is reached.
    /// </summary>
    [SerializeField] int percentBlacksmith = 100;

    #endregion

    /// <summary>
    /// Set by RandomEventRaise and then overwritten by the decision methods; RandomEvent_L and
    /// RandomEvent_R use it to choose their action.
    /// </summary>
    public EventType _eventType;

    // プレイヤーデータ用
    private PlayerData playerData;

    // SE用
    private SoundManager soundManager;

    //================================================================================
    // 列挙体
    //================================================================================
    public enum EventType
    {
        /// <summary>
        /// SelectEvent only returns Powerup, Heal, Chase, Devilstatue, Godstatue, Cemetary,
        /// Blacksmith or Floor. Normal, Warp, Skill, EventEnd and EventBattle are states that reach
        /// _eventType through RandomEventRaise's argument or the decision methods.
        /// </summary>
        Normal,
        Powerup,
        Heal,
        Chase,
        Floor,
        Warp,
        Skill,
        EventEnd,
        EventBattle,
        Devilstatue,
        Godstatue,
        Cemetary,
        Blacksmith
    }

    //================================================================================
    // 메서드
    //================================================================================

    /// <summary>
    /// 랜덤 이벤트 타입을 결정
    /// </summary>
    public EventType SelectEvent()
    {
        // Every branch below assigns a type, so this starting Normal is never returned; Floor is
        // the fallback when every check fails.
        var retEventType = EventType.Normal;

        if (Probability.DetectFromPercent(percentPowerup))
        {
            retEventType = EventType.Powerup;
        }
        else if (Probability.DetectFromPercent(percentHeal))
        {
            retEventType = EventType.Heal;
        }
        else if (Probability.DetectFromPercent(percentChase))
        {
            retEventType = EventType.Chase;
        }
        else if (Probability.DetectFromPercent(percentDevilstatue))
        {
            retEventType = EventType.Devilstatue;
        }
        else if (Probability.DetectFromPercent(percentGodstatue))
        {
            retEventType = EventType.Godstatue;
        }
        else if (Probability.DetectFromPercent(percentCemetary))
        {
            retEventType = EventType.Cemetary;
        }
        else if (Probability.DetectFromPercent(percentBlacksmith))
        {
            retEventType = EventType.Blacksmith;
        }
        else
        {
            retEventType = EventType.Floor;
        }
        return retEventType;
    }

    /// <summary>
    /// ランダムイベントを実行
    /// </summary>
    /// <param name="eventType">イベント</param>
    public void RandomEventRaise(EventType eventType)
    {
        // ランダムボタンを有効化
        _eventType = eventType;
        // Both buttons are shown for any type, including ones with no case in the switch below,
        // which leaves the previous labels in place.
        RandomButton_L.SetActive(true);
        RandomButton_R.SetActive(true);

        // 他ウィンドを削除
        _NormalEvent.DeleteNormalImage();
        // The other event screens are cleared first, so only this event's picture stays visible.
        _TresureEvent.DeleteTresureImage();
        _ShopEvent.DeleteShopImage();
        _BattleEvent.DeleteBattleImage();
        _NormalEvent.ShopWindow.SetActive(false);
        _NormalEvent.ToutchCancelPanel.SetActive(false);

        Devilstatue.SetActive(false);
        Godstatue.SetActive(false);
        Cemetary.SetActive(false);

        // ランダム画像を削除
        DeadMan02.SetActive(false);
        DeadMan03.SetActive(false);

        // Each case writes the message and both button labels, and where there is one it shows the
        // event's picture; Chase and Floor have no picture.
        switch (eventType)
        {
            case EventType.Powerup:
                // 吃药
                int priceLevelUpPotion = 0;
                // Computed the same way RandomEvent_L computes the charge, so the shown price
                // matches what is paid as long as the level does not change in between.
                priceLevelUpPotion = GetPriceLevelUpPotion();
                _NormalEvent.SetMessage("亡灵药师\n「你渴望力量吗……？" +
                                         "这种能够得到更多力量的药物，" +
                                         "只需要" +
                                         priceLevelUpPotion +
                                         "Ｇ，要不要试试？」");
                RandomButton_LText.text = "吃药";
                RandomButton_RText.text = "无视";
                DeadMan03.SetActive(true);
                break;

            case EventType.Heal:
                // 睡一会
                _NormalEvent.SetMessage("亡灵僧侣\n「要不要稍微休息一下？" + 
                                        "我可以帮你望风……」");
                RandomButton_LText.text = "休息";
                RandomButton_RText.text = "无视";
                DeadMan02.SetActive(true);
                break;

            case EventType.Chase:
                // 跑掉
                _NormalEvent.SetMessage("有什么东西瞬间横穿过去……" +
                                        "怎么办？");
                RandomButton_LText.text = "追踪";
                RandomButton_RText.text = "无视";
                break;

            case EventType.Devilstatue:
                // 邪神像
                _NormalEvent.SetMessage("邪神像\n「将汝之血供奉给我吧……」");
                RandomButton_LText.text = "供奉";
                RandomButton_RText.text = "无视";
                Devilstatue.SetActive(true);
                break;

            case EventType.Godstatue:
                // 女神像
                _NormalEvent.SetMessage("有尊微笑的女神石像……");
                RandomButton_LText.text = "祈祷";
                RandomButton_RText.text = "无视";
                Godstatue.SetActive(true);
                break;

            case EventType.Cemetary:
                // 石棺
                _NormalEvent.SetMessage("有个石棺。墓碑显示里面沉眠着一位高贵的人……");
                RandomButton_LText.text = "调查";
                RandomButton_RText.text = "无视";
                Cemetary.SetActive(true);
                break;

            case EventType.Blacksmith:
                // 铁匠
                _NormalEvent.SetMessage("冶炼商独眼巨人\n「我可以帮你锻造现有的武器。\n（可以强化到原先的几倍哦）」");
                RandomButton_LText.text = "选择";
                RandomButton_RText.text = "离开";
                Blacksmith.SetActive(true);

                break;

            case EventType.Floor:
                // 地面调查
                _NormalEvent.SetMessage("地上有东西在发光……怎么办？");
                RandomButton_LText.text = "调查";
                RandomButton_RText.text = "无视";
                Debug.Log("EventType.Floor");
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 左ボタンの処理。
    /// </summary>
    public void RandomEvent_L()
    {
        // SE再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Most cases show ButtonScreen, show an interim message, then start a wait coroutine whose
        // decision method rolls the outcome two seconds later.
        switch (_eventType)
        {
            case EventType.Normal:
                // ’通常ダンジョン
                playerData.CountUpMeter(10);
                // The step meter goes up by 10; when the animation ends, the onFinished handler
                // registered in Start calls GetNormalMode.
                StartCoroutine(dugeonAnim01.StartAnimation());
                _NormalEvent.ToutchCancelPanel.SetActive(true);
                break;

            case EventType.Powerup:
                // ’吃药
                _NormalEvent.ButtonScreen.SetActive(true);
                int priceLevelUpPotion = 0;
                priceLevelUpPotion = GetPriceLevelUpPotion();
                // Having exactly the price is enough, e.g. 80 G at level 4, where the price is 4 ×
                // 4 × 5 = 80. If the player can't pay, nothing is charged and _eventType stays
                // Powerup while waitSecond returns to normal mode.
                if (playerData.GoldCount >= priceLevelUpPotion)
                {
                    _NormalEvent.SetMessage("吃下药物后身体在发热……");
                    DeadMan03.SetActive(false);
                    playerData.MinusGold(priceLevelUpPotion);
                    PlayerStatus.GetInstance().ShowStatus(false);

                    // The gold is paid here, before PowerupDecision rolls, so it is spent whether
                    // the potion works or not.
                    StartCoroutine(waitforpowerup(2f));
                }
                else
                {
                    _NormalEvent.SetMessage("搞什么……你的钱不够啊……");
                    StartCoroutine(waitSecond(2f));
                }
                break;

            case EventType.Heal:
                // ’睡得
                _NormalEvent.SetMessage("稍微躺了一会……");
                _NormalEvent.ButtonScreen.SetActive(true);
                DeadMan02.SetActive(false);
                StartCoroutine(waitforheal(2f));
                break;

            case EventType.Chase:
                // ’跑掉
                ChaseDecision();
                break;

            case EventType.Godstatue:
                // ’女神像
                _NormalEvent.SetMessage("已向女神像祈祷……");
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitforgoddess(2f));
                break;

            case EventType.Devilstatue:
                // ’邪神像
                _NormalEvent.SetMessage("已向邪神像供奉鲜血……");
                _NormalEvent.ButtonScreen.SetActive(true);
                // SE再生
                soundManager.PlaySE(SoundManager.SE.Monster_Cut);
                // HPを半分に
                playerData.AddDamage(playerData.PlayerHp / 2);
                // The damage above uses integer division, so 15 HP takes 7. The half is taken
                // before the outcome is rolled in DevilStatueDecision, so it is paid whatever the
                // result.
                PlayerStatus.GetInstance().ShowStatus(false);
                StartCoroutine(waitfordevil(2f));
                break;

            case EventType.Cemetary:
                // ’石棺
                _NormalEvent.SetMessage("已调查石棺内部……");
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitforcemetary(2f));
                break;

            case EventType.Blacksmith:
                // ’铁匠
                OnClickBlackSmith();
                break;

            case EventType.Floor:
                // ’地面調査
                _NormalEvent.SetMessage("已调查地面……");
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitforfloor(2f));
                break;

            case EventType.EventEnd:
                // ’イベント終了
                _NormalEvent.GetNormalMode();
                break;

            case EventType.EventBattle:
                // ’戦闘画面終了
                _NormalEvent.GetNormalMode();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 右ボタンの処理
    /// </summary>
    public void RandomEvent_R()
    {
        // 効果音再生
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // Apart from Skill, Warp, EventEnd and EventBattle, every case declines the event and
        // returns to normal mode after one second; Normal does nothing.
        switch (_eventType)
        {
            case EventType.Normal:
                // ’通常ダンジョン
                break;

            case EventType.Powerup:
                // ’吃药
                _NormalEvent.SetMessage("亡灵药师\n「啧，废物」");
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;

            case EventType.Heal:
                // ’睡得
                 _NormalEvent.ButtonScreen.SetActive(true);
                 StartCoroutine(waitSecond(1f));
                break;

            case EventType.Chase:
                // ’跑掉
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;

            case EventType.Cemetary:
                // ’石棺
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;

            case EventType.Godstatue:
                // ’女神像
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;

            case EventType.Devilstatue:
                // ’邪神像
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;

            case EventType.Blacksmith:
                // ’铁匠
                _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsBlacksmith = false;
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;

            case EventType.Floor:
                // ’地面調査
                _NormalEvent.ButtonScreen.SetActive(true);
                StartCoroutine(waitSecond(1f));
                break;

            case EventType.Skill:
                // ’スキル会得イベント
                _NormalEvent.SetMessage("怎么办？");
                _NormalEvent.SkillWindow.SetActive(false);
                // Leaving the skill window this way starts a battle instead of returning to normal
                // mode.
                _BattleEvent.BattleEventRaise();
                break;

            case EventType.Warp:
                // ’ワープ選択
                _WarpWindowController.WarpWindow.SetActive(false);
                _NormalEvent.GetNormalMode();
                break;

            case EventType.EventEnd:
                // ’イベント終了
                _WarpWindowController.WarpMode();
                break;

            case EventType.EventBattle:
                // ’戦闘画面終了
                _NormalEvent.GetNormalMode();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// ’吃药判定
    /// </summary>
    public void PowerupDecision()
    {
        // Set first, so a button press during the two-second wait already counts as ending the
        // event. The roll is 75%, and at PlayerData.MaxLevel or above the && makes the level-up
        // fail anyway, which shows the failure message.
        _eventType = EventType.EventEnd;
        // 75%で成功
        if (Probability.DetectFromPercent(75) && 
            playerData.PlayerLv < PlayerData.MaxLevel)
        {
            // レベルアップ
            playerData.LevelUpByItem();
            _NormalEvent.SetMessage("全身涌起力量！\n" + playerData.PlayerName + "的等级提升了！");
            // SE再生
            soundManager.PlaySE(SoundManager.SE.LvUp);

            StartCoroutine(waitSecond(2f));
        }
        else
        {
            _NormalEvent.SetMessage("全身渐渐脱力……\n似乎被骗了");

            StartCoroutine(waitSecond(2f));
        }
    }

    /// <summary>
    /// ’Wait
    /// </summary>
    private IEnumerator waitforpowerup(float sec)
    {
        // The delay lets the interim message stay on screen before the result replaces it.
        yield return new WaitForSeconds(sec);

        //「吃药」判定
        PowerupDecision();
    }

    /// <summary>
    /// ’睡得判定
    /// </summary>
    public void HealDecision()
    {
        // 60% restores all HP; otherwise LostHalfGold runs and the status display is refreshed to
        // show the lost gold.
        _eventType = EventType.EventEnd;
        // 60％で成功。
        if (Probability.DetectFromPercent(60))
        {
            _NormalEvent.SetMessage("醒来后……\n体力完全恢复了！");
            // HPを全回復
            playerData.RecoveryHpFull();
            // SE再生
            soundManager.PlaySE(SoundManager.SE.HpRecoverry);

            StartCoroutine(waitSecond(2f));
        }
        else
        {
            _NormalEvent.SetMessage("醒来后……\n身上的钱被偷走了！");
            // 所持金半分を失う
            playerData.LostHalfGold();
            PlayerStatus.GetInstance().ShowStatus(false);

            StartCoroutine(waitSecond(2f));
        }
    }

    /// <summary>
    /// ’Wait
    /// </summary>
    private IEnumerator waitforheal(float sec)
    {
        yield return new WaitForSeconds(sec);

        //「睡得」判定
        HealDecision();
    }

    /// <summary>
    /// ’通りすぎ
    /// </summary>
    public void ChaseDecision()
    {
        // A battle is shown at once, with no wait; while the state is EventBattle, either button
        // returns to normal mode.
        _eventType = EventType.EventBattle;
        // バトル開始
        _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Cross);
    }

    public void DevilStatueDecision()
    {
        // The 70% roll chooses between a card level-up and a curse; the HP cost was already paid
        // in RandomEvent_L.
        _eventType = EventType.EventEnd;
        // 70％で成功
        if(Probability.DetectFromPercent(70))
        {
            // 全カードをレベルアップ
            // カードウィンドウを出す
            CardManager.GetInstance().ShowCardScreen(false, true);
            var mes = "吾赐予汝力量！\n卡牌得到了强化！";
            // The card screen is opened before LevelUp(1) is called. When LevelUp returns false
            // the message changes to "nothing happened" and no sound plays, but the screen was
            // still opened.
            if (CardManager.GetInstance().LevelUp(1))
            {
                // SE再生
                soundManager.PlaySE(SoundManager.SE.CardMatch);
            }
            else
            {
                mes = "然而，什么也没有发生……";
            }

            _NormalEvent.SetMessage(mes);

            StartCoroutine(waitSecond(2f));
        }
        else
        {
            // 呪われる
            _eventType = EventType.EventEnd;
            _NormalEvent.SetMessage("汝的性命吾也要了！\n被诅咒了！");
            // SE再生
            soundManager.PlaySE(SoundManager.SE.Monster_Curse);
            // The curse is set, but IsCursedInThisBattle is then cleared, so by the code's own
            // note it does not apply to the current battle.
            playerData.SetCurse();

            // 戦闘中は適用させない
            playerData.IsCursedInThisBattle = false;

            StartCoroutine(waitSecond(2f));
        }
    }

    /// <summary>
    /// ’Wait
    /// </summary>
    private IEnumerator waitfordevil(float sec)
    {
        yield return new WaitForSeconds(sec);

        //「邪神像」判定
        DevilStatueDecision();
    }

    public void PrayDecision()
    {
        _eventType = EventType.EventEnd;
        // With the rolls taken as percent chances, the results work out to 45% status recovery,
        // 55% × 15% = 8.25% level-up plus recovery, and the remaining 46.75% a battle with the
        // goddess. The first two wait three seconds rather than two.
        if (Probability.DetectFromPercent(45))
        {
            // 体力以外回復させる
            _NormalEvent.SetMessage("柔和的光芒包围全身。\n全部状态异常都恢复了！");
            playerData.RecoveryAllStatus();
            // SE再生
            soundManager.PlaySE(SoundManager.SE.HpRecoverry);

            StartCoroutine(waitSecond(3f));
        }
        else if (Probability.DetectFromPercent(15))
        {
            _NormalEvent.SetMessage("柔和的光芒包围全身。\n" + playerData.PlayerName + "的等级提升了！\n此外，全部状态异常也都恢复了！");
            playerData.LevelUpByItem();
            playerData.RecoveryAllStatus();
            // SE再生
            soundManager.PlaySE(SoundManager.SE.LvUp);

            StartCoroutine(waitSecond(3f));
        }
        else
        {
            // 神に戦闘
            _eventType = EventType.EventBattle;
            // In the battle branch the statue and ButtonScreen are hidden and no waitSecond is
            // started; the EventBattle state lets a later press return to normal mode.
            Godstatue.SetActive(false);
            _NormalEvent.ButtonScreen.SetActive(false);
            _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Goddess);
        }
        
    }

    /// <summary>
    /// ’女神像
    /// </summary>
    private IEnumerator waitforgoddess(float sec)
    {
        yield return new WaitForSeconds(sec);

        //「女神像」判定
        PrayDecision();
    }

    /// <summary>
    /// ’石棺判定
    /// </summary>
    public void CemetaryDecision()
    {
        _eventType = EventType.EventEnd;
        // The chained rolls give 35% gold, 65% × 20% = 13% crystals, 52% × 30% = 15.6% accessory,
        // and 36.4% a battle. The accessory branch starts no waitSecond of its own.
        if (Probability.DetectFromPercent(35))
        {
            // お金が見つかる
            Gold.SetActive(true);
            int favorGold = 0;
            // Gold grows with the player's level, e.g. level 4 gives 4 × 20 = 80 G.
            favorGold = playerData.PlayerLv * 20;
            _NormalEvent.SetMessage("石棺里面装有" + favorGold + "G！");
            playerData.AddGold(favorGold);
            // SE再生
            soundManager.PlaySE(SoundManager.SE.TresureGet);

            StartCoroutine(waitSecond(3f));
        }
        else if (Probability.DetectFromPercent(20))
        {
            // 魔石
            Stone.SetActive(true);
            int crystalCount = 0;
            // The coffin gives twice the stage number in crystals, e.g. 6 at stage 3, against 3
            // from a floor search at the same stage.
            crystalCount = playerData.StageNumber * 2;
            _NormalEvent.SetMessage("石棺里面装有魔石！\n已获得" + crystalCount + "个魔石。");
            playerData.AddCrystal(crystalCount);
            _NormalEvent.ButtonScreen.SetActive(true);
            // SE再生
            soundManager.PlaySE(SoundManager.SE.TresureGet);

            StartCoroutine(waitSecond(3f));
        }
        else if (Probability.DetectFromPercent(30))
        {
            // アクセサリ
            _TresureEvent.GetAccessory();
        }
        else
        {
            // バトル発生
            _eventType = EventType.EventBattle;
            _NormalEvent.ButtonScreen.SetActive(false);
            _BattleEvent.ShowEnemy(playerData.StageNumber, BattleEvent.EnemyType.Cemetary);
        }

    }

    /// <summary>
    /// ’Wait
    /// </summary>
    private IEnumerator waitforcemetary(float sec)
    {
        yield return new WaitForSeconds(sec);

        //「石棺」判定
        CemetaryDecision();
    }

    /// <summary>
    /// ’地面調査判定
    /// </summary>
    public void FloorDecision()
    {
        _eventType = EventType.EventEnd;
        // 35% finds crystals equal to the stage number; otherwise the trap animation plays, and
        // FloorTrapDamage, registered in Start, runs when it finishes.
        if (Probability.DetectFromPercent(35))
        {
            Stone.SetActive(true);
            int crystalCount = 0;
            crystalCount = playerData.StageNumber;
            _NormalEvent.SetMessage("发现了魔石！\n获得" + crystalCount + "个魔石。");
            playerData.AddCrystal(crystalCount);
            _NormalEvent.ButtonScreen.SetActive(true);
            // SE再生
            soundManager.PlaySE(SoundManager.SE.TresureGet);

            StartCoroutine(waitSecond(3f));
        }
        else
        {
            // This branch starts no waitSecond; FloorTrapDamage starts the return to normal mode
            // after the animation.
            FloorTrap.SetActive(true);
            _NormalEvent.SetMessage("飞出尖刺！！");
            _NormalEvent.ButtonScreen.SetActive(true);
            // SE再生
            soundManager.PlaySE(SoundManager.SE.Stab);
            StartCoroutine(TrapAnim01.StartAnimation());
        }
    }

    // アニメーション後フロアトラップのダメージ計算
    public void FloorTrapDamage()
    {
        // StatusCalc runs before TrapAvoidRate is read, so the dodge chance reflects the current
        // stats.
        var status = PlayerStatus.GetInstance();
        status.StatusCalc();

        // Input is disabled before the result is shown, and the player waits the two seconds
        // started at the end until normal mode.
        _NormalEvent.DisableInput();

        if (Probability.DetectFromPercent(status.TrapAvoidRate))
        {
            // メッセージ
            _NormalEvent.SetMessage($"然而，{playerData.PlayerName}迅速闪开了！");
            // SE再生
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
        }
        else
        {
            // Damage grows with the square of the stage number, e.g. stage 3 deals 3 × 3 × 5 = 45.
            int hitDamage = playerData.StageNumber * playerData.StageNumber * 5;
            _NormalEvent.SetMessage($"{playerData.PlayerName}受到{hitDamage}伤害。");
            playerData.AddDamage(hitDamage);
            // SE再生
            soundManager.PlaySE(SoundManager.SE.MonsterAttack);
            _BattleEvent.StartPlayerGuardAnimation();
        }

        // 2秒後に通常モードへ
        StartCoroutine(waitSecond(2f));
    }

    /// <summary>
    /// ’Wait
    /// </summary>
    private IEnumerator waitforfloor(float sec)
    {
        yield return new WaitForSeconds(sec);
        FloorDecision();
    }

    /// <summary>
    /// 指定秒後に通常モードへ
    /// </summary>
    private IEnumerator waitSecond(float sec)
    {
        //何秒かまつ
        yield return new WaitForSeconds(sec);
        //通常モードへ移行
        _NormalEvent.GetNormalMode();
    }

    /// <summary>
    /// ’Wait
    /// </summary>
    private IEnumerator waitforSecond(float sec)
    {
        yield return new WaitForSeconds(sec);
    }

    /// <summary>
    /// ランダムイベントで使用する画像を削除
    /// </summary>
    public void DeleteRandomImage()
    {
        // Hides every picture and button this class shows. RandomButton_L is re-enabled before it
        // is hidden, so it works again the next time RandomEventRaise shows it.
        DeadMan02.SetActive(false);
        DeadMan03.SetActive(false);
        Stone.SetActive(false);
        Gold.SetActive(false);

        _Button.EnableButton(RandomButton_L, true);

        // ボタンを消す
        RandomButton_L.SetActive(false);
        RandomButton_R.SetActive(false);
        FloorTrap.SetActive(false);
        Devilstatue.SetActive(false);
        Godstatue.SetActive(false);
        Cemetary.SetActive(false);
        Blacksmith.SetActive(false);
    }

    void Start()
    {
        // The singletons are cached here; a button handler or decision method called before Start
        // would use a null playerData or soundManager.
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();

        // アニメーション終了時の処理を登録
        dugeonAnim01.onFinished += _NormalEvent.GetNormalMode;
        // The handlers are added on each Start and never removed, so the animations must not
        // outlive this component with these subscriptions still attached.
        TrapAnim01.onFinished += FloorTrapDamage;
    }

    void Update()
    {
    }

    public int GetPriceLevelUpPotion()
    {
        // The price grows with the square of the level, e.g. level 4 costs 4 × 4 × 5 = 80 G.
        return playerData.PlayerLv * playerData.PlayerLv * 5;
    }

    public void OnClickBlackSmith()
    {
        // The blacksmith flag is set before the item button click so that the equipment window
        // opens in blacksmith mode; RandomEvent_R clears it when the player leaves.
        _NormalEvent.EquipWindow.GetComponent<EquipWindowController>().IsBlacksmith = true;
        _Button.ItemButtonClick();
    }

}
