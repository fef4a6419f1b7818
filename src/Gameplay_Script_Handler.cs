/*
 * Runs one driving level: Awake picks and activates a level, applies the saved mode, season and
 * power-ups, then a short loading screen leads into a countdown or the level's cut-scene. During
 * play, UI buttons and level objects call its public methods to pause, resume, restart, switch
 * controls or camera, and show objectives. Completion and failure share the
 * level_complete_or_fail_event guard, so only the first result is acted on; that result scores
 * stars and XP, saves progress to PlayerPrefs, and after a delay nearly freezes time and shows an
 * ad. Rewarded videos start from one of three WatchVideoClicked methods, each of which sets
 * exactly one reward flag, and RewardedVideoComplete dispatches on that flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Implements RewardedVideoListenrer so it can pass itself to AdsUtility.showRewardedVideo and
/// receive RewardedVideoComplete when a video finishes.
/// </summary>
public class Gameplay_Script_Handler : MonoBehaviour, RewardedVideoListenrer {
    #region instance Variables

    [Header("### Objective Screen ###")]
    public GameObject objective_dailoug;

    public Text objectives;

    /// <summary>
    /// Set only when the primary objective is shown, so Ok_dailoug_pressed hides the gameplay
    /// buttons for 2 seconds after that first dialog but not after secondary objectives.
    /// </summary>
    public bool showingPrimaryObjectives;

    [Header("### Assign Gameplay Button ###")]
    public GameObject gp_1;

    public GameObject gp_2;

    public GameObject gp_3;

    public GameObject engineButton;

    [Header("### Loading Screen ###")]
    public GameObject loadingScreenObject;

    [Header("### Level Paused Dialoug ###")]
    public GameObject pause_dailoug;

    [Header("### Level Failed Dialoug ###")]
    public GameObject level_fail;

    [Header("### Level Complete Dialoug ###")]
    public GameObject level_complete;

    [Header("### Level Complete Canvas ###")]
    public GameObject level_complete_canvas;

    [Header("### primary Canvas ###")]
    public GameObject primary_Canvas;

    [Header("### Total Levels in Scene ###")]
    [Header("-- No need to assign levels here automatically assigned on runtime --")]
    [SerializeField]
    public GameObject[] totalLevels;

    public GameObject totalLevels_Parent;

    [Header("###Vehicle ###")]
    public GameObject[] VehicleNo;

    [Header("### Other Gameplay Variables ###")]
    public bool level_complete_or_fail_event;

    /// <summary>
    /// Lets showAds run only once per scene load.
    /// </summary>
    public bool displayAdsOnce;

    /// <summary>
    /// Both test flags can be ticked in the Inspector; LateUpdate clears each flag and raises the
    /// matching dialog once.
    /// </summary>
    public bool level_complete_test;

    public bool level_fail_test;


    /// <summary>
    /// This class only ever sets these two flags to true; while either is set, the countdown hands
    /// over control directly instead of showing the engine button.
    /// </summary>
    public bool isRewardedVideo_hit;

    public bool isRewardedVideo_timeover;

    public bool isFuelFiller;

    public bool isNight;

    public bool isRain;

    //Power Ups Check

    public bool isDoubleReward;

    public bool isRemoveDamage;

    public bool isDoubleTime;

    public bool isNosActive;

    public bool rank_first;

    public bool rank_second;

    /// <summary>
    /// Chooses which reason panel level_fail_dailoug shows: the time-over panel when true,
    /// otherwise the hit panel.
    /// </summary>
    public bool timeoverToFail;

    public GameObject hitReason;
    public GameObject timeoverReason;

    public GameObject rate_us_dialoug;

    public int selectedLevel_Prefs;

    public int unlockedLevel_Prefs;

    public GameObject parkingFiller;


    /// <summary>
    /// Static reference to the most recently awakened handler, assigned first thing in Awake.
    /// </summary>
    public static Gameplay_Script_Handler gsh;

    public TSTrafficSpawner tsspawner;

    public Sprite parkingMap;

    public Image healthFiller;
    public Image player_DistanceFiller;

    public Image enemy_DistanceFiller;

    public GameObject RccCanvas;

    public GameObject rccControls;

    public GameObject steeringButton;

    public GameObject tiltButton;

    public GameObject arrowButton;

    public GameObject timeBar;

    public GameObject slowMoButton;

    public GameObject countDown;

    public GameObject Player;

    public Text Xptext;

    [Header("### Day/Night Variables ###")]
    public Material forestSkybox;

    public Material desertSkybox;

    public Material snowSkybox;

    public Light snowlight;

    public Light desertlight;

    public Light forestlight;

    public Color fogcolor_forest;

    public Color fogcolor_desert;

    public Color fogcolor_snow;

    public GameObject RewardedVideoDialogue;
    public GameObject RewardedVideoDialogue_timeover;

    public Image timerFiller_sprite;

    public GameObject FunButton;

    public GameObject SemulatorButton;

    public string achievment;

    /// <summary>
    /// Seconds allowed per career level, indexed by level number minus one; doubled in Awake when
    /// the DoubleTime power-up is on, and also used for the star threshold.
    /// </summary>
    public int[] timeAllow;
    public int xp;

    /// <summary>
    /// When still false at completion, the career star count gains one star.
    /// </summary>
    public bool hit_hurdle;



    public GameObject rccCamera;
    public GameObject blurImage;
    public GameObject rank_first_image;
    public GameObject rank_second_image;
    /// <summary>
    /// Hides the big banner that showAds may have opened, so it does not stay on screen once this
    /// handler is disabled.
    /// </summary>
    void OnDisable() {
        AdsUtility.hideBigBanner();
    }

    public starFxController stars;

    public Button watchVideo_reward;
    public GameObject watchVideo_reward_doublexp;

    public void RewardedAd() {
        AdsUtility.showRewardedVideo(this);
    }

    /// <summary>
    /// Time scale is restored first because the pause and result coroutines leave it at 0.00001,
    /// and Invoke runs on scaled time, so a 1-second delay would otherwise take about 100000 real
    /// seconds.
    /// </summary>
    public void RewardedVideoComplete() {
        Time.timeScale = 1;
        if (isDamage_Reward) {
            Invoke("RespawnAfterReward_Hit", 1f);
        }
        if (isTime_Reward) {

            Invoke("RespawnAfterReward_Time", 1f);
        }
        if (isDoubleXP_Reward) {

            Invoke("AfterReward_DoubleXP", 1f);
        }
    }

    /// <summary>
    /// Exactly one of these is true after any WatchVideoClicked call, which decides the reward
    /// RewardedVideoComplete grants.
    /// </summary>
    bool isDamage_Reward, isTime_Reward, isDoubleXP_Reward;

    public void WatchVideoClicked_Hit() {
        isDamage_Reward = true;
        isTime_Reward = false;
        isDoubleXP_Reward = false;
        RewardedAd();
    }

    public void WatchVideoClicked_Time() {
        isDamage_Reward = false;
        isTime_Reward = true;
        isDoubleXP_Reward = false;
        RewardedAd();
    }

    public void WatchVideoClicked_DoubleXp() {
        isDoubleXP_Reward = true;
        isDamage_Reward = false;
        isTime_Reward = false;
        RewardedAd();



    }

    /// <summary>
    /// Grants a second chance after a crash: it restarts the countdown, releases the rigidbody that
    /// the fail path made kinematic, refills health, resets the car, and adds 20 seconds to the
    /// timer.
    /// </summary>
    private void RespawnAfterReward_Hit() {
        // The countdown checks isRewardedVideo_hit only after its three 1-second waits, so setting
        // the flag on the next line still takes effect.
        StartCoroutine(counting());
        isRewardedVideo_hit = true;
        RewardedVideoDialogue.SetActive(false);
        Player.GetComponent<Rigidbody>().isKinematic = false;
        healthFiller.fillAmount = 1;
        gsh.healthFiller.color = Color.white;
        timerFiller_sprite.fillAmount = 0;
        Player.GetComponent<RCC_CarControllerV3>().ResetCar();
        timeBar.transform.GetChild(0).GetComponent<TimeScript>().TimerVal += 20f;

        RccControlsActive();
        timeBar.SetActive(true);
    }

    /// <summary>
    /// Grants more time after a time-over: it restarts the countdown, releases the car, resets it,
    /// adds 70 seconds, and turns the timer text back to white.
    /// </summary>
    private void RespawnAfterReward_Time() {
        StartCoroutine(counting());
        isRewardedVideo_timeover = true;
        RewardedVideoDialogue_timeover.SetActive(false);
        Player.GetComponent<Rigidbody>().isKinematic = false;

        Player.GetComponent<RCC_CarControllerV3>().ResetCar();

        timeBar.transform.GetChild(0).GetComponent<TimeScript>().TimerVal += 70f;
        timeBar.transform.GetChild(0).GetComponent<Text>().color = Color.white;

        RccControlsActive();
        timeBar.SetActive(true);
    }

    /// <summary>
    /// Runs the XP count-up a second time on top of the XP already saved, so a career level earns
    /// another 2200 XP.
    /// </summary>
    private void AfterReward_DoubleXP() {

        XpCalculate();
    }

    /// <summary>
    /// Shows the three countdown children one after another for about 3 seconds at normal time
    /// scale, then in the other mode or after a reward gives control at once; on a fresh career
    /// start it waits for StartEngine.
    /// </summary>
    IEnumerator counting() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.CountDownEffect();
        }
        countDown.SetActive(true);
        countDown.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        countDown.transform.GetChild(0).gameObject.SetActive(false);
        countDown.transform.GetChild(1).gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        countDown.transform.GetChild(1).gameObject.SetActive(false);
        countDown.transform.GetChild(2).gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        countDown.transform.GetChild(2).gameObject.SetActive(false);
        countDown.SetActive(false);
        // GetInt with no default returns 0 when the key is missing, so a missing mode key counts
        // as career mode.
        if (PlayerPrefs.GetInt(GameConstant.ModePref) != 0 || isRewardedVideo_hit || isRewardedVideo_timeover) {
            engineButton.SetActive(false);
            Player.GetComponent<RCC_CarControllerV3>().canControl = true;
            RccControlsActive();
        } else {
            engineButton.SetActive(true);
        }
    }

    /// <summary>
    /// Called from the engine button shown after the career countdown; it enables driving and shows
    /// the driving controls.
    /// </summary>
    public void StartEngine() {
        Player.GetComponent<RCC_CarControllerV3>().canControl = true;
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.StartEngineSound();
        }
        engineButton.SetActive(false);
        RccControlsActive();


    }
    /// <summary>
    /// Declines the reward offer: it restores time scale, raises the fail dialog (a no-op if a
    /// result was already shown), and closes the offer.
    /// </summary>
    public void CrossButton() {
        Time.timeScale = 1;
        level_fail_dailoug();
        RewardedVideoDialogue.SetActive(false);
    }
    public Image nosFiller;

    /// <summary>
    /// Sets up the scene in a fixed order: level selection, loading screen, player, audio and ads,
    /// then mode-specific HUD, traffic and timer, then season visuals, then the RemoveDamage
    /// override.
    /// </summary>
    private void Awake() {
        gsh = this;
        // The parent is enabled so the level child activated below is also active in the
        // hierarchy.
        totalLevels_Parent.SetActive(true);
        selectedLevel_Prefs = PlayerPrefs.GetInt(GameConstant.currentLevelpref, 1);
        totalLevels = new GameObject[totalLevels_Parent.transform.childCount];
        for (int i = 0; i < totalLevels_Parent.transform.childCount; i++) {
            totalLevels[i] = totalLevels_Parent.transform.GetChild(i).gameObject;
        }
        unlockedLevel_Prefs = PlayerPrefs.GetInt(GameConstant.unlockLevelsPref, 1);
        if (PlayerPrefs.GetInt(GameConstant.ModePref) != 0) {
            // The int overload of Random.Range excludes its maximum, so this yields 0 or 1 and the
            // non-career mode plays level 10 or 11.
            switch (Random.Range(0, 2)) {
                case 0:
                selectedLevel_Prefs = 10;
                break;
                case 1:
                selectedLevel_Prefs = 11;
                break;
            }
        }
        // When the saved level number is not below the number of children, no level object is
        // activated.
        if (selectedLevel_Prefs < totalLevels.Length)
            loadNextLevel(selectedLevel_Prefs);
        // The coroutine runs only up to its first 0.1-second wait here; totalLevels is already
        // filled, and Player is set before the countdown reaches it.
        StartCoroutine(loadScreenDisplay());
        Player = VehicleNo[GameConstant.vehicle_no];
        if (SoundManager_Script._instance != null)
            SoundManager_Script._instance.playMusic_Sound(SoundManager_Script._instance.gpSound_2);
        Debug.Log("Hide Banner and Log Screen Event Call Sent");
        AdsUtility.hideBanner();
        Time.timeScale = 1;
        PlayerPrefs.SetInt("ChartBoastPart", 1);
        isRemoveDamage = PlayerPrefs.GetInt("RemoveDamage") == 1;
        isDoubleTime = PlayerPrefs.GetInt("DoubleTime") == 1;
        // Career mode: health bar on, distance bar off, 16 traffic cars, and the timer starts from
        // timeAllow; for example, 60 allowed seconds become 120 with DoubleTime.
        if (PlayerPrefs.GetInt(GameConstant.ModePref) == 0) {
            healthFiller.gameObject.transform.parent.gameObject.SetActive(true);
            player_DistanceFiller.gameObject.transform.parent.gameObject.SetActive(false);
            tsspawner.totalAmountOfCars = 16;
            tsspawner.Amount = 16;
            timeBar.SetActive(true);
            if (isDoubleTime) {
                timeBar.transform.GetChild(0).GetComponent<TimeScript>().TimerVal = timeAllow[selectedLevel_Prefs - 1] * 2f;
            } else {
                timeBar.transform.GetChild(0).GetComponent<TimeScript>().TimerVal = timeAllow[selectedLevel_Prefs - 1];
            }
            CustomAnalytics.logLevelStarted("CareerMode", "Level", "" + selectedLevel_Prefs);
        } else {
            player_DistanceFiller.gameObject.transform.parent.gameObject.SetActive(true);
            healthFiller.gameObject.transform.parent.gameObject.SetActive(true);
            tsspawner.totalAmountOfCars = 6;
            tsspawner.Amount = 6;
        }
        // Season 0, 1 and 2 choose forest, desert and snow; any other value leaves the skybox, sun
        // and fog unchanged.
        if (PlayerPrefs.GetInt(GameConstant.Season) == 0)
            ForestScene();
        if (PlayerPrefs.GetInt(GameConstant.Season) == 1)
            DesertScene();
        if (PlayerPrefs.GetInt(GameConstant.Season) == 2)
            SnowScene();
        // Runs last so it overrides the health bar that both mode branches turned on.
        if (isRemoveDamage) {
            healthFiller.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Performs no range check; Awake calls it only when the index is below totalLevels.Length.
    /// </summary>
    private void loadNextLevel(int levelNumber) {
        totalLevels[levelNumber].SetActive(true);
    }

    /// <summary>
    /// Shows the loading screen for 0.1 scaled seconds, then starts either the countdown or the
    /// level's own cut-scene coroutine, depending on the level's containsCutScene flag.
    /// </summary>
    IEnumerator loadScreenDisplay() {
        loadingScreenObject.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        loadingScreenObject.SetActive(false);
        if (!totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().containsCutScene)
            StartCoroutine(counting());
        else
            StartCoroutine(totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().cutSceneInitilized());
    }

    /// <summary>
    /// Each season method sets GameConstant.area, the skybox, the sun light and the fog colour, and
    /// only ever enables its own light; Awake calls at most one of them.
    /// </summary>
    public void ForestScene() {
        GameConstant.area = 0;
        RenderSettings.skybox = forestSkybox;
        forestlight.gameObject.SetActive(true);
        RenderSettings.sun = forestlight;
        RenderSettings.fogColor = fogcolor_forest;
    }

    public void DesertScene() {
        GameConstant.area = 1;
        RenderSettings.skybox = desertSkybox;
        desertlight.gameObject.SetActive(true);
        RenderSettings.sun = desertlight;
        RenderSettings.fogColor = fogcolor_desert;
    }

    public void SnowScene() {
        GameConstant.area = 2;
        RenderSettings.skybox = snowSkybox;
        snowlight.gameObject.SetActive(true);
        RenderSettings.sun = snowlight;
        RenderSettings.fogColor = fogcolor_snow;
    }

    /// <summary>
    /// This method initializes the objective text with the primary objective of the level.
    /// This method is used to show first time primary objectives in the level.
    /// </summary>
    private void initializeObjective_Text() {
        objectives.text = totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>().objectiveText;
        objective_dailoug.SetActive(true);
        // Marks the dialog as the primary one so that closing it triggers the 2-second button
        // hide.
        showingPrimaryObjectives = true;
    }

    /// <summary>
    /// This method is used to show secondary objective in the level overrided method.
    /// </summary>
    private void initializeObjective_Text(int index) {
        // The index goes straight into secObjective without a range check.
        objectives.text = totalLevels[selectedLevel_Prefs]
            .GetComponent<LevelViewModel_Handler>()
            .secObjective[index];
        objective_dailoug.SetActive(true);
    }

    /// <summary>
    /// This method returns level view model of the current level.
    /// </summary>
    public LevelViewModel_Handler returnCurrentLevelViewModel() {
        return totalLevels[selectedLevel_Prefs].GetComponent<LevelViewModel_Handler>();
    }

    /// <summary>
    /// This method shows the primary objectives of the level.
    /// </summary>
    public void showPrimaryObjectives() {
        initializeObjective_Text();
    }

    /// <summary>
    /// This method shows the secondary objective of the level at the given index.
    /// </summary>
    public void showSecondaryObjectives(int index) {
        initializeObjective_Text(index);
    }

    /// <summary>
    /// Escape is checked every frame and pauses the game; on Android it is raised by the back
    /// button.
    /// </summary>
    void LateUpdate() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            pause_game_play();
        }
        if (level_complete_test) {
            level_complete_test = false;
            level_complete_dailoug();
        }
        if (level_fail_test) {
            level_fail_test = false;
            level_fail_dailoug();
        }
    }

    /// <summary>
    /// Saving RatedByUser as 1 stops level_complete_dailoug from showing the rate dialog again,
    /// then switches from the primary canvas to the level-complete canvas.
    /// </summary>
    public void rateUSButton() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        AdsUtility.openRateApp();
        PlayerPrefs.SetInt("RatedByUser", 1);
        level_complete_canvas.SetActive(true);
        primary_Canvas.SetActive(false);
    }

    public void hide_all_game_play_buttons() {
        gp_1.SetActive(false);
        gp_2.SetActive(false);
        gp_3.SetActive(false);
    }

    public void show_all_game_play_buttons() {
        gp_1.SetActive(true);
        gp_2.SetActive(true);
        gp_3.SetActive(true);
    }

    public void Ok_dailoug_pressed() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        objective_dailoug.SetActive(false);
        if (showingPrimaryObjectives) {
            showingPrimaryObjectives = false;
            StartCoroutine(disable_game_play_buttons_on_start(2f));
        }
    }

    /// <summary>
    /// Hides the gameplay buttons and shows them again after the given scaled time;
    /// Ok_dailoug_pressed passes 2 seconds.
    /// </summary>
    IEnumerator disable_game_play_buttons_on_start(float disable_time) {
        hide_all_game_play_buttons();
        yield return new WaitForSeconds(disable_time);
        show_all_game_play_buttons();
    }

    /// <summary>
    /// The delay coroutine is started by name so that resume_game_play can stop it by the same
    /// name.
    /// </summary>
    public void pause_game_play() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Stop();
        }
        hide_all_game_play_buttons();
        StartCoroutine("delayedTimeScaler_Pause");
        pause_dailoug.SetActive(true);
    }

    /// <summary>
    /// Waits 0.5 seconds so the pause panel appears before time is nearly stopped; the scale is set
    /// to 0.00001 rather than 0, then an interstitial is requested.
    /// </summary>
    IEnumerator delayedTimeScaler_Pause() {
        yield return new WaitForSeconds(0.5f);
        Time.timeScale = 0.00001f;
        Debug.Log("Interstitial Call Sent Now Show Ad = Pause Interstitial");
        AdsUtility.showAd();
    }

    /// <summary>
    /// Stopping the named coroutine cancels the freeze and the ad if the player resumes within 0.5
    /// seconds of pausing.
    /// </summary>
    public void resume_game_play() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.gp_Sound_Resume();
        }
        show_all_game_play_buttons();
        StopCoroutine("delayedTimeScaler_Pause");
        Time.timeScale = 1f;
        pause_dailoug.SetActive(false);
    }

    /// <summary>
    /// Always reloads the scene named Level1; which level plays is decided again in Awake from the
    /// saved level number.
    /// </summary>
    public void restart_game_play() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        Time.timeScale = 1f;
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.gameObject.transform.parent = null;
        }
        SceneManager.LoadScene("Level1");
    }

    /// <summary>
    /// The two GameConstant flags are set before loading Main_Menu so the menu opens on its home
    /// screen rather than the mode screen.
    /// </summary>
    public void home() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        GameConstant.isHomeScreen = true;
        GameConstant.isModeScreen = false;
        Time.timeScale = 1f;
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.gameObject.transform.parent = null;
        }
        SceneManager.LoadScene("Main_Menu");
    }

    public void not_now_rate() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        level_complete_canvas.SetActive(true);
        primary_Canvas.SetActive(false);
    }

    public void dont_like_rate() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        rate_us_dialoug.SetActive(false);
        level_complete_canvas.SetActive(true);
        primary_Canvas.SetActive(false);
    }

    /// <summary>
    /// Making the rigidbody kinematic freezes the car, and this happens on every call, even after a
    /// result was already shown.
    /// </summary>
    public void level_fail_dailoug() {
        Player.GetComponent<Rigidbody>().isKinematic = true;
        if (!level_complete_or_fail_event) {
            level_complete_or_fail_event = true;
            if (SoundManager_Script._instance != null) {
                SoundManager_Script._instance.gp_Sound_Stop();
                SoundManager_Script._instance.levelFail_Or_CompleteSound(SoundManager_Script._instance.levelFail);
            }
            hide_all_game_play_buttons();
            Handheld.Vibrate();
            level_fail.SetActive(true);
            if (timeoverToFail) {
                timeoverReason.SetActive(true);
            } else {
                hitReason.SetActive(true);
            }
            if (SoundManager_Script._instance != null) {
                StartCoroutine(delayedTimeScaler_CompleteFail());
            }
            CustomAnalytics.logLevelFailed("CareerMode", "Level", selectedLevel_Prefs + "");
        }
    }

    /// <summary>
    /// Stars are computed before the guard flag is set; the unlock step raises the unlocked count
    /// only when the current level equals the highest unlocked one, so finishing level 3 with 3
    /// unlocked saves 4, while replaying level 2 with 4 unlocked changes nothing.
    /// </summary>
    public void level_complete_dailoug() {
        if (!level_complete_or_fail_event) {
            Debug.Log("Chae chahiye");
            StarsCalculation();
            print("PlayerPrefs.GetInt (GameConstant.currentLevelpref, 1) +" + PlayerPrefs.GetInt(GameConstant.currentLevelpref, 1));
            level_complete_or_fail_event = true;
            if (SoundManager_Script._instance != null) {
                SoundManager_Script._instance.gp_Sound_Stop();
                SoundManager_Script._instance.levelFail_Or_CompleteSound(SoundManager_Script._instance.levelComplete);
            }
            CustomAnalytics.logLevelCompleted("CareerMode", "Level", selectedLevel_Prefs + "");
            if (PlayerPrefs.GetInt(GameConstant.currentLevelpref, 1)
                == PlayerPrefs.GetInt(GameConstant.unlockLevelsPref, 1)) {
                PlayerPrefs.SetInt(GameConstant.unlockLevelsPref,
                                            PlayerPrefs.GetInt(GameConstant.unlockLevelsPref, 1) + 1);
                unlockedLevel_Prefs = PlayerPrefs.GetInt(GameConstant.unlockLevelsPref, 1);
            }
            Handheld.Vibrate();
            hide_all_game_play_buttons();
            // On levels 4, 8, 12 and so on, a player who has not rated yet gets the rate dialog,
            // and the method returns without scoring XP; the rate buttons then show the complete
            // canvas.
            if (PlayerPrefs.GetInt(GameConstant.currentLevelpref, 1) % 4 == 0) {
                if (PlayerPrefs.GetInt("RatedByUser", 0) == 0) {
                    rate_us_dialoug.SetActive(true);
                } else {
                    StartCoroutine(delayedTimeScaler_CompleteFail());
                    level_complete_canvas.SetActive(true);
                    primary_Canvas.SetActive(false);
                    watchVideo_reward_doublexp.SetActive(true);
                    XpCalculate();
                }
                return;
            } else {
                StartCoroutine(delayedTimeScaler_CompleteFail());
                level_complete_canvas.SetActive(true);
                primary_Canvas.SetActive(false);
                watchVideo_reward_doublexp.SetActive(true);
                XpCalculate();
            }

        }
    }

    /// <summary>
    /// Result for the non-career mode: shows the rank image chosen by rank_first, hides the
    /// double-XP offer, and does not change the unlocked level count.
    /// </summary>
    public void level_complete_dailoug_Multiple() {
        if (!level_complete_or_fail_event) {
            level_complete_or_fail_event = true;
            if (SoundManager_Script._instance != null) {
                SoundManager_Script._instance.gp_Sound_Stop();
                SoundManager_Script._instance.levelFail_Or_CompleteSound(SoundManager_Script._instance.levelComplete);
            }
            Handheld.Vibrate();
            hide_all_game_play_buttons();
            watchVideo_reward_doublexp.SetActive(false);
            StartCoroutine(delayedTimeScaler_CompleteFail());
            if (rank_first) {
                rank_first_image.SetActive(true);
            } else {
                rank_second_image.SetActive(true);
            }
            level_complete_canvas.SetActive(true);
            primary_Canvas.SetActive(false);
            StarsCalculation();
            XpCalculate();
        }
    }

    /// <summary>
    /// Reloads saved XP before the count-up so each call, including the double-XP reward, adds onto
    /// the stored total.
    /// </summary>
    public void XpCalculate() {
        xp = PlayerPrefs.GetInt("XP", 0);
        StartCoroutine(XpCalculateAnim());
    }

    /// <summary>
    /// Makes 11 steps 0.1 scaled seconds apart: career adds 200 each (+2200), first rank adds 100
    /// (+1100), otherwise 50 is taken off (-550). XP is saved at every step, so leaving
    /// mid-animation keeps the partial total; the roughly 1.1-second run ends before the 4-second
    /// freeze.
    /// </summary>
    IEnumerator XpCalculateAnim() {
        if (PlayerPrefs.GetInt(GameConstant.ModePref) == 0) {
            for (int i = 0; i < 11; i++) {
                yield return new WaitForSeconds(0.1f);
                if (SoundManager_Script._instance != null) {
                    SoundManager_Script._instance.cashAddupSound();
                }
                xp += 200;
                Xptext.text = "   " + xp;
                PlayerPrefs.SetInt("XP", xp);
            }
        } else {
            if (rank_first) {
                for (int i = 0; i < 11; i++) {
                    yield return new WaitForSeconds(0.1f);
                    if (SoundManager_Script._instance != null) {
                        SoundManager_Script._instance.cashAddupSound();
                    }
                    xp += 100;
                    Xptext.text = "   " + xp;
                    PlayerPrefs.SetInt("XP", xp);
                }
            } else {
                for (int i = 0; i < 11; i++) {
                    yield return new WaitForSeconds(0.1f);
                    if (SoundManager_Script._instance != null) {
                        SoundManager_Script._instance.cashAddupSound();
                    }
                    xp -= 50;
                    Xptext.text = "   " + xp;
                    PlayerPrefs.SetInt("XP", xp);
                }
            }
        }
    }

    /// <summary>
    /// Career mode starts at 1 star, adds one when the remaining time is at least a quarter of the
    /// allowed time (integer division, so 90 allowed gives 22), and adds one if no hurdle was hit,
    /// for at most 3; the other mode gives 3 stars for first rank and 2 otherwise.
    /// </summary>
    public void StarsCalculation() {
        if (PlayerPrefs.GetInt(GameConstant.ModePref) == 0) {
            int tempStars = 1;
            if (timeBar.transform.GetChild(0).GetComponent<TimeScript>().TimerVal
                >= timeAllow[selectedLevel_Prefs - 1] / 4) {
                tempStars += 1;
            }
            if (hit_hurdle == false) {
                tempStars += 1;
            }
            stars.ea = tempStars;
        } else {
            if (rank_first) {
                stars.ea = 3;
                Debug.Log("2nd pos********** if men");
            } else {
                stars.ea = 2;

                Debug.Log("2nd pos**********");
            }
        }
    }

    /// <summary>
    /// The 4-second scaled wait lets the result sounds and the XP count-up play before time is
    /// nearly frozen and ads are shown.
    /// </summary>
    IEnumerator delayedTimeScaler_CompleteFail() {
        yield return new WaitForSeconds(4f);
        Time.timeScale = 0.00001f;
        showAds();
    }

    /// <summary>
    /// Restores time scale, stops the result sound, and sends the game to the menu's mode screen,
    /// saving Going_MainMenuPrefs as "Yes".
    /// </summary>
    public void next_button_pressed() {
        Time.timeScale = 1;
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
            SoundManager_Script._instance.Stop_levelFail_Or_CompleteSound();
        }

        GameConstant.isHomeScreen = false;
        GameConstant.isModeScreen = true;
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.gameObject.transform.parent = null;
        }

        PlayerPrefs.SetString(GameConstant.Going_MainMenuPrefs, "Yes");
        PlayerPrefs.SetInt("ChartBoastPart", 0);
        SceneManager.LoadScene("Main_Menu");
    }

    public void RccControlsActive() {
        rccControls.SetActive(true);
    }

    public void RccControlsDeActive() {
        rccControls.SetActive(false);
    }

    public void ResetCarButton() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        Player.GetComponent<RCC_CarControllerV3>().ResetCar();
    }

    /// <summary>
    /// The three control methods form a cycle: after each switch only the button for the next
    /// scheme is visible, so arrows (0) lead to tilt (1), tilt leads to steering (2), and steering
    /// leads back to arrows.
    /// </summary>
    public void ArrowsControlsActive() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        RccCanvas.GetComponent<RCC_MobileButtons>().ChangeController(0);
        arrowButton.SetActive(false);
        steeringButton.SetActive(false);
        tiltButton.SetActive(true);
    }

    public void TiltControlsActive() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        RccCanvas.GetComponent<RCC_MobileButtons>().ChangeController(1);
        tiltButton.SetActive(false);
        arrowButton.SetActive(false);
        steeringButton.SetActive(true);
    }

    public void SteeringControlsActive() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        RccCanvas.GetComponent<RCC_MobileButtons>().ChangeController(2);
        steeringButton.SetActive(false);
        arrowButton.SetActive(true);
        tiltButton.SetActive(false);
    }

    public void ChangeCameraButton() {
        if (SoundManager_Script._instance != null) {
            SoundManager_Script._instance.buttonClickSound();
        }
        RccCanvas.GetComponent<RCC_MobileButtons>().ChangeCamera();
    }

    /// <summary>
    /// Runs at most once per scene load; it saves ChartBoastPart as 1, requests an interstitial,
    /// and opens the big banner on the right, which OnDisable hides.
    /// </summary>
    void showAds() {
        if (!displayAdsOnce) {
            displayAdsOnce = true;
            PlayerPrefs.SetInt("ChartBoastPart", 1);
            Debug.Log("Interstitial Call Sent Now Show Ad = Gameplay(Fail/Complete) Interstitial");
            AdsUtility.showAd();
            AdsUtility.showBigBanner(BigBannerPosition.Right);
        }
    }

    #endregion
}
