/*
 * Gameplay tests. Each one launches a level built by the harness from stage counts, drives frames,
 * held presses and named buttons, then reads scene objects, UI texts and GameDetails fields. A
 * Relaunch and Launch after play checks what was saved. Others cover the menu, the save file,
 * session tracking, effects and the eases of the obstacle rotation.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Cysano;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// The scoring pieces of a stage: the children of its ShapeHolder tagged Score, in child order.
    /// </summary>
    static List<Transform> Pieces(StageScript stage) =>
        stage.GetComponentInChildren<ShapeHolder>().transform.Cast<Transform>().Where(t => t.tag == "Score").ToList();

    [Fact]
    public void LevelIsBuiltFromItsConfig()
    {
        LaunchLevel(this, Level(new[] { 5, 4, 5, 6 }));
        List<StageScript> stages = FindAll<StageScript>();
        Assert.Equal(4, stages.Count);
        for (int i = 1; i < 4; i++)
        {
            // Stage i turns i times 30 degrees. Its first move point sits on the previous stage's
            // second, within 0.01, so the path runs on without gaps.
            Assert.Equal(i * 30, stages[i].transform.eulerAngles.y, 2);
            Assert.True(Vector3.Distance(stages[i - 1].MovePos[1].transform.position, stages[i].MovePos[0].transform.position) < 0.01f);
        }
        Image[] icons = Named("StageIndicator").transform.Cast<Transform>().Select(t => t.GetComponent<Image>()).ToArray();
        Assert.Equal(4, icons.Length);
        // Only the first stage's indicator is lit, in the colour (1, 0.8, 0.2).
        Assert.Equal(new[] { true, false, false, false }, icons.Select(i => i.color == new Color(1f, 0.8f, 0.2f)));
        Assert.Equal("5", stages[0].transform.Find("StageCanvas").Find("ShapeCountText").GetComponent<Text>().text);
        // The stage shows a count of 5 yet holds four Score pieces. The first three stages also
        // hold a Diamond, and the last holds a chest.
        Assert.Equal(4, Pieces(stages[0]).Count);
        // The lit pieces take the gradient's colour at their place in the stack: 1/5 and 3/5.
        Assert.Equal(new[] { 0.8f, 0.4f }, Pieces(stages[0]).Where(p => p.GetChild(0).gameObject.layer == 0).Select(p => (float)System.Math.Round(p.GetComponent<TargetScript>()._MeshRenderer.material.color.r, 2)));
        Assert.All(stages.Take(3), s => Assert.NotNull(s.transform.Find("ShapeHolder").Find("Diamond")));
        Assert.NotNull(stages[3].transform.Find("ShapeHolder").Find("Chest(Clone)"));
    }

    [Fact]
    public void HoldingFiresABallEachIntervalUpToTheStagesBalls()
    {
        // At 0.25 seconds per ball, a 0.4 second hold gives two balls. A further 2 second hold
        // stops at the stage's three.
        LaunchLevel(this, Level(new[] { 3, 3, 3, 3 }), 0.25f);
        Hold(0.4f);
        Assert.Equal(2, PlayerScript.instance.CurrentBalls);
        Assert.False(Active("MenuPanel"));
        Hold(2f);
        Assert.Equal(3, PlayerScript.instance.CurrentBalls);
        Assert.Equal(1, GameDetails.instance.songStart);
        Assert.Equal(2, Logged("event song_start"));
    }

    /// <summary>Reopens the game scene at the second level (playerLevel 1).</summary>
    static void SecondLevel()
    {
        // playerLevel counts from 0, so 1 is the second level. Home reloads the scene, and 1.5
        // seconds let it start.
        Details.playerLevel = 1;
        Button("Home");
        FrameDriver.Advance(1.5f);
    }

    [Fact]
    public void APieceScoresLevelPlusOneAndTheDiamondAddsOne()
    {
        LaunchLevel(this, Level(new[] { 2, 3, 3, 3 }, levels: 2));
        SecondLevel();
        Transform holder = FindAll<StageScript>()[0].transform.Find("ShapeHolder");
        float y = holder.position.y;
        // At playerLevel 1 the first ball scores 1 + 1 = 2 and the stack drops by 0.5. The second
        // ball adds the diamond's 1, making 3, and clears the two-count stage.
        Hold(0.1f);
        FrameDriver.Advance(0.3f);
        Assert.Equal("2", TextOf("ScoreText"));
        Assert.Equal(y - 0.5f, holder.position.y, 2);
        Hold(0.1f);
        FrameDriver.Advance(0.3f);
        Assert.Equal("3", TextOf("ScoreText"));
        Assert.Equal("1", TextOf("DiamondText"));
        Assert.Equal(1, GameDetails.instance.totalStagesCompleted);
    }

    [Fact]
    public void ABallThatCrossedANearMissTriggerScoresTenTimes()
    {
        LaunchLevel(this, Level(new[] { 3, 3, 3, 3 }, bigAngle: 20, levels: 2));
        SecondLevel();
        Hold(0.25f);
        FrameDriver.Advance(0.1f);
        // With the big obstacle at 20 degrees the ball passes a near-miss trigger, so the level's
        // 2 points are multiplied by ten.
        Assert.Equal("20", TextOf("ScoreText"));
        Assert.Equal("Bonus\n+20", TextOf("BonusScoreText"));
    }

    [Fact]
    public void ClearingEveryStageOpensTheChestAndWinsTheLevel()
    {
        LaunchLevel(this, Level(new[] { 2, 2, 2, 2 }, levels: 2));
        // Twenty seconds of holding clear all four stages, and five more let the win sequence and
        // the level panel finish.
        Hold(20f);
        FrameDriver.Advance(5f);
        Assert.True(Active("LevelPanel"));
        Assert.Equal("Level 1", TextOf("LevelInfoText"));
        Assert.Equal("27", TextOf("LevelScoreText"));
        Assert.Equal("Best: 27", TextOf("LevelBestText"));
        Assert.Equal("10", TextOf("DiamondText"));
        // The spin counts the stack's own turn, so the chest (local 270 at the 90-degree stage)
        // ends at 180 whatever that turn was, less up to a frame's spin of 24.
        Assert.InRange(FindAll<ChestScript>()[0].transform.eulerAngles.y, 156f, 180.01f);

        Button("Play");
        FrameDriver.Advance(0.5f);
        Assert.Equal("Level 2", TextOf("CurrentLevelText"));
        // After a relaunch, the level index, best score and diamonds are read back from the data
        // folder.
        Relaunch();
        LaunchLevel(this, Level(new[] { 2, 2, 2, 2 }, levels: 2));
        Assert.Equal((1, 27, 10), (GameDetails.instance.playerLevel, GameDetails.instance.bestScore, GameDetails.instance.diamonds));
    }

    [Fact]
    public void AfterTheLastLevelTheIndexWrapsToTheFirst()
    {
        LaunchLevel(this, Level(new[] { 2, 2, 2, 2 }));
        Hold(20f);
        FrameDriver.Advance(5f);
        // With only one level, winning it sets the index back to 0 rather than past the end.
        Assert.Equal(0, GameDetails.instance.playerLevel);
        Assert.Equal(1, GameDetails.instance.songEnd);
    }

    [Fact]
    public void LastStageTakesTwentyMoreHitsAndDropsItsObstaclesAfterThePieces()
    {
        LaunchLevel(this, Level(new[] { 3, 3, 3, 3 }));
        // Setting currentStage to 3 and reloading through Home starts the run at the last stage,
        // whose count of 3 is expected to allow 22 balls.
        GameDetails.instance.currentStage = 3;
        Button("Home");
        FrameDriver.Advance(1.5f);
        Assert.Equal(22, PlayerScript.instance.MaxBalls);
        StageScript last = FindAll<StageScript>()[3];
        Hold(0.45f);
        FrameDriver.Advance(0.7f);
        // After 0.45 seconds of firing and 0.7 more, the big obstacle is gone while the level is
        // not yet complete.
        Assert.False(last.BigObstacle.activeSelf);
        Assert.False(GameDetails.instance.levelCompleted);
    }

    void FailOnTheSecondStage()
    {
        // Without video fill no revive is offered, so the hit on stage two goes straight to the
        // fail screen. Stage one, with a count of 2, is cleared first.
        IronSource.VideoFill = false;
        LaunchLevel(this, Level(new[] { 2, 3, 3, 3 }, blockFrom: 1));
        Hold(5f);
        FrameDriver.Advance(1.2f);
    }

    [Fact]
    public void AnObstacleHitWithNoVideoFailsTheLevel()
    {
        FailOnTheSecondStage();
        Assert.True(Active("LevelPanel"));
        Assert.True(Active("TryAgainText"));
        Assert.False(Active("ContinuePanel"));
        Assert.Equal(2, Logged("obtsacle=BigObstacleArm"));
        Relaunch();
        LaunchLevel(this, Level(new[] { 2, 3, 3, 3 }, blockFrom: 1));
        // The diamond taken on the first stage stays saved despite the fail.
        Assert.Equal(1, GameDetails.instance.diamonds);
    }

    [Fact]
    public void PlayAfterAFailRetriesTheLevelFromTheStart()
    {
        FailOnTheSecondStage();
        Button("Play");
        FrameDriver.Advance(0.5f);
        // Play after a fail resets score and stage to 0 instead of continuing.
        Assert.Equal((0, 0), (GameDetails.instance.currentScore, GameDetails.instance.currentStage));
        Assert.Equal("0", TextOf("ScoreText"));
    }

    [Fact]
    public void MenuButtonsToggleAndKeepTheSettings()
    {
        Launch();
        Animator menu = Named("MenuPanel").GetComponent<Animator>();
        // Each press of Settings flips the menu's SlideIn flag. The shop panel closes by itself
        // within 2.1 seconds.
        Button("Settings");
        Assert.True(menu.GetBool("SlideIn"));
        Button("Settings");
        Assert.False(menu.GetBool("SlideIn"));
        Button("Shop");
        Assert.True(Active("ShopPanel"));
        FrameDriver.Advance(2.1f);
        Assert.False(Active("ShopPanel"));
        Button("Sound");
        Button("Vibration");
        Assert.True(Active("SoundCross") && Active("VibrationCross"));
        Assert.Equal(0, AudioListener.volume);
        Button("Rate");
        Button("GDPR");
        Assert.Equal(new[] { "https://store.example/apps/game", "https://privacy.example/privacy-policy/" }, Application.openedUrls.TakeLast(2));
        FrameDriver.PressKey(KeyCode.Escape);
        FrameDriver.Step();
        Assert.True(Active("QuitPanel"));
        // The quit panel pauses play by setting the time scale to 0, and ContinueGame sets it back
        // to 1.
        Assert.Equal(0, Time.timeScale);
        Button("ContinueGame");
        Assert.Equal((false, 1f), (Active("QuitPanel"), Time.timeScale));

        Relaunch();
        Launch();
        Assert.False(GameDetails.instance.isMusicOn || GameDetails.instance.isVibrationOn);
        Assert.True(Active("SoundCross"));
        Button("QuitGame");
        Assert.True(FrameDriver.HasQuit);
    }

    [Fact]
    public void SavedProgressStartsAtTheDefaultsAndSurvivesARelaunch()
    {
        Launch();
        GameDetails d = GameDetails.instance;
        Assert.Equal((true, true, true, 0, 0, 0), (d.isMusicOn, d.isVibrationOn, d.canShowAds, d.bestScore, d.diamonds, d.playerLevel));
        d.diamonds = 5;
        d.Save();
        Relaunch();
        Launch();
        Assert.Equal(5, GameDetails.instance.diamonds);
        GameDetails.instance.diamonds = 9;
        GameDetails.instance.canShowAds = false;
        // ResetGameManager restores the defaults in memory, so diamonds go to 0 and ads are on
        // again.
        GameDetails.instance.ResetGameManager();
        Assert.Equal((0, true), (GameDetails.instance.diamonds, GameDetails.instance.canShowAds));
    }

    [System.Serializable]
    class Foreign
    {
        /// <summary>
        /// Set by the OnDeserialized callback, so it tells whether the formatter ever built an
        /// instance.
        /// </summary>
        public static bool built;
        [System.Runtime.Serialization.OnDeserialized]
        void Built(System.Runtime.Serialization.StreamingContext context) => built = true;
    }

    [Fact]
    public void ASaveFileNamingAnotherTypeIsRefused()
    {
        // Writes a BinaryFormatter save holding this test's own type, under the file name the game
        // loads. The launch must build nothing and fall back to defaults.
        using (FileStream f = File.Create(Path.Combine(data, "GameData.dat")))
            new BinaryFormatter().Serialize(f, new Foreign());
        Launch();
        Assert.False(Foreign.built);
        Assert.Equal((0, true), (GameDetails.instance.diamonds, GameDetails.instance.isMusicOn));
    }

    [Fact]
    public void QuitWritesTheSessionPropertiesAndCountsALongSession()
    {
        Launch();
        // A 30 second session before quitting writes the lvl and song_start user properties once
        // and counts one session.
        FrameDriver.Advance(30f);
        FrameDriver.Quit();
        Assert.Equal(1, Logged("user property lvl = 0"));
        Assert.Equal(1, Logged("user property song_start = 0"));
        Assert.Equal(1, GameDetails.instance.totalSessions);
        Relaunch();
        Launch();
        FrameDriver.Quit();
        // The immediate quit after the relaunch adds no session, and no session property is
        // logged.
        Assert.Equal(1, GameDetails.instance.totalSessions);
        Assert.Equal(0, Logged("user property session = "));
    }

    [Fact]
    public void EffectsFollowTheMusicAndReturnToThePool()
    {
        LaunchLevel(this, Level(new[] { 3, 3, 3, 3 }, sizes: "Two"));
        Transform ring = Named("RhythmRing").transform;
        Assert.Equal(1f, ring.localScale.x, 2);
        AudioSource music = Named("Music").GetComponent<AudioSource>();
        // Filling the music clip with 0.5 samples makes the ring grow to between 1.2 and 1.5
        // within half a second.
        music.clip.SetData(Enumerable.Repeat(0.5f, music.clip.samples).ToArray(), 0);
        FrameDriver.Advance(0.5f);
        Assert.InRange(ring.localScale.x, 1.2f, 1.5f);

        List<Transform> pieces = Pieces(FindAll<StageScript>()[0]);
        // With size type Two, the stage's two pieces alternate: layer 0 at scale 1, then layer 9
        // at scale 0.8.
        Assert.Equal(new[] { 0, 9 }, pieces.Select(p => p.GetChild(0).gameObject.layer));
        Assert.Equal(new[] { 1f, 0.8f }, pieces.Select(p => p.localScale.x));

        Transform chest = FindAll<ChestScript>()[0].transform;
        chest.GetComponent<ChestScript>().SpawnChestFX();
        Transform fx = chest.Find("ChestFX");
        FrameDriver.Advance(0.3f);
        // The chest effect is moved back under the pool object and hidden 0.3 seconds after it
        // spawns.
        Assert.Same(ObjectPooling.instance.transform, fx.parent);
        Assert.False(fx.gameObject.activeSelf);
    }

    [Fact]
    public void ThreeSizesCycleThroughTheirPattern()
    {
        LaunchLevel(this, Level(new[] { 7, 3, 3, 3 }, sizes: "Three"));
        // A count of 7 gives six pieces, expected at scales 1, 0.8, 0.6, 0.8, 1, 1 with size type
        // Three.
        Assert.Equal(new[] { 1f, 0.8f, 0.6f, 0.8f, 1f, 1f }, Pieces(FindAll<StageScript>()[0]).Select(p => p.localScale.x));
    }

    [Fact]
    public void ObstacleSpeedEasesBetweenItsPatternSteps()
    {
        var go = new GameObject("Spinner");
        var rotate = go.AddComponent<RotateScript>();
        // Two steps: a speed of 100 for half a second, then 10 for half a second.
        rotate.SetSettings(new[] { new RotationElement { Speed = 100, Duration = 0.5f }, new RotationElement { Speed = 10, Duration = 0.5f } });
        // Measures one frame's turn in degrees per second. Adding 360 before the modulo keeps a
        // turn across 0 degrees positive.
        float Speed() { float a = go.transform.localEulerAngles.y; FrameDriver.Step(); return ((go.transform.localEulerAngles.y - a + 360) % 360) / Time.deltaTime; }
        Assert.Equal(100, Speed(), 0);
        // Halfway through a slow-down or a speed-up the eases give about 74; a straight line gives 55.
        FrameDriver.Advance(1f);
        Assert.InRange(Speed(), 65, 80);
        FrameDriver.Advance(0.5f);
        Assert.Equal(10, Speed(), 0);
        FrameDriver.Advance(0.9f);
        Assert.InRange(Speed(), 65, 80);
    }
}
