using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The magic-stone (crystal) window: shows how many the player holds and sells a pack of them;
/// closing it calls back the one that opened it.
/// </summary>
public class StoneAddController : MonoBehaviour
{
    public GameObject StoneAddWindow;

    [SerializeField] Text textCrystal;      // 所持魔石数
    [SerializeField] Purchaser purchaser;

    Action onClose;

    public void StoneAddMode(Action onClose)
    {
        this.onClose = onClose;
        ShowCrystal(string.Empty);
        StoneAddWindow.SetActive(true);
    }

    void ShowCrystal(string message)
    {
        textCrystal.text = string.Format("持有魔石：{0}个", PlayerData.GetInstance().CristalCount) + message;
    }

    /// <summary>
    /// 魔石購入: one pack through the store; a failure is told under the count.
    /// </summary>
    public void OnClickBuyCrystal()
    {
        SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
        purchaser.BuyItem(Purchaser.Type.Crystal, (type, isSuccess, reason) =>
        {
            ShowCrystal(isSuccess ? string.Empty : "\n" + purchaser.GetErrorMessage(reason));
        });
    }

    /// <summary>
    /// The game-over window's stone button: the same window, with nobody to call back.
    /// </summary>
    public void OnClickStoneAdd()
    {
        SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
        StoneAddMode(null);
    }

    public void OnClickClose()
    {
        SoundManager.GetInstance().PlaySE(SoundManager.SE.ButtonPush);
        StoneAddWindow.SetActive(false);
        if (onClose != null)
        {
            onClose();
        }
    }
}
