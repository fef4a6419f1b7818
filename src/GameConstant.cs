/// <summary>
/// The keys of the saved settings, each a string whose value is its own name, and the values that
/// one scene hands on to the next.
/// </summary>
public static class GameConstant {
    // 0 is career mode, any other value a race mode.
    public const string ModePref = "ModePref";
    // The level being played, from 1.
    public const string currentLevelpref = "currentLevelpref";
    // The highest unlocked level, from 1.
    public const string unlockLevelsPref = "unlockLevelsPref";
    // 0 forest, 1 desert, 2 snow.
    public const string Season = "Season";
    public const string Going_MainMenuPrefs = "Going_MainMenuPrefs";

    // The chosen vehicle, an index into the gameplay handler's VehicleNo.
    public static int vehicle_no;

    // The scenery on: 0, 1 or 2.
    public static int area;

    // The screen that the main menu opens on.
    public static bool isHomeScreen;

    public static bool isModeScreen;
}
