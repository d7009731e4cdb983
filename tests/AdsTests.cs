/*
 * Tests of reward videos and interstitials. Each test launches the app through the harness, drives
 * frames and named buttons, and reads the ad counters in GameDetails, the log and the IronSource
 * switches that Relaunch resets. Relaunch followed by Launch checks that the counters were saved
 * to the test's data folder.
 */
using System.Collections.Generic;
using Cysano;
using Evvezo.Utils;
using UnityEngine;
using Xunit;

public class AdsTests : GameTest
{
    /// <summary>
    /// Every stage's big obstacle blocks the path (blockFrom 0), so the ball fired by the 0.1
    /// second hold hits it within the next 1.1 seconds.
    /// </summary>
    void HitAnObstacle()
    {
        LaunchLevel(this, Level(new[] { 3, 3, 3, 3 }, blockFrom: 0));
        Hold(0.1f);
        FrameDriver.Advance(1.1f);
    }

    [Fact]
    public void AWatchedVideoRevivesThePlayerAtTheStage()
    {
        // The skip button is hidden at first and shows after 1.5 more seconds. A revive video then
        // restores the stage's balls and restarts the music from its start.
        HitAnObstacle();
        Assert.True(Active("ContinuePanel"));
        Assert.False(Active("SkipBtn"));
        FrameDriver.Advance(1.5f);
        Assert.True(Active("SkipBtn"));
        Button("ReviveVideo");
        Assert.False(Active("ContinuePanel") || Active("LevelPanel"));
        Assert.True(PlayerScript.instance.CanShoot);
        Assert.False(GameDetails.instance.levelFailed);
        Assert.Equal(PlayerScript.instance.BallScore, PlayerScript.instance.CurrentBalls);
        Assert.Equal((1, 1, 1), (GameDetails.instance.totalClickOnRewardAds, GameDetails.instance.totalRewardAdsShown, GameDetails.instance.totalRewardAdsFinished));
        Assert.Equal(1f, Time.timeScale);
        AudioSource music = Named("Music").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.InRange(music.time, 0f, 0.1f);
        Assert.Equal(2, Logged("event videoads_finish {reward=Revive}"));
        Relaunch();
        Launch();
        Assert.Equal(1, GameDetails.instance.totalRewardAdsFinished);
    }

    [Fact]
    public void ADiamondReviveNeedsNoVideo()
    {
        HitAnObstacle();
        Button("DiamondRevive");
        FrameDriver.Advance(3f);
        Assert.False(Active("ContinuePanel") || Active("LevelPanel"));
        Assert.True(PlayerScript.instance.CanShoot);
        Assert.Equal(0, GameDetails.instance.totalClickOnRewardAds);
    }

    [Theory]
    [InlineData("closed early")]
    [InlineData("show failed")]
    [InlineData("countdown ran out")]
    [InlineData("panel closed")]
    public void AReviveWithoutItsRewardEndsInTheFailScreen(string way)
    {
        // The IronSource switches are set after the hit but before the button, so they act on the
        // video that the button starts. With no button pressed, three seconds let the revive
        // countdown run out.
        HitAnObstacle();
        IronSource.CloseVideoEarly = way == "closed early";
        IronSource.VideoShowFails = way == "show failed";
        if (way == "countdown ran out") FrameDriver.Advance(3f);
        else Button(way == "panel closed" ? "CloseRevivePanel" : "ReviveVideo");
        Assert.True(Active("LevelPanel") && Active("TryAgainText"));
        Assert.False(Active("ContinuePanel"));
        FrameDriver.Advance(3f);
        Assert.Equal(2, Logged("event song_fail"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void InterstitialsWaitForTheFirstDelayTheGapTheGamesAndTheVideo()
    {
        Launch(new Dictionary<string, string> { ["FIRST_INTERSTITIAL_DELAY"] = "2", ["BWT_INTERSTITIAL_DELAY"] = "5", ["MAXGAMES_INTERSTITIAL_DELAY"] = "1", ["REWARD_INTERSTITIAL_DELAY"] = "8" });
        int Shown() => GameDetails.instance.totalFullAdsShown;
        // Sets the games count, reopens the game scene through Home and runs one frame.
        void Reload(int gamesPlayed)
        {
            GameDetails.instance.gamesPlayed = gamesPlayed;
            Button("Home");
            FrameDriver.Step();
        }
        // With MAXGAMES 1, Reload(0) shows nothing, and Reload(1) shows one ad and sets
        // gamesPlayed back to 0. The next Reload falls inside the 5 second gap. A reward video
        // marked at this moment holds ads back for 8 seconds, and canShowAds false stops them
        // outright.
        Assert.Equal(0, Shown());
        FrameDriver.Advance(2f);
        Reload(0);
        Assert.Equal(0, Shown());
        Reload(1);
        Assert.Equal((1, 0), (Shown(), GameDetails.instance.gamesPlayed));
        Reload(1);
        Assert.Equal(1, Shown());
        FrameDriver.Advance(5f);
        GameDetails.instance.rewardAdsShown = true;
        GameDetails.instance.btwRewardAdsDelay = Time.realtimeSinceStartup;
        Reload(1);
        Assert.Equal(1, Shown());
        FrameDriver.Advance(8f);
        Reload(1);
        Assert.Equal(2, Shown());
        FrameDriver.Advance(6f);
        GameDetails.instance.canShowAds = false;
        Reload(1);
        Assert.Equal(2, Shown());
        Relaunch();
        Launch();
        Assert.Equal(2, GameDetails.instance.totalFullAdsShown);
    }

    [Fact]
    public void RemoteDelaysOverrideOnlyWhenTheyParseAboveZero()
    {
        // The values abc, 0 and -5 leave the defaults of 30 that Relaunch set, while 3 replaces
        // the default of 2.
        Launch(new Dictionary<string, string> { ["FIRST_INTERSTITIAL_DELAY"] = "abc", ["BWT_INTERSTITIAL_DELAY"] = "0", ["MAXGAMES_INTERSTITIAL_DELAY"] = "3", ["REWARD_INTERSTITIAL_DELAY"] = "-5", ["SKIP_BUTTON_TIME"] = "abc", ["FIRE_RATE"] = "abc" });
        Assert.Equal((30, 30, 3, 30), (ConfigScript.FIRST_INTERSTITIAL_DELAY, ConfigScript.BWT_INTERSTITIAL_DELAY, ConfigScript.MAXGAMES_INTERSTITIAL_DELAY, ConfigScript.REWARD_INTERSTITIAL_DELAY));
    }

    [Fact]
    public void ThreeFailedInterstitialLoadsStopTheRetries()
    {
        Launch();
        IronSource.InterstitialFill = false;
        // With no fill, each ShowInterstitial call logs three failed loads and then stops.
        AdHelper.Instance.ShowInterstitial(null);
        Assert.Equal(3, Logged("interstitial not loaded"));
        AdHelper.Instance.ShowInterstitial(null);
        Assert.Equal(6, Logged("interstitial not loaded"));
    }
}
