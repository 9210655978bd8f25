using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The warp window: a WarpSelect cell per stage opened or after a cleared one (its entrance and,
/// once walked to, its half-way point). A cell moves the player there.
/// </summary>
public class WarpWindowController : MonoBehaviour
{
    public GameObject WarpWindow;

    [SerializeField] GameObject warpSelectTemplate;     // a WarpSelect cell, cloned for each destination
    [SerializeField] Transform warpSelectParent;        // where the cells go
    [SerializeField] SpriteAnimation warpAnimation;     // the goal's magic circle (NormalEvent's), put away when warping from the goal

    List<GameObject> listWarpSelect = new List<GameObject>();

    NormalEvent _NormalEvent;
    BattleEvent _BattleEvent;
    PlayerData playerData;
    SoundManager soundManager;

    void Awake()
    {
        _NormalEvent = NormalEvent.GetInstance();
        _BattleEvent = BattleEvent.GetInstance();
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
    }

    int GetHalfMeter(int stage)
    {
        return _NormalEvent._StageDataStatus.GetData(stage).Length / 2;
    }

    public void WarpMode()
    {
        foreach (GameObject cell in listWarpSelect)
        {
            cell.SetActive(false);
            Destroy(cell);
        }
        listWarpSelect.Clear();

        for (int stage = 1; stage <= PlayerData.MaxStage; stage++)
        {
            if (!playerData.IsStageOpened(stage) && !playerData.IsStageClear(stage - 1))
            {
                continue;
            }
            AddWarpSelect(stage, false);
            if (playerData.GetMaxStageWalkLength(stage) >= GetHalfMeter(stage))
            {
                AddWarpSelect(stage, true);
            }
        }

        _NormalEvent.GetComponent<Button>().WarpMainText.text = "要传送到哪里？";
        WarpWindow.SetActive(true);
    }

    void AddWarpSelect(int stage, bool isHalf)
    {
        GameObject cell = Instantiate(warpSelectTemplate, warpSelectParent, false);
        cell.SetActive(true);
        WarpSelect warpSelect = cell.GetComponent<WarpSelect>();
        warpSelect.StageNumber = stage;
        warpSelect.IsHalf = isHalf;
        warpSelect.Text = cell.GetComponentInChildren<Text>(true);
        warpSelect.Text.text = string.Format("{0} {1}m",
            _NormalEvent._StageDataStatus.GetStageName(stage), isHalf ? GetHalfMeter(stage) : 0);
        listWarpSelect.Add(cell);
    }

    /// <summary>
    /// 闘技場の戦闘から離脱: the fight ends as by an escape.
    /// </summary>
    void LeaveArenaBattle()
    {
        _BattleEvent.IsInBattle = false;
        _BattleEvent.DeleteBattleImage();
        CardManager.GetInstance().SetEnableCard(false);
        playerData.ResetStatusForBattleEnd(true);
        _BattleEvent.Save();
        playerData.Save(true);
    }

    /// <summary>
    /// A cell was chosen: an arena battle is left, and the player moves to that stage's entrance
    /// or half-way point behind a fade, and the normal screen is shown there.
    /// </summary>
    public void OnClickStageButton(WarpSelect warpSelect)
    {
        if (playerData.IsInArena() && _BattleEvent.IsInBattle)
        {
            LeaveArenaBattle();
        }
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        WarpWindow.SetActive(false);
        _NormalEvent.DisableInput();

        warpAnimation.StopAnimation();
        warpAnimation.HideAnimationObject();
        _NormalEvent._ClearWindowController.CloseWindow();

        playerData.StageNumber = warpSelect.StageNumber;
        playerData.MeterCount = warpSelect.IsHalf ? GetHalfMeter(warpSelect.StageNumber) : 0;
        soundManager.PlaySE(SoundManager.SE.FootStep);

        SceneFadeManager.GetInstance().FadeOut(_NormalEvent.intervalWarpFade, () =>
        {
            _NormalEvent.GetNormalMode(true);
            // Inside the arena the normal screen goes straight on to the next event, which says
            // what happens.
            if (!playerData.IsInArena())
            {
                _NormalEvent.SetMessage(string.Format("已传送至{0}。",
                    _NormalEvent._StageDataStatus.GetStageName(playerData.StageNumber)));
            }
            SceneFadeManager.GetInstance().FadeIn(_NormalEvent.intervalWarpFade, () => { });
        });
    }
}
