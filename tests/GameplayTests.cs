using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameplayTests {
    /// <summary>
    /// xUnit makes a new instance for each test, so each test redirects output into its own writer.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameplayTests() {
        Console.SetOut(output);
        GameplayScene.Register();
    }

    /// <summary>
    /// Saves the main menu's choices and loads the round, as the main menu does. Printed counts
    /// what is printed after this.
    /// </summary>
    Gameplay_Script_Handler Load(int mode, int level, params (string key, int value)[] prefs) {
        // Wiping first keeps prefs from an earlier test or round out of this one. A mode of 0 is
        // career and any other value a race.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt(GameConstant.ModePref, mode);
        PlayerPrefs.SetInt(GameConstant.currentLevelpref, level);
        foreach ((string key, int value) in prefs) {
            PlayerPrefs.SetInt(key, value);
        }
        // After a test sets _instance to null, the next Load makes a new manager; the old object
        // stays kept.
        if (SoundManager_Script._instance == null) {
            GameplayScene.MakeSoundManager();
        }
        SceneManager.LoadScene("Level1");
        // This drops the "Scene loaded" line and anything printed while the round was built and
        // woken.
        output.GetStringBuilder().Clear();
        return Gameplay_Script_Handler.gsh;
    }

    static TimeScript Timer(Gameplay_Script_Handler h) => h.timeBar.transform.GetChild(0).GetComponent<TimeScript>();

    static RCC_CarControllerV3 Car(Gameplay_Script_Handler h) => h.Player.GetComponent<RCC_CarControllerV3>();

    /// <summary>
    /// These are the indices of levels whose own flag is on, whether or not they are in the
    /// hierarchy.
    /// </summary>
    static int[] ActiveLevels(Gameplay_Script_Handler h) =>
        Enumerable.Range(0, h.totalLevels.Length).Where(i => h.totalLevels[i].activeSelf).ToArray();

    /// <summary>
    /// Counts the lines that contain the text, so two interstitials would give 2.
    /// </summary>
    int Printed(string text) => output.ToString().Split('\n').Count(line => line.Contains(text));

    [Fact]
    public void CareerRoundOpensTheLevelAndWaitsForTheEngine() {
        // Level 3 uses timeAllow[2], which is 110; Double Time makes the expected timer 220.
        Gameplay_Script_Handler h = Load(0, 3, ("DoubleTime", 1));
        Assert.Equal(new[] { 3 }, ActiveLevels(h));
        Assert.Equal(2 * h.timeAllow[2], Timer(h).TimerVal);
        Assert.Equal(16, h.tsspawner.totalAmountOfCars);
        // Half a second, 15 frames, into the countdown, count_3 shows. By 3.2 s the countdown has
        // ended and the engine button shows, but the car is not under control until StartEngine.
        Engine.RunFrames(0.5f);
        Assert.True(h.countDown.transform.GetChild(0).gameObject.activeInHierarchy);
        Engine.RunFrames(2.7f);
        Assert.False(h.countDown.activeSelf);
        Assert.True(h.engineButton.activeSelf);
        Assert.False(Car(h).canControl);
        h.StartEngine();
        Assert.True(Car(h).canControl);
        Assert.False(h.engineButton.activeSelf);
    }

    [Fact]
    public void RaceRoundOpensLevel10Or11WithControlAfterTheCountdown() {
        // In a race the test expects one of levels 10 and 11, 6 traffic cars, the distance and
        // health bars shown and the timer hidden.
        Gameplay_Script_Handler h = Load(1, 1);
        Assert.Single(ActiveLevels(h));
        Assert.Contains(ActiveLevels(h)[0], new[] { 10, 11 });
        Assert.Equal(6, h.tsspawner.totalAmountOfCars);
        Assert.True(h.player_DistanceFiller.transform.parent.gameObject.activeSelf);
        Assert.True(h.healthFiller.transform.parent.gameObject.activeSelf);
        Assert.False(h.timeBar.activeSelf);
        // After the countdown the car is under control with no engine button.
        Engine.RunFrames(3.2f);
        Assert.True(Car(h).canControl);
        Assert.False(h.engineButton.activeSelf);

        // Remove Damage hides the health bar.
        h = Load(1, 1, ("RemoveDamage", 1));
        Assert.False(h.healthFiller.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void SeasonChoosesTheScenery() {
        Gameplay_Script_Handler h = Load(0, 1, (GameConstant.Season, 1));
        Assert.Same(h.desertSkybox, RenderSettings.skybox);
        Assert.Same(h.desertlight, RenderSettings.sun);
        Assert.True(h.desertlight.gameObject.activeSelf);
        Assert.Equal(h.fogcolor_desert, RenderSettings.fogColor);
        Assert.Equal(1, GameConstant.area);

        // A Season of 5 lies outside 0 to 2. Each Load builds new materials, so the check compares
        // against this round's three materials by reference.
        h = Load(0, 1, (GameConstant.Season, 5));
        Assert.DoesNotContain(RenderSettings.skybox, new[] { h.forestSkybox, h.desertSkybox, h.snowSkybox });
        Assert.False(h.forestlight.gameObject.activeSelf || h.desertlight.gameObject.activeSelf || h.snowlight.gameObject.activeSelf);
    }

    [Fact]
    public void CutSceneRunsInsteadOfTheCountdown() {
        // Level 2 is the one GameplayScene gives a 5-second cut scene. At 1 s the cut scene shows
        // instead of the countdown; by 5.2 s it has ended and the engine button shows.
        Gameplay_Script_Handler h = Load(0, 2);
        GameObject cutScene = h.returnCurrentLevelViewModel().cutScene;
        Engine.RunFrames(1);
        Assert.True(cutScene.activeInHierarchy);
        Assert.False(h.countDown.activeSelf);
        Engine.RunFrames(4.2f);
        Assert.False(cutScene.activeSelf);
        Assert.True(h.engineButton.activeSelf);
    }

    [Fact]
    public void ObjectivesShowAndOkHidesTheButtonsFor2Seconds() {
        Gameplay_Script_Handler h = Load(0, 1);
        // Three frames are enough for the level's Start to open the objective dialog with "Level
        // 1: reach the finish".
        Engine.RunFrames(0.1f);
        Assert.True(h.objective_dailoug.activeSelf);
        Assert.Equal(h.totalLevels[1].GetComponent<LevelViewModel_Handler>().objectiveText, h.objectives.text);
        h.Ok_dailoug_pressed();
        Assert.False(h.objective_dailoug.activeSelf);
        // The buttons are still hidden after 57 frames and shown after 60, the full 2 seconds.
        Engine.RunFrames(1.9f);
        Assert.False(h.gp_1.activeSelf);
        Engine.RunFrames(0.1f);
        Assert.True(h.gp_1.activeSelf && h.gp_2.activeSelf && h.gp_3.activeSelf);
        // Index 1 shows "Level 1: cross the bridge".
        h.showSecondaryObjectives(1);
        Assert.Equal(h.returnCurrentLevelViewModel().secObjective[1], h.objectives.text);
        Assert.True(h.objective_dailoug.activeSelf);
    }

    [Fact]
    public void EscapePausesAndResumeBringsTimeBack() {
        Gameplay_Script_Handler h = Load(0, 1);
        Engine.PressKey(KeyCode.Escape);
        // One frame after the key, the pause dialog shows; time keeps its scale until half a
        // second has passed.
        Engine.RunFrames(1 / 30f);
        Assert.True(h.pause_dailoug.activeSelf);
        Assert.False(h.gp_1.activeSelf);
        Engine.RunFrames(0.4f);
        Assert.Equal(1, Time.timeScale);
        Engine.RunFrames(0.1f);
        // The scale is compared with a small bound rather than 0; the freeze prints one
        // interstitial.
        Assert.True(Time.timeScale < 0.001f);
        Assert.Equal(1, Printed("interstitial"));
        h.resume_game_play();
        Assert.Equal(1, Time.timeScale);
        Assert.False(h.pause_dailoug.activeSelf);
        Assert.True(h.gp_1.activeSelf);

        // A resume within the half second cancels the pending freeze.
        h.pause_game_play();
        Engine.RunFrames(0.2f);
        h.resume_game_play();
        Engine.RunFrames(0.5f);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void RestartHomeAndNextChangeTheScene() {
        Gameplay_Script_Handler h = Load(0, 1);
        // The old handler's object is destroyed, and a destroyed object is never in the hierarchy.
        // The kept sound manager stays.
        h.restart_game_play();
        Assert.NotSame(h, Gameplay_Script_Handler.gsh);
        Assert.False(h.gameObject.activeInHierarchy);
        Assert.Equal(1, Printed("big banner hidden"));
        Assert.True(SoundManager_Script._instance.gameObject.activeInHierarchy);

        // No Main_Menu builder is registered, so that load only destroys the round and prints its
        // line.
        Gameplay_Script_Handler.gsh.home();
        Assert.True(GameConstant.isHomeScreen);
        Assert.False(GameConstant.isModeScreen);
        Assert.Equal(1, Printed("Scene loaded: Main_Menu"));

        h = Load(0, 1);
        h.next_button_pressed();
        Assert.False(GameConstant.isHomeScreen);
        Assert.True(GameConstant.isModeScreen);
        Assert.Equal("Yes", PlayerPrefs.GetString(GameConstant.Going_MainMenuPrefs));
        Assert.Equal(1, Printed("Scene loaded: Main_Menu"));
    }

    [Fact]
    public void CareerTimerCountsDownAndTimeOverOffersAContinue() {
        Gameplay_Script_Handler h = Load(0, 1);
        // Without Double Time the allowance is the timer.
        Assert.Equal(h.timeAllow[0], Timer(h).TimerVal);
        Engine.RunFrames(1);
        Assert.InRange(Timer(h).TimerVal, 88.9f, 89.1f);
        // About 89 seconds are left; the text shows whole minutes and two-digit seconds, 89 giving
        // "1:29".
        Assert.Equal("1:29", Timer(h).GetComponent<UnityEngine.UI.Text>().text);
        // With 0.5 s left, the timer passes zero within 15 frames. TimeScript clamps it to 0, sets
        // timeoverToFail, shows the continue dialog, hides the time bar and makes the car
        // kinematic.
        Timer(h).TimerVal = 0.5f;
        Engine.RunFrames(1);
        Assert.Equal(0, Timer(h).TimerVal);
        Assert.True(h.timeoverToFail);
        Assert.True(h.RewardedVideoDialogue_timeover.activeSelf);
        Assert.False(h.timeBar.activeSelf);
        Assert.True(h.Player.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void LevelFailShowsTheReasonOnceAndFreezesAfter4Seconds() {
        Gameplay_Script_Handler h = Load(0, 1);
        // With timeoverToFail false, the hit reason shows. The later calls, including both
        // completions, change nothing.
        h.level_fail_dailoug();
        Assert.True(h.level_fail.activeSelf);
        Assert.True(h.hitReason.activeSelf);
        h.timeoverToFail = true;
        h.level_fail_dailoug();
        Assert.False(h.timeoverReason.activeSelf);
        // The guard is shared with both completions.
        h.level_complete_dailoug();
        h.level_complete_dailoug_Multiple();
        Assert.False(h.level_complete_canvas.activeSelf);
        // Time keeps its scale at 3.9 s and is frozen by 4.1 s, with one interstitial, one big
        // banner and one analytics event.
        Engine.RunFrames(3.9f);
        Assert.Equal(1, Time.timeScale);
        Engine.RunFrames(0.2f);
        Assert.True(Time.timeScale < 0.001f);
        Assert.Equal(1, Printed("interstitial"));
        Assert.Equal(1, Printed("big banner shown"));
        Assert.Equal(1, Printed("Analytics: level failed"));

        h = Load(0, 1);
        h.timeoverToFail = true;
        // Without a sound manager, the test expects the time-over reason but no freeze and no
        // interstitial even after 5 s.
        SoundManager_Script._instance = null;
        h.level_fail_dailoug();
        Assert.True(h.timeoverReason.activeSelf);
        Engine.RunFrames(5);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, Printed("interstitial"));
    }

    [Fact]
    public void CareerCompleteGivesStarsUnlocksAndCountsXp() {
        Gameplay_Script_Handler h = Load(0, 1, (GameConstant.unlockLevelsPref, 1), ("XP", 100));
        // A quarter of the allowance of 90 is 22 seconds.
        Timer(h).TimerVal = 21.9f;
        // With 21.9 s left, below the quarter of 22, the test expects 2 stars.
        h.StarsCalculation();
        Assert.Equal(2, h.stars.ea);
        Timer(h).TimerVal = 22;
        // With 22 s left but a hurdle hit, the test still expects 2 stars.
        h.hit_hurdle = true;
        h.level_complete_dailoug();
        Assert.Equal(2, h.stars.ea);
        // Completing level 1 raises the unlocked level from 1 to 2.
        Assert.Equal(2, PlayerPrefs.GetInt(GameConstant.unlockLevelsPref));
        Assert.True(h.level_complete_canvas.activeSelf);
        Assert.False(h.primary_Canvas.activeSelf);
        Assert.True(h.watchVideo_reward_doublexp.activeSelf);
        Engine.RunFrames(1.2f);
        // After 1.2 s the counted XP is saved as 2300 and shown padded with three spaces.
        Assert.Equal(2300, PlayerPrefs.GetInt("XP"));
        Assert.Equal("   2300", h.Xptext.text);
        Assert.True(h.stars.starFX[1].activeSelf && !h.stars.starFX[2].activeSelf);

        // With level 3 already unlocked, completing level 1 leaves the value at 3.
        h = Load(0, 1, (GameConstant.unlockLevelsPref, 3));
        h.level_complete_dailoug();
        Assert.Equal(3, PlayerPrefs.GetInt(GameConstant.unlockLevelsPref));
    }

    [Fact]
    public void RaceCompleteFollowsTheRank() {
        Gameplay_Script_Handler h = Load(1, 1, ("XP", 1000));
        // First place expects the first-rank image, 3 stars, no double-XP offer, and 2100 XP saved
        // from the 1000 set at load.
        h.rank_first = true;
        h.level_complete_dailoug_Multiple();
        Assert.True(h.rank_first_image.activeSelf);
        Assert.False(h.watchVideo_reward_doublexp.activeSelf);
        Assert.Equal(3, h.stars.ea);
        Engine.RunFrames(1.2f);
        Assert.Equal(2100, PlayerPrefs.GetInt("XP"));

        h = Load(1, 1, ("XP", 1000));
        // With rank_first left false, the test expects the second-rank image, 2 stars and 450 XP
        // saved.
        h.level_complete_dailoug_Multiple();
        Assert.True(h.rank_second_image.activeSelf);
        Assert.Equal(2, h.stars.ea);
        Engine.RunFrames(1.2f);
        Assert.Equal(450, PlayerPrefs.GetInt("XP"));
    }

    [Fact]
    public void RewardedVideosContinueTheRound() {
        Gameplay_Script_Handler h = Load(0, 1);
        Engine.RunFrames(3.2f);
        h.RewardedVideoDialogue.SetActive(true);
        h.healthFiller.fillAmount = 0.2f;
        Timer(h).TimerVal = 30;
        // The hit video is expected to reset the car once, refill health, put the timer at about
        // 49 and close the dialog. Control then returns after a fresh countdown with no engine
        // button.
        h.WatchVideoClicked_Hit();
        Engine.RunFrames(1.1f);
        Assert.Equal(1, Printed("put back on its wheels"));
        Assert.Equal(1, h.healthFiller.fillAmount);
        Assert.InRange(Timer(h).TimerVal, 48.5f, 49.5f);
        Assert.False(h.RewardedVideoDialogue.activeSelf);
        Engine.RunFrames(3.1f);
        Assert.True(Car(h).canControl);
        Assert.False(h.engineButton.activeSelf);

        h = Load(0, 1);
        Timer(h).TimerVal = 0.1f;
        Engine.RunFrames(0.2f);
        // The time video is expected to undo the time-over state: about 70 seconds on a white
        // timer, the bar shown and the car no longer kinematic.
        h.WatchVideoClicked_Time();
        Engine.RunFrames(1.1f);
        Assert.InRange(Timer(h).TimerVal, 69.5f, 70.1f);
        Assert.Equal(Color.white, Timer(h).GetComponent<UnityEngine.UI.Text>().color);
        Assert.True(h.timeBar.activeSelf);
        Assert.False(h.Player.GetComponent<Rigidbody>().isKinematic);
        Engine.RunFrames(3.1f);
        Assert.True(Car(h).canControl);
        Assert.False(h.engineButton.activeSelf);

        h = Load(0, 1, ("XP", 0));
        h.level_complete_dailoug();
        Engine.RunFrames(1.2f);
        // Starting from 0 XP, the double-XP video is expected to leave 4400 saved.
        h.WatchVideoClicked_DoubleXp();
        Engine.RunFrames(2.2f);
        Assert.Equal(4400, PlayerPrefs.GetInt("XP"));
    }

    [Fact]
    public void CrossButtonFailsWithTheCrashReason() {
        Gameplay_Script_Handler h = Load(0, 1);
        h.RewardedVideoDialogue.SetActive(true);
        // Closing the video dialog fails the round with the crash reason, not the time-over one.
        h.CrossButton();
        Assert.False(h.RewardedVideoDialogue.activeSelf);
        Assert.True(h.level_fail.activeSelf);
        Assert.True(h.hitReason.activeSelf);
        Assert.False(h.timeoverReason.activeSelf);
    }

    [Fact]
    public void RateDialogOnLevel4LeadsToTheCompletionCanvas() {
        Gameplay_Script_Handler h = Load(0, 4);
        // Level 4's completion shows the rate dialog before the canvas. Rating, "not now" and
        // "don't like" each lead to the completion canvas.
        h.level_complete_dailoug();
        Assert.True(h.rate_us_dialoug.activeSelf);
        Assert.False(h.level_complete_canvas.activeSelf);
        h.rateUSButton();
        Assert.Equal(1, Printed("rate page opened"));
        Assert.Equal(1, PlayerPrefs.GetInt("RatedByUser"));
        Assert.True(h.level_complete_canvas.activeSelf);
        Assert.False(h.primary_Canvas.activeSelf);

        h = Load(0, 4);
        h.level_complete_dailoug();
        h.not_now_rate();
        Assert.True(h.level_complete_canvas.activeSelf);

        h = Load(0, 4);
        h.level_complete_dailoug();
        h.dont_like_rate();
        Assert.False(h.rate_us_dialoug.activeSelf);
        Assert.True(h.level_complete_canvas.activeSelf);

        // A player who has rated goes straight to the canvas.
        h = Load(0, 4, ("RatedByUser", 1));
        h.level_complete_dailoug();
        Assert.False(h.rate_us_dialoug.activeSelf);
        Assert.True(h.level_complete_canvas.activeSelf);
    }

    [Fact]
    public void ControlButtonsCycleAndCameraAndResetWork() {
        Gameplay_Script_Handler h = Load(0, 1);
        RCC_MobileButtons buttons = h.RccCanvas.GetComponent<RCC_MobileButtons>();
        // Each scheme shows the button for the next one in the cycle: tilt shows steering,
        // steering shows arrows, and arrows shows tilt.
        h.TiltControlsActive();
        Assert.Equal(1, buttons.controller);
        Assert.True(h.steeringButton.activeSelf && !h.tiltButton.activeSelf && !h.arrowButton.activeSelf);
        h.SteeringControlsActive();
        Assert.Equal(2, buttons.controller);
        Assert.True(h.arrowButton.activeSelf && !h.steeringButton.activeSelf && !h.tiltButton.activeSelf);
        h.ArrowsControlsActive();
        Assert.Equal(0, buttons.controller);
        Assert.True(h.tiltButton.activeSelf && !h.arrowButton.activeSelf && !h.steeringButton.activeSelf);
        h.ChangeCameraButton();
        Assert.Equal(1, buttons.view);
        h.ResetCarButton();
        Assert.Equal(1, Printed("put back on its wheels"));
    }

    [Fact]
    public void InspectorTicksOpenTheirDialogOnce() {
        Gameplay_Script_Handler h = Load(0, 1);
        // Ticking the flag opens its dialog within three frames, and the flag is then cleared, so
        // the dialog opens once.
        h.level_fail_test = true;
        Engine.RunFrames(0.1f);
        Assert.True(h.level_fail.activeSelf);
        Assert.False(h.level_fail_test);

        h = Load(0, 1);
        h.level_complete_test = true;
        Engine.RunFrames(0.1f);
        Assert.True(h.level_complete_canvas.activeSelf);
        Assert.False(h.level_complete_test);
        // The completion opened by the tick logs analytics once.
        Assert.Equal(1, Printed("Analytics: level completed"));
    }
}
