/*
 * Runs the ad and purchase flows through the loaded scene. The ad SDK and the store are set
 * through their static fields before Start, so the first frame already sees those settings. Text
 * captured by Printed stands in for the SDK's log lines, so an empty capture means no video or
 * consent screen was shown.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Jobs 6 to 8: the collect buttons, the offline earnings and the no-ads purchase.
/// </summary>
public class AdsTests : GameTest
{
    [Fact]
    public void CollectButtons_FadeIn_WithCrossPromo_AndTheAdButtonFollowsTheVideo()
    {
        Scene scene = Start();
        // Hiding first makes the fade start from zero. Run(0.3f) is 18 frames at 60 per second,
        // which is enough to reach full alpha.
        scene.UI.HideCollectButtons(0.3f);
        scene.UI.ShowCollectButtons(0.3f);
        Player.Run(0.3f);
        Assert.Equal(1f, scene.CollectButtons.alpha);
        Assert.True(VoodooSauce.CrossPromoShown);
        Assert.True(scene.Buttons["rewarded"].interactable);
        // The ad button locks one frame after the video becomes unavailable, so its state is
        // refreshed every frame.
        VoodooSauce.videoAvailable = false;
        Player.Frame();
        Assert.False(scene.Buttons["rewarded"].interactable);

        scene.UI.HideCollectButtons(0.3f);
        Player.Run(0.3f);
        Assert.Equal(0f, scene.CollectButtons.alpha);
        Assert.False(VoodooSauce.CrossPromoShown);
    }

    [Fact]
    public void OfflineEarnings_OpenAtStart_AndThePlainCollectPaysOnceAndSavesTheTime()
    {
        // The time is saved before Start, so the scene finds the player gone five minutes, which
        // the test expects to show as +$50.
        LeftMinutesAgo(5);
        Scene scene = Start();
        Assert.True(scene.OfflineEarningsPopup.gameObject.activeSelf);
        Assert.Equal("+$50", scene.OfflineEarningsText.text);

        scene.Buttons["offline"].Press();
        Player.Run(0.4f);
        Assert.False(scene.OfflineEarningsPopup.gameObject.activeSelf);
        Assert.Equal(50, scene.Data.Money);
        Assert.Equal(0, scene.Data.GetOfflineEarnings());
    }

    [Theory]
    [InlineData(true, false, 100)]
    [InlineData(false, false, 50)]
    [InlineData(false, true, 100)]
    public void CollectDoubleOffline_PaysDoubleForAWatchedVideo_OrAtOnceWithoutAds(bool watched, bool noAds, long paid)
    {
        // In the three cases, a watched video doubles 50 to 100, a video closed early pays the
        // plain 50, and the no-ads version pays 100 without any video.
        LeftMinutesAgo(5);
        GameManager.NoAdVersion = noAds;
        VoodooSauce.videoWatchedToEnd = watched;
        Scene scene = Start();
        Assert.Equal(noAds, !scene.Buttons["double"].gameObject.activeSelf);

        string printed = Printed(() => scene.UI.CollectDoubleOffline());
        // ShowRewardedVideo always logs a line, so an empty capture proves that no video was
        // played.
        Assert.Equal(noAds, printed.Length == 0);
        Player.Run(0.4f);
        Assert.Equal(paid, scene.Data.Money);
    }

    [Fact]
    public void NoAds_IsRefusedUnpaid_ThenAPaidPurchaseRemovesTheAdsForGood()
    {
        Scene scene = Start();
        // GameTest leaves the store refusing payment, so the first tap buys nothing.
        Assert.Contains("refused", Printed(() => scene.Buttons["noads"].Press()));
        Assert.False(GameManager.NoAdVersion);
        Assert.True(scene.Buttons["noads"].gameObject.activeSelf);

        AppStore.pays = true;
        scene.Buttons["noads"].Press();
        Assert.False(scene.Buttons["noads"].gameObject.activeSelf);

        // Loading again without deleting saved values checks that the purchase still holds after a
        // restart.
        scene = Start();
        Assert.False(scene.Buttons["noads"].gameObject.activeSelf);
        scene.UI.ShowCollectButtons(0.3f);
        Player.Frame();
        Assert.False(VoodooSauce.CrossPromoShown);
        Assert.False(scene.Buttons["rewarded"].gameObject.activeSelf);
        Assert.Equal(string.Empty, Printed(() => scene.UI.ShowGDPR()));
    }

    [Fact]
    public void RestorePurchases_GivesTheNoAdsBack()
    {
        // The store already owns the product, so restoring hands it back without paying.
        AppStore.owned.Add("test.noads");
        Scene scene = Start();
        scene.Buttons["restore"].Press();
        Assert.True(GameManager.NoAdVersion);
        Assert.False(scene.Buttons["noads"].gameObject.activeSelf);
    }

    [Fact]
    public void ShowGDPR_OpensTheConsentScreen()
    {
        Scene scene = Start();
        Assert.Contains("consent", Printed(() => scene.Buttons["gdpr"].Press()));
    }
}
