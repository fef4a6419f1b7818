/*
 * Builds the "Level1" gameplay scene in code and makes the sound manager that outlives scene
 * loads. Register stores Build with the engine under that name. A later
 * SceneManager.LoadScene("Level1") destroys every object that is not kept and then runs Build.
 * Build makes each object through Make, which parents it and sets its own active flag. The objects
 * are stored in the fields of the handler component that Build adds first. MakeSoundManager is
 * kept apart from Build because its object is made once and survives every load.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gameplay scene built in code, as the scene file would hold it, with no art: registered as
/// "Level1", the name that restart_game_play loads.
/// </summary>
public static class GameplayScene {
    /// <summary>
    /// The engine stores builders by name in a dictionary, so calling this again replaces the
    /// earlier builder. It must run before the first load of "Level1".
    /// </summary>
    public static void Register() {
        Engine.RegisterScene("Level1", Build);
    }

    /// <summary>
    /// The parent is set before SetActive, so a child made active under a hidden parent stays out
    /// of the hierarchy until that parent is shown; a null parent leaves the object at the root.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true) {
        GameObject made = new GameObject(name);
        made.transform.parent = parent?.transform;
        made.SetActive(active);
        return made;
    }

    static void Build() {
        // While a registered scene is being built, the engine holds back Awake. Every field set
        // below is therefore in place before the handler wakes in the Refresh that follows Build.
        Gameplay_Script_Handler h = Make("Gameplay").AddComponent<Gameplay_Script_Handler>();
        GameObject primary = h.primary_Canvas = Make("primary_Canvas");
        // The objective text sits under the hidden dialog, so it is in the hierarchy only while
        // the dialog shows.
        h.objective_dailoug = Make("objective_dailoug", primary, false);
        h.objectives = Make("objectives", h.objective_dailoug).AddComponent<Text>();
        h.gp_1 = Make("gp_1", primary);
        h.gp_2 = Make("gp_2", primary);
        h.gp_3 = Make("gp_3", primary);
        h.engineButton = Make("engineButton", primary, false);
        // This has no parent, so hiding primary_Canvas does not hide it.
        h.loadingScreenObject = Make("loadingScreenObject", null, false);
        h.pause_dailoug = Make("pause_dailoug", primary, false);
        h.level_fail = Make("level_fail", primary, false);
        // Both reasons start hidden under level_fail; the tests expect only one of them to be
        // shown for a given failure.
        h.hitReason = Make("hitReason", h.level_fail, false);
        h.timeoverReason = Make("timeoverReason", h.level_fail, false);
        h.rate_us_dialoug = Make("rate_us_dialoug", primary, false);
        h.RewardedVideoDialogue = Make("RewardedVideoDialogue", primary, false);
        h.RewardedVideoDialogue_timeover = Make("RewardedVideoDialogue_timeover", primary, false);
        h.timerFiller_sprite = Make("timerFiller_sprite", primary).AddComponent<Image>();
        // The bar object is kept in no field; it is reached as healthFiller.transform.parent, as
        // the tests do.
        h.healthFiller = Make("healthFiller", Make("healthBar", primary, false)).AddComponent<Image>();
        h.player_DistanceFiller = Make("player_DistanceFiller", Make("distanceBar", primary, false)).AddComponent<Image>();
        h.timeBar = Make("timeBar", primary, false);
        // timeText is the first and only child of timeBar. The tests and the example read the
        // timer as timeBar.transform.GetChild(0), so any child added to timeBar before it would
        // break that lookup.
        GameObject timeText = Make("timeText", h.timeBar);
        timeText.AddComponent<Text>();
        // TimeScript fetches the Text from its own object every frame, so both components must sit
        // on timeText.
        timeText.AddComponent<TimeScript>();
        h.countDown = Make("countDown", primary, false);
        // Children are added as count_3, count_2, count_1, so GetChild(0) is count_3.
        for (int i = 3; i > 0; i--) {
            Make("count_" + i, h.countDown, false);
        }

        // The completion canvas is a root object outside primary_Canvas, so it can show while
        // primary_Canvas is hidden.
        GameObject complete = h.level_complete_canvas = Make("level_complete_canvas", null, false);
        h.rank_first_image = Make("rank_first_image", complete, false);
        h.rank_second_image = Make("rank_second_image", complete, false);
        h.watchVideo_reward_doublexp = Make("watchVideo_reward_doublexp", complete);
        h.Xptext = Make("Xptext", complete).AddComponent<Text>();
        h.stars = Make("stars", complete).AddComponent<starFxController>();
        // There are exactly three stars, so an ea of 3 or more shows them all; the controller's
        // Update sets every star's active flag each frame.
        h.stars.starFX = new[] { Make("star_1", h.stars.gameObject), Make("star_2", h.stars.gameObject), Make("star_3", h.stars.gameObject) };

        h.RccCanvas = Make("RccCanvas");
        // The tests fetch the control scheme and camera view from this component on RccCanvas.
        h.RccCanvas.AddComponent<RCC_MobileButtons>();
        h.rccControls = Make("rccControls", h.RccCanvas, false);
        h.arrowButton = Make("arrowButton", h.RccCanvas, false);
        // Of the three control buttons, only the tilt button starts active.
        h.tiltButton = Make("tiltButton", h.RccCanvas);
        h.steeringButton = Make("steeringButton", h.RccCanvas, false);
        h.tsspawner = Make("tsspawner").AddComponent<TSTrafficSpawner>();

        // These materials have only names; the tests compare RenderSettings.skybox with them by
        // reference.
        h.forestSkybox = new Material { name = "forestSkybox" };
        h.desertSkybox = new Material { name = "desertSkybox" };
        h.snowSkybox = new Material { name = "snowSkybox" };
        h.forestlight = Make("forestlight", null, false).AddComponent<Light>();
        h.desertlight = Make("desertlight", null, false).AddComponent<Light>();
        h.snowlight = Make("snowlight", null, false).AddComponent<Light>();
        h.fogcolor_forest = new Color(0.5f, 0.7f, 0.5f, 1);
        h.fogcolor_desert = new Color(0.9f, 0.8f, 0.6f, 1);
        h.fogcolor_snow = new Color(0.9f, 0.9f, 1, 1);

        // The seconds allowed for career levels 1 to 11.
        h.timeAllow = new[] { 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190 };
        // Two vehicles, so GameConstant.vehicle_no can only index 0 or 1. Each vehicle carries the
        // Rigidbody and car controller that the tests look up on h.Player.
        h.VehicleNo = new GameObject[2];
        for (int i = 0; i < h.VehicleNo.Length; i++) {
            h.VehicleNo[i] = Make("vehicle_" + i);
            h.VehicleNo[i].AddComponent<Rigidbody>();
            h.VehicleNo[i].AddComponent<RCC_CarControllerV3>();
        }

        // The handler opens the child whose index is the level number.
        h.totalLevels_Parent = Make("totalLevels");
        // Twelve hidden children, level_0 to level_11. The tests expect career level n to open
        // child n and a race to open child 10 or 11, so both ranges must stay within these twelve.
        for (int i = 0; i < 12; i++) {
            // The level's Start calls showPrimaryObjectives, so its objective dialog opens in the
            // first frame after the level is switched on.
            LevelViewModel_Handler level = Make("level_" + i, h.totalLevels_Parent, false).AddComponent<LevelViewModel_Handler>();
            // For example, the text for index 3 reads "Level 3: reach the finish".
            level.objectiveText = "Level " + i + ": reach the finish";
            level.secObjective = new[] { "Level " + i + ": take the left turn", "Level " + i + ": cross the bridge" };
        }
        // GetChild(2) is level_2 because the children were added in index order; it is the only
        // level with a cut scene.
        LevelViewModel_Handler cutSceneLevel = h.totalLevels_Parent.transform.GetChild(2).GetComponent<LevelViewModel_Handler>();
        cutSceneLevel.containsCutScene = true;
        cutSceneLevel.cutScene = Make("cutScene", cutSceneLevel.gameObject, false);
        // The cut scene runs for 5 seconds of scaled time before cutSceneInitilized shows the
        // engine button.
        cutSceneLevel.cutSceneTime = 5;
    }

    /// <summary>
    /// Makes the sound manager that the main menu leaves behind, kept across scenes.
    /// </summary>
    public static SoundManager_Script MakeSoundManager() {
        // This call runs outside any build, so AddComponent wakes the component at once. Awake
        // sets _instance and keeps the object before this method returns. A second call makes a
        // second object, and _instance then points to the newer one.
        SoundManager_Script sound = Make("SoundManager").AddComponent<SoundManager_Script>();
        sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
        sound.effectsSource = sound.gameObject.AddComponent<AudioSource>();
        sound.resultSource = sound.gameObject.AddComponent<AudioSource>();
        sound.gpSound_2 = new AudioClip { name = "gameplay music" };
        sound.levelFail = new AudioClip { name = "level failed" };
        sound.levelComplete = new AudioClip { name = "level complete" };
        sound.buttonClick = new AudioClip { name = "click" };
        sound.countDown = new AudioClip { name = "countdown" };
        sound.engineStart = new AudioClip { name = "engine start" };
        sound.cashAddup = new AudioClip { name = "cash" };
        return sound;
    }
}
