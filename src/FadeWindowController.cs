/*
 * Fades a full-screen black Image in and out with coroutines that step its alpha every
 * intervalTick seconds. FadeOut darkens from 0 up to a chosen alpha; FadeIn and Hide lighten from
 * the current alpha back to 0 and can run a callback at the end. GetInstance looks the object up
 * by its path under CanvasGame, and GameObject.Find returns only active objects, so it gives null
 * while the window is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class FadeWindowController : MonoBehaviour
{
    public delegate void OnCallback();
    private Image imageBG;
    const float intervalDefaultFade = 0.5f;
	[SerializeField] float intervalTick = 0.025f;
	public static FadeWindowController GetInstance()
	{
		var obj = GameObject.Find("CanvasGame/FadeWindow");
		if(obj != null)
		{
			return obj.GetComponent<FadeWindowController>();
		}
		return null;
	}

	void Awake()
	{
		imageBG = GetComponent<Image>();
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	/// <summary>
	/// 画面を任意の透明度にする
	/// </summary>
	/// <param name="alpha"></param>
	void SetFadeAlpha(float alpha)
	{
		imageBG.color = new Color(0, 0, 0, alpha);
	}

	/// <summary>
	/// 画面を徐々に見えなくする
	/// </summary>
	public void FadeOut(float percent, float interval)
	{
		gameObject.SetActive(true);
		StartCoroutine(StartFadeOut(percent, interval));
	}

	/// <summary>
	/// 画面を徐々に見えなくする
	/// </summary>
	IEnumerator StartFadeOut(float percent, float interval)
	{
		SetFadeAlpha(0.0f);

		gameObject.SetActive(true);

		// Steps are interval divided by tick, truncated: 2.5 / 0.025 gives 100 steps of percent /
		// 100. The final SetFadeAlpha(percent) reaches the target, even when count is 0.
		int count = (int)(interval / intervalTick);
		float plus = percent / count;
		
		for (int i = 0; i < count; i++)
		{
			SetFadeAlpha(plus * i);
			yield return new WaitForSeconds(intervalTick);
		}
		SetFadeAlpha(percent);
	}
	

	public void Hide(float interval = intervalDefaultFade)
	{
		FadeIn(interval);
	}

	/// <summary>
	/// 画面を見えるようにする
	/// </summary>
	public void FadeIn(float interval, OnCallback callback = null)
	{
		StartCoroutine(StartFadeIn(interval, callback));
	}

	/// <summary>
	/// 画面を見えるようにする
	/// </summary>
	IEnumerator StartFadeIn(float interval, OnCallback callback)
	{
		float alpha = imageBG.color.a;
		gameObject.SetActive(true);

		// The steps start from the current alpha: 0.7 over 0.5 seconds at the default tick gives
		// 20 steps of 0.035. Mathf.Max keeps alpha from going negative, and the object stays
		// active at alpha 0.
		int count = (int)(interval / intervalTick);
		float plus = alpha / count;

		for (int i = 0; i < count; i++)
		{
			SetFadeAlpha (Mathf.Max(0.0f, alpha - (plus * i)));
			yield return new WaitForSeconds(intervalTick);
		}
		SetFadeAlpha(0.0f);
		if (callback != null) callback();
	}
}
