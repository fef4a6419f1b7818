// Plays the host's part for the gameplay screen: it reads a player's commands from standard input,
// one a line, and passes them on as Unity, the main menu and the buttons would.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scene is registered before any "load" command. The sound manager is made outside a build, so
// it wakes at once and survives loads, as the main menu's would.
GameplayScene.Register();
GameplayScene.MakeSoundManager();
string line;
while ((line = Console.ReadLine()) != null) {
    // Empty entries are dropped, so a blank line gives an empty array; FirstOrDefault then returns
    // null, and the null case does nothing.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try {
        Run(words);
    } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
        Console.WriteLine("Cannot read: " + line);
    }
}

static void Run(string[] words) {
    // The handler is null until the first "load" has built a round.
    Gameplay_Script_Handler gsh = Gameplay_Script_Handler.gsh;
    switch (words.FirstOrDefault()) {
        case null:
            break;
        case "pref":
            PlayerPrefs.SetInt(words[1], int.Parse(words[2]));
            break;
        case "load":
            SceneManager.LoadScene("Level1");
            break;
        case "wait":
            // The invariant culture makes "0.5" parse the same in every locale; RunFrames turns
            // 0.5 seconds into 15 frames.
            Engine.RunFrames(float.Parse(words[1], CultureInfo.InvariantCulture));
            break;
        case "key":
            Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
            // One frame runs so that Input.GetKeyDown sees the key; RunFrames clears the key at
            // the end of that frame.
            Engine.RunFrames(1 / 30f);
            break;
        case "click":
            MethodInfo method = typeof(Gameplay_Script_Handler).GetMethod(words[1]);
            if (method == null || gsh == null) {
                Console.WriteLine("No method " + words[1] + " on a loaded round");
            } else {
                // A method without parameters gets no arguments; any other gets a single int from
                // the third word, as in "click showSecondaryObjectives 1".
                method.Invoke(gsh, method.GetParameters().Length == 0 ? null : new object[] { int.Parse(words[2]) });
            }
            break;
        case "set":
            FieldInfo field = typeof(Gameplay_Script_Handler).GetField(words[1]);
            object target = gsh;
            if (field == null || gsh == null) {
                // When the handler has no such field, or no round is loaded, the name is looked up
                // among GameConstant's static fields, which need a null target.
                field = typeof(GameConstant).GetField(words[1]);
                target = null;
            }
            if (field == null || (field.FieldType != typeof(bool) && field.FieldType != typeof(int))) {
                Console.WriteLine("No bool or int field " + words[1]);
            } else {
                // ChangeType accepts "true" or "false" for a bool and a whole number for an int;
                // other text throws FormatException, which the loop catches.
                field.SetValue(target, Convert.ChangeType(words[2], field.FieldType, CultureInfo.InvariantCulture));
            }
            break;
        case "show":
            if (gsh == null) {
                Console.WriteLine("No round loaded");
                break;
            }
            // Lists the handler's GameObject fields that are in the hierarchy, then the names of
            // the active levels.
            var active = typeof(Gameplay_Script_Handler).GetFields()
                .Where(f => f.FieldType == typeof(GameObject) && ((GameObject)f.GetValue(gsh))?.activeInHierarchy == true)
                .Select(f => f.Name)
                .Concat(gsh.totalLevels.Where(level => level.activeInHierarchy).Select(level => level.name));
            Transform timer = gsh.timeBar.transform.GetChild(0);
            Console.WriteLine("Showing: " + string.Join(", ", active));
            Console.WriteLine("Objective: " + gsh.objectives.text);
            Console.WriteLine("Timer: " + timer.GetComponent<UnityEngine.UI.Text>().text + " (TimerVal " + timer.GetComponent<TimeScript>().TimerVal + ")");
            Console.WriteLine("Car under control: " + gsh.Player.GetComponent<RCC_CarControllerV3>().canControl
                              + ", health: " + gsh.healthFiller.fillAmount);
            Console.WriteLine("XP text: " + gsh.Xptext.text + ", stars: " + gsh.stars.ea);
            Console.WriteLine("Time scale: " + Time.timeScale + ", saved XP: " + PlayerPrefs.GetInt("XP")
                              + ", unlocked level: " + PlayerPrefs.GetInt(GameConstant.unlockLevelsPref, 1));
            break;
        default:
            Console.WriteLine("Unknown command: " + string.Join(" ", words));
            break;
    }
}
