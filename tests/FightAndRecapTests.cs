/*
 * Checks the fight bar, the catch recap and the main-button fade through the scene's UI calls,
 * timing each fade in frames. Player.Run(0.3f) is 18 frames at 60 per second and Run(0.5f) is 30.
 * Haptics show up only as printed lines caught by Printed.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 4, 5 and 9: the fight bar, the catch recap and hiding the main buttons.
/// </summary>
public class FightAndRecapTests : GameTest
{
    [Fact]
    public void PerfectBar_FadesInOnce_AndOutWithTheRating()
    {
        Scene scene = Start();
        scene.UI.ShowPerfectBar();
        Player.Run(0.3f);
        Assert.Equal(1f, scene.UI.PerfectGroup.alpha);
        // A second show while the bar is already fully visible must not restart the fade from
        // zero.
        scene.UI.ShowPerfectBar();
        Player.Frame();
        Assert.Equal(1f, scene.UI.PerfectGroup.alpha);

        scene.UI.HidePerfectBar();
        // The rating vanishes at once, before any frame runs, while the group itself needs the
        // full fade.
        Assert.Equal(0f, scene.PerfectRating.alpha);
        Player.Run(0.3f);
        Assert.Equal(0f, scene.UI.PerfectGroup.alpha);
    }

    [Theory]
    [InlineData(Image.FillMethod.Horizontal, Image.Origin360.Bottom, 0.25f, 100f, 50f)]
    [InlineData(Image.FillMethod.Horizontal, Image.Origin360.Right, 0.25f, -100f, 50f)]
    [InlineData(Image.FillMethod.Vertical, Image.Origin360.Left, 0.25f, 0f, -10f)]
    [InlineData(Image.FillMethod.Vertical, Image.Origin360.Top, 0.25f, 0f, 10f)]
    [InlineData(Image.FillMethod.Radial90, Image.Origin360.Bottom, 1f, 50f, 0f)]
    [InlineData(Image.FillMethod.Radial180, Image.Origin360.Right, 0.5f, 0f, 50f)]
    [InlineData(Image.FillMethod.Radial360, Image.Origin360.Left, 0.25f, 0f, -50f)]
    public void UpdatePerfectBar_PlacesTheIndicator_AndTurnsItToTheCentre(Image.FillMethod dir, Image.Origin360 origin, float value, float x, float y)
    {
        // The radial cases put the indicator on a circle of radius 50: 1 on Radial90 gives (50,
        // 0), 0.5 on Radial180 gives (0, 50), and 0.25 on Radial360 gives (0, -50).
        Scene scene = Start();
        scene.UI.PerfectDir = dir;
        scene.UI.PerfectOrigin = origin;
        scene.UI.UpdatePerfectBar(value);

        Vector3 position = scene.UI.PerfectIndicator.localPosition;
        Assert.Equal(x, position.x, 3f);
        Assert.Equal(y, position.y, 3f);
        if (dir >= Image.FillMethod.Radial90)
        {
            Quaternion r = scene.UI.PerfectIndicator.rotation;
            // Rotating the unit up vector by the indicator's rotation must give -(x, y)/50, the
            // direction back to the centre; for (50, 0) that is (-1, 0).
            System.Numerics.Vector3 up = System.Numerics.Vector3.Transform(System.Numerics.Vector3.UnitY, new System.Numerics.Quaternion(r.x, r.y, r.z, r.w));
            Assert.Equal(-x / 50f, up.X, 3f);
            Assert.Equal(-y / 50f, up.Y, 3f);
        }
    }

    [Fact]
    public void PerfectRatingAnim_KeepsPerfectForOne_HapticOnOne_ParticlesAboveHalf()
    {
        Scene scene = Start();
        // A low value of 0.25 leaves the rating blank, prints no haptic and starts no particles.
        Assert.Equal(string.Empty, Printed(() => scene.UI.PerfectRatingAnim(0.25f)));
        Assert.Equal(string.Empty, scene.PerfectRating.text);
        Assert.False(scene.PerfectRatingParticles.isEmitting);

        scene.UI.PerfectRatingAnim(0.9f);
        Assert.Equal("Nice!", scene.PerfectRating.text);
        Assert.True(scene.PerfectRatingParticles.isEmitting);

        // A full 1 gives the heavy haptic and the top rating, and 30 frames later the scale has
        // settled back at 1.
        Assert.Contains("ImpactHeavy", Printed(() => scene.UI.PerfectRatingAnim(1f)));
        Assert.Equal("Perfect!!", scene.PerfectRating.text);
        Assert.Equal(1f, scene.PerfectRating.alpha);
        Player.Run(0.5f);
        Assert.Equal(1f, scene.PerfectRating.transform.localScale.x, 3f);
    }

    [Fact]
    public void Recap_ShowsACopyPerFish_UpToMaxRecaps_ThenReusesThem()
    {
        Scene scene = Start();
        // The recap locks the main buttons, and HideRecaps resets the reward to +$0 and hides it.
        scene.UI.DoRecap(0.3f);
        Assert.False(scene.ButtonsGroup.interactable);
        scene.UI.HideRecaps();
        Assert.Equal("+$0", scene.RewardMoney.text);
        Assert.False(scene.RewardMoney.gameObject.activeSelf);

        for (int i = 1; i <= 4; i++)
            scene.UI.ShowNextRecap(new Sprite(), i, i > 1);
        FishRecap[] recaps = scene.RecapParent.GetComponentsInChildren<FishRecap>(true);
        // Four fish fill three copies, with the fourth writing over the first, so the texts read
        // x4, x2, x3 in tree order.
        Assert.Equal(new[] { "x4", "x2", "x3" }, System.Array.ConvertAll(recaps, r => r.FishQuantity.text));
        Player.Run(0.3f);
        Assert.Equal(1f, scene.RecapParent.alpha);

        scene.UI.HideRecaps();
        // After hiding, a new first fish reuses the first copy and leaves the others off. Its
        // inner group fades from 0 to 1 over AnimationDuration.
        scene.UI.ShowNextRecap(new Sprite(), 5, false);
        Assert.False(recaps[1].gameObject.activeSelf);
        CanvasGroup appearing = recaps[0].GetComponentInChildren<CanvasGroup>();
        Assert.Equal(0f, appearing.alpha);
        Player.Run(recaps[0].AnimationDuration);
        Assert.Equal(1f, appearing.alpha);

        scene.UI.FinishRecap(0.3f);
        Player.Run(0.3f);
        // FinishRecap gives the buttons back and fades the recaps out at the same time.
        Assert.Equal((1f, 0f), (scene.ButtonsGroup.alpha, scene.RecapParent.alpha));
    }

    [Fact]
    public void RareFish_PlayTheirParticlesForHalfTheAnimation_WithAHaptic()
    {
        Scene scene = Start();
        // Rarity 2 prints a medium haptic. After rarity 9 as well, the second and third particle
        // systems play while the first stays off.
        Assert.Contains("ImpactMedium", Printed(() => scene.UI.ShowNextRecap(new Sprite(), 1, true, 2)));
        scene.UI.ShowNextRecap(new Sprite(), 1, true, 9);
        Assert.Equal(new[] { false, true, true }, System.Array.ConvertAll(scene.RarityParticles, p => p.isEmitting));

        // Half of the card's AnimationDuration later, every rarity particle system has stopped.
        Player.Run(scene.RecapParent.GetComponentInChildren<FishRecap>().AnimationDuration / 2);
        Assert.Equal(new[] { false, false, false }, System.Array.ConvertAll(scene.RarityParticles, p => p.isEmitting));
    }

    [Fact]
    public void Reward_ShowsPlainAndDoubled_ThenTheRating()
    {
        Scene scene = Start();
        scene.UI.HideRecaps();
        scene.UI.UpdateReward(120);
        Assert.Equal("+$120", scene.RewardMoney.text);
        Assert.True(scene.RewardMoney.gameObject.activeSelf);
        Assert.False(scene.DoubleRewardParticles.isEmitting);

        // The doubled reward plays its particles, which stop within 30 frames.
        scene.UI.UpdateReward(240, true);
        Assert.Equal("+$240", scene.RewardMoney.text);
        Assert.True(scene.DoubleRewardParticles.isEmitting);
        Player.Run(0.5f);
        Assert.False(scene.DoubleRewardParticles.isEmitting);

        scene.UI.ShowRating();
        Assert.Equal("很棒的钓鱼!", scene.RatingText.text);
        Assert.True(scene.RatingText.gameObject.activeSelf);
    }

    [Fact]
    public void HideMain_FadesTheUpgradesOut_AndTurnsTheOptionsOff()
    {
        Scene scene = Start();
        scene.OptionsToggle.isOn = true;
        scene.Data.IncrementMoney(100);
        scene.UI.HideMain(0.3f);
        Player.Run(0.3f);

        Assert.Equal(0f, scene.ButtonsGroup.alpha);
        Assert.False(scene.OptionsToggle.isOn);
        // Press returns when any ancestor CanvasGroup is not interactable, so the bait stays
        // unbought even though 100 is there to spend.
        scene.Buttons["bait"].Press();
        Assert.Equal(0, scene.Data.BaitOwned);
    }
}
