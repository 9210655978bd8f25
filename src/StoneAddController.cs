using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The magic-stone (crystal) window: shows how many the player holds; closing it calls back the
/// one that opened it.
/// </summary>
public class StoneAddController : MonoBehaviour
{
    public GameObject StoneAddWindow;

    [SerializeField] Text textCrystal;      // 所持魔石数

    Action onClose;

    public void StoneAddMode(Action onClose)
    {
        this.onClose = onClose;
        textCrystal.text = string.Format("持有魔石：{0}个", PlayerData.GetInstance().CristalCount);
        StoneAddWindow.SetActive(true);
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
