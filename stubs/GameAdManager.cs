// Stands in for GameAdManager (rewarded video ads): no ad network here, so the video counts as watched unless a test sets VideoFails.
using System;
using UnityEngine;

public class GameAdManager : MonoBehaviour
{
    /// <summary>Only a test sets this, to reach the failure branches (EngineLoop.Reset clears it).</summary>
    public static bool VideoFails;

    public void ShowVideo(Action onSuccess, Action onFailure)
    {
        Debug.Log("GameAdManager stand-in: video " + (VideoFails ? "failed (test)" : "watched"));
        if (VideoFails) onFailure();
        else onSuccess();
    }
}
