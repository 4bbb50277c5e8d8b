// Stand-in for the ad SDK (no ad network here): a rewarded video is available and watched to the end, the cross
// promo and the consent screen are shown as printed lines. Only a test may make the video unavailable or closed early.
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public static class VoodooSauce
{
    internal static bool videoAvailable = true;
    internal static bool videoWatchedToEnd = true;

    /// <summary>
    /// Whether the cross promo is on the screen.
    /// </summary>
    public static bool CrossPromoShown { get; private set; }

    public static bool IsRewardedVideoAvailable()
    {
        return videoAvailable;
    }

    /// <summary>
    /// Play a rewarded video, then tell <paramref name="onComplete"/> whether it was watched to the end.
    /// </summary>
    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        Debug.Log(videoWatchedToEnd ? "ad: rewarded video watched to the end" : "ad: rewarded video closed early");
        onComplete(videoWatchedToEnd);
    }

    public static void ShowCrossPromo(float? x, float? y)
    {
        CrossPromoShown = true;
    }

    public static void HideCrossPromo()
    {
        CrossPromoShown = false;
    }

    /// <summary>
    /// Hand the purchases that the store holds back to the game.
    /// </summary>
    public static void RestorePurchases()
    {
        AppStore.RestorePurchases();
    }

    /// <summary>
    /// Open the consent screen for personal data.
    /// </summary>
    public static void ShowConsent()
    {
        Debug.Log("ad: consent screen shown");
    }
}
