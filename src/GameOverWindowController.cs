/*
 * Runs the game-over sequence and the choices that follow it. ShowWindow saves, shows the fallen
 * message and starts a coroutine that darkens the screen through FadeWindowController, then shows
 * the window and the distance record. Each button calls GameOverEnd with different flags. Rebirth
 * resumes in place for crystals, and the no-loss restart resets the stage after a reward video.
 * Plain restart resets the stage and loses half the gold, and the title button does the same
 * before moving to the title. GameOverEnd heals the player, applies the flags, saves and then
 * loads the title or resumes play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverWindowController : MonoBehaviour
{
    [SerializeField] private NormalEvent _NormalEvent;
    [SerializeField] private StageDataStatus _StageDataStatus;

    [SerializeField] private GameObject gameOverWindow;
    [SerializeField] private GameObject BuyStone;  //魔法石販売ボタン
    [SerializeField] private Text textMessage;

    private PlayerData playerData;
    private SoundManager soundManager;
    private FadeWindowController fadeWindowController;
    /// <summary>
    /// Set by rebirth and restart, so a second press of either is refused; ShowWindow clears it.
    /// </summary>
    private bool isButtonSelected;

    [SerializeField] private float intervalShowGameOver = 2.5f;
    [SerializeField] private float fadeColorAlpha = 0.7f;
    [SerializeField] private int countRestartCrystal = 10;
    [SerializeField] private int countRestartCrystalFromStartPoint = 3;
    [SerializeField] private float intervalErrorMsg = 1.5f;

    void Awake()
	{
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
        fadeWindowController = FadeWindowController.GetInstance();
	}

	void Start()
	{
		
	}

	void Update()
	{
		
	}

	public void ShowWindow()
	{
        isButtonSelected = false;
        soundManager.StopBGM();
        soundManager.PlaySE(SoundManager.SE.Gameover);
        BattleEvent.GetInstance().Save();
        playerData.Save(true);
        
        _NormalEvent.SetMessage(string.Format("{0}力尽了……", playerData.PlayerName));
        StartCoroutine(ShowGameOverWindow()); //勇者が戦闘不能になりました
	}

    void SetColorFade(float alpha)
    {
        _NormalEvent.ToutchCancelPanel.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, alpha);
    }

    IEnumerator ShowGameOverWindow()
    {
        // One interval drives both the fade and the wait, so the window appears once the screen
        // reaches fadeColorAlpha; with the defaults that is 0.7 after 2.5 seconds.
        _NormalEvent.DisableInput();
        // 画面を暗くする
        fadeWindowController.FadeOut(fadeColorAlpha, intervalShowGameOver);

        // 待つ
        yield return new WaitForSeconds(intervalShowGameOver);
 
        // 画面を見せる
        gameOverWindow.SetActive(true);
        BuyStone.SetActive(true);
        _NormalEvent.EnableInput(false);
        
        // メッセージ書き換え
        textMessage.text = string.Format("{0}倒下了……", playerData.PlayerName);
        SetRecordText();
    }

    void SetRecordText()
    {
        // Only a strictly longer distance counts as a record: with a best of 120 m on this stage,
        // 150 m is stored and marked new, while another 120 m is not.
        bool isNeedUpdate = playerData.GetMaxStageWalkLength(playerData.StageNumber) < playerData.MeterCount;
        if (isNeedUpdate)
        {
            playerData.SetMaxStageWalkLength(playerData.StageNumber, playerData.MeterCount);
        }

        string message = string.Format("这次的抵达地点\n{0}  {1}m {2}", 
            _StageDataStatus.GetStageName(playerData.StageNumber), 
            playerData.MeterCount,
            isNeedUpdate ? "(新纪录！)" : string.Empty);
        _NormalEvent.SetMessage(message);
    }

    IEnumerator ShowErrorMsg(string msg)
    {
        _NormalEvent.DisableInput();
        _NormalEvent.SetMessage(msg);
        // After the error shows for intervalErrorMsg seconds, the record text and input come back,
        // leaving every choice open.
        yield return new WaitForSeconds(intervalErrorMsg);
        SetRecordText();
        _NormalEvent.EnableInput(false);
    }

    public void OnClickRebirth()
    {
        if(isButtonSelected)
        {
            Debug.LogError("OnClickRebirth: already selected!");
            return;
        }

        _NormalEvent.DisableInput();

        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // Too few crystals (fewer than 10 by default) shows an error and leaves isButtonSelected
        // false, so the player can pick another option.
        if (playerData.CristalCount < countRestartCrystal)
        {
            // error
            StartCoroutine(ShowErrorMsg("魔石不足。"));
            return;
        }

        isButtonSelected=true;
        playerData.MinusCrystal(countRestartCrystal);
        _NormalEvent._PlayerStatus.ShowStatus(false);

        // HP全回復
        GameOverEnd(false, false, false);
    }

    public void OnClickRestartNoMinusGold()
    {
        _NormalEvent.DisableInput();
        
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        if(playerData.IsDeletedAd)
        {
            GameOverEnd(false, true, false); 
        }
        else
        {
            // The restart runs only from the video's success callback; on failure the error
            // message restores the record text and re-enables input.
            com.norriria.gameworks.SingletonMono<GameAdManager>.Instance.ShowVideo(() => { Debug.Log("视频成功"); GameOverEnd(false, true, false); }, () =>
            {
                Debug.Log("视频失败");
                StartCoroutine(ShowErrorMsg("奖励视频播放失败\n请稍后再试。"));
            });
        }
    }

    public void OnClickRestart()
    {
        if (isButtonSelected)
        {
            Debug.LogError("OnClickRestartNoMinusGold: already selected!");
            return;
        }
        isButtonSelected = true;

        _NormalEvent.DisableInput();
        
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // HP全回復、ステージリセットありで再開
        GameOverEnd(true, true, false);
    }

    public void OnClickBackTitle()
    {
        GameOverEnd(true, true, true);
    }

    private void CloseWindow()
    {
        gameOverWindow.SetActive(false);
        BuyStone.SetActive(false);
    }


    public void GameOverEnd(bool isHalfGoldLost, bool isStageReset, bool isReturnTitle)
    {
        // Clears the tint on the touch-cancel panel before the flags are applied.
        SetColorFade(0.0f);
        _NormalEvent.DisableInput();

        // Every ending heals fully and adds to the play count, whatever the flags.
        playerData.RecoveryComplete();
        if (isHalfGoldLost)
        {
            playerData.LostHalfGold();
        }
        playerData.AddPlayCount();
        //位置リセット
        if (isStageReset)
        {
            playerData.ResetMeter();
            playerData.ResetGameOver();
            // The battle flag is cleared before the saves below, so a stage reset stores an
            // out-of-battle state.
            BattleEvent.GetInstance().IsInBattle = false;
            CardManager.GetInstance().ResetCardAll();
        }

        BattleEvent.GetInstance().Save();
        playerData.Save(true);

        if (isReturnTitle)
        {
            StartMoveTitle();
        }
        else
        { 
            // When resuming, a stage reset returns to normal mode. Otherwise a battle that is
            // still flagged active is restored, which can happen only without a stage reset, since
            // the reset cleared the flag.
            soundManager.RestartBGM();
            _NormalEvent._PlayerStatus.ShowStatus(false);
            _NormalEvent.EnableInput(false);
            fadeWindowController.Hide();
            gameOverWindow.SetActive(false);
            BuyStone.SetActive(false);

            //初期イベント表示のためのフラグ
            if (isStageReset)
            {
                _NormalEvent.ResetFirstNormalEventFlag();
                // 平常時に戻る
                _NormalEvent.GetNormalMode();
            }
            else if (BattleEvent.GetInstance().IsInBattle)
            {
                // 戦闘中は状態復帰
                BattleEvent.GetInstance().RestoreBattleStatus();
            }
            else
            {
                // 平常時に戻る
                _NormalEvent.GetNormalMode();
            }
        }
    }

    public void StartMoveTitle(float wait = 0.0f)
    {
        SceneFadeManager.GetInstance().MoveScene(NormalEvent.SceneTitle);
    }
}
