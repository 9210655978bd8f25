// Stands in for ReviewManager (asks the app store for a review): records and logs the request.
using System.Collections.Generic;
using UnityEngine;

public static class ReviewManager
{
    /// <summary>The canvases passed, one per request (EngineLoop.Reset clears it).</summary>
    public static readonly List<GameObject> Requests = new List<GameObject>();

    public static void ShowReview(GameObject canvas)
    {
        Requests.Add(canvas);
        Debug.Log("ReviewManager stand-in: review requested");
    }
}
