using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A frame animation on the Image of its own object: frames are the sprites imagePath + "01",
/// "02", ... up to frameCount, each shown for secondsPerFrame.
/// </summary>
public class SpriteAnimation : MonoBehaviour
{
    [SerializeField] int frameCount = 4;                // コマ数
    [SerializeField] float secondsPerFrame = 0.25f;     // 1コマの表示時間
    [SerializeField] bool isLoop = false;               // ループ再生
    [SerializeField] string imagePath = "Images/Animation/Walk";

    public event Action onFinished;

    int playNumber;     // counts the starts and stops, so an older run sees it has been replaced

    /// <summary>
    /// Seconds one run of the frames takes.
    /// </summary>
    public float GetAnimationSecond()
    {
        return frameCount * secondsPerFrame;
    }

    public void ShowAnimationObject()
    {
        gameObject.SetActive(true);
    }

    public void HideAnimationObject()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends a running animation where it is, without onFinished. The object stays as it is.
    /// </summary>
    public void StopAnimation()
    {
        playNumber++;
    }

    /// <summary>
    /// Starts the animation on this object's own coroutines.
    /// </summary>
    public void PlayAnimation()
    {
        ShowAnimationObject();
        StartCoroutine(StartAnimation());
    }

    /// <summary>
    /// Shows the object and steps its frames; the caller may run it on its own coroutines.
    /// </summary>
    public IEnumerator StartAnimation()
    {
        int number = ++playNumber;
        ShowAnimationObject();
        Image image = GetComponent<Image>();

        do
        {
            for (int i = 0; i < frameCount; i++)
            {
                image.sprite = Resources.Load<Sprite>(string.Format("{0}{1:00}", imagePath, i + 1));
                yield return new WaitForSeconds(secondsPerFrame);
                if (number != playNumber)
                {
                    yield break;
                }
            }
        } while (isLoop);

        if (onFinished != null)
        {
            onFinished();
        }
    }
}
