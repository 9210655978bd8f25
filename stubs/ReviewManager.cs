// Stands in for ReviewManager (asks the app store for a review): logs the request.
using UnityEngine;

public static class ReviewManager
{
    public static void ShowReview(GameObject canvas)
    {
        Debug.Log("ReviewManager stand-in: review requested");
    }
}
