/*
 * Checks the upgrade shop, the money counter, the daytime colours and what survives a restart,
 * reading button labels and Data values after the frames that refresh them. Tests that change a
 * private setting load the scene without running a frame, so Scene.Set lands before any Start
 * runs.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 1 to 3: the upgrade shop, the money counter and the daytime colours, and what a restart keeps.
/// </summary>
public class ShopTests : GameTest
{
    /// <summary>
    /// Returns the first text on the button or on an active child, depth first.
    /// </summary>
    private static TextMeshProUGUI Label(Scene scene, string button)
    {
        return scene.Buttons[button].GetComponentInChildren<TextMeshProUGUI>();
    }

    [Fact]
    public void UpgradeButtons_ShowPrices_LockBelowThePrice_AndBuyOnTap()
    {
        Scene scene = Start();
        Assert.Contains("长度", Label(scene, "length").text);
        Assert.Contains("10米", Label(scene, "length").text);
        Assert.Contains("$50", Label(scene, "length").text);
        Assert.Contains("1条鱼", Label(scene, "strength").text);
        Assert.Contains("+$10/分钟", Label(scene, "idle").text);
        // With no money the length upgrade is locked and dimmed to 0.7 on both the image and the
        // label. A tap changes nothing, because Press returns for a non-interactable button.
        Assert.False(scene.Buttons["length"].interactable);
        Assert.Equal(0.7f, scene.Buttons["length"].image.color.a);
        Assert.Equal(0.7f, Label(scene, "length").alpha);

        scene.Buttons["length"].Press();
        Assert.Equal(10, scene.Data.LineLengthValue);

        scene.Data.IncrementMoney(60);
        Player.Frame();
        Assert.True(scene.Buttons["length"].interactable);
        Assert.Equal(1f, Label(scene, "length").alpha);
        // Buying at $50 from 60 leaves 10, which is below the next price of $75, so the button
        // locks again.
        scene.Buttons["length"].Press();
        Player.Frame();
        Assert.Equal(10, scene.Data.Money);
        Assert.Contains("15米", Label(scene, "length").text);
        Assert.Contains("$75", Label(scene, "length").text);
        Assert.False(scene.Buttons["length"].interactable);
    }

    [Fact]
    public void LineLength_AtMaxDepth_ShowsMaxAndStaysLocked()
    {
        Scene scene = Scene.Load();
        Scene.Set(scene.Game, "maxDepth", -15);
        scene.Data.IncrementMoney(1000);
        Player.Frame();
        scene.Buttons["length"].Press();
        Player.Frame();

        Assert.Contains("15米", Label(scene, "length").text);
        Assert.Contains("MAX", Label(scene, "length").text);
        Assert.False(scene.Buttons["length"].interactable);
        // At the -15 limit the second tap is refused, so only the first $50 is spent out of 1000.
        scene.Buttons["length"].Press();
        Assert.Equal(950, scene.Data.Money);
    }

    [Fact]
    public void MoneyCounter_RollsToMoney_GroupedWithSpaces()
    {
        Scene scene = Start();
        scene.Data.IncrementMoney(1234567);
        Player.Frame();
        // After one frame the counter is still rolling; 30 frames later it reads the full sum,
        // grouped with spaces.
        Assert.NotEqual("$1 234 567", scene.MoneyText.text);

        Player.Run(0.5f);
        Assert.Equal("$1 234 567", scene.MoneyText.text);
    }

    [Fact]
    public void DaytimeChange_RecolorsTheTexts_KeepingTheirAlpha()
    {
        Scene scene = Scene.Load();
        Scene.Set(scene.Game, "daytimeLengths", new[] { 1f, 1f, 1f, 1f });
        scene.RatingText.alpha = 0.5f;
        // With each daytime one second long, 126 frames reach daytime index 2. The texts take its
        // colour but keep their own alpha.
        Player.Run(2.1f);

        Assert.Equal(2, scene.Game.CurrentDayTime);
        Color sunset = scene.UI.DaytimeColors[2];
        foreach (TextMeshProUGUI text in new[] { scene.MoneyText, scene.PerfectRating, scene.RatingText, scene.RewardMoney })
            Assert.Equal((sunset.r, sunset.g, sunset.b), (text.color.r, text.color.g, text.color.b));
        Assert.Equal(0.5f, scene.RatingText.alpha);
        Assert.Equal(1f, scene.MoneyText.alpha);
    }

    [Fact]
    public void MoneyLevelsAndBait_SurviveARestart()
    {
        Scene scene = Start();
        scene.Data.IncrementMoney(100);
        Player.Frame();
        scene.Buttons["bait"].Press();
        scene.Buttons["strength"].Press();
        // Quit runs OnApplicationQuit before the saved values are read again. 100 minus the two
        // purchases leaves 30, and the immediate restart is expected to give no offline earnings.
        Player.Quit();

        scene = Start();
        Assert.Equal(30, scene.Data.Money);
        Assert.Equal(1, scene.Data.BaitOwned);
        Assert.Equal(2, scene.Data.LineStrengthValue);
        Assert.Equal(0, scene.Data.GetOfflineEarnings());
    }
}
