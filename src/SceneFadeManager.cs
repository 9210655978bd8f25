using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Fades the whole screen to black and back over a full-screen Image, and moves between scenes
/// behind a fade.
/// </summary>
public class SceneFadeManager : MonoBehaviour
{
    [SerializeField] Image imageFade;                   // 画面全体を覆う黒い画像
    [SerializeField] float intervalMoveScene = 1.0f;    // シーン移動前のフェード時間

    /// <summary>
    /// Null when no "SceneFadeManager" object is in the scene.
    /// </summary>
    public static SceneFadeManager GetInstance()
    {
        GameObject obj = GameObject.Find("SceneFadeManager");
        if (obj != null)
        {
            return obj.GetComponent<SceneFadeManager>();
        }
        return null;
    }

    void SetFadeAlpha(float alpha)
    {
        imageFade.color = new Color(0, 0, 0, alpha);
    }

    /// <summary>
    /// 画面を徐々に暗くする: from clear to black over the given seconds, then calls back.
    /// </summary>
    public void FadeOut(float interval, Action callback)
    {
        StartCoroutine(StartFade(0.0f, 1.0f, interval, callback));
    }

    /// <summary>
    /// 画面を徐々に見えるようにする: from the current darkness to clear, then calls back.
    /// </summary>
    public void FadeIn(float interval, Action callback)
    {
        StartCoroutine(StartFade(imageFade.color.a, 0.0f, interval, callback));
    }

    IEnumerator StartFade(float from, float to, float interval, Action callback)
    {
        imageFade.gameObject.SetActive(true);

        float start = Time.time;
        while (Time.time - start < interval)
        {
            SetFadeAlpha(from + (to - from) * (Time.time - start) / interval);
            yield return null;
        }
        SetFadeAlpha(to);
        imageFade.gameObject.SetActive(to > 0.0f);

        callback();
    }

    /// <summary>
    /// Fades out, then loads the named scene.
    /// </summary>
    public void MoveScene(string sceneName)
    {
        FadeOut(intervalMoveScene, () =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }
}
