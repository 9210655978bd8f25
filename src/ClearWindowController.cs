using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window shown at the goal of the last stages and of the arena, in place of the normal
/// buttons: the way on is the warp.
/// </summary>
public class ClearWindowController : MonoBehaviour
{
    [SerializeField] GameObject clearWindow;
    [SerializeField] Text textMessage;

    bool isActive;      // the clear screen is on (its window may be hidden behind the item window)

    NormalEvent _NormalEvent;
    PlayerData playerData;
    SoundManager soundManager;

    void Awake()
    {
        _NormalEvent = NormalEvent.GetInstance();
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
    }

    public void ShowWindow()
    {
        isActive = true;
        playerData.SetClearFlag(playerData.StageNumber, true);
        // 前进 here would walk past the last stage: only the warp leads on.
        _NormalEvent.DeleteNormalImage();
        textMessage.text = string.Format("已踏破{0}！\n可传送至已开放的区域。",
            _NormalEvent._StageDataStatus.GetStageName(playerData.StageNumber));
        clearWindow.SetActive(true);
    }

    public bool IsActive()
    {
        return isActive;
    }

    /// <summary>
    /// The player has warped away (WarpWindowController).
    /// </summary>
    public void CloseWindow()
    {
        isActive = false;
        clearWindow.SetActive(false);
    }

    /// <summary>
    /// The item window has closed: the clear window comes back.
    /// </summary>
    public void OnCloseItemWindow()
    {
        clearWindow.SetActive(true);
    }

    /// <summary>
    /// 道具: the item window in place of this one.
    /// </summary>
    public void OnClickItem()
    {
        clearWindow.SetActive(false);
        _NormalEvent.GetComponent<Button>().ItemButtonClick();
    }

    /// <summary>
    /// 传送: the warp window.
    /// </summary>
    public void OnClickWarp()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        _NormalEvent.GetComponent<Button>()._WarpWindowController.WarpMode();
    }
}
