// Stand-in for the Unity engine's static services and plain components: no physics, rendering or
// sound, only the members that this project's files call.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Time {
        public static float timeScale = 1;
        public static float deltaTime;
        internal static double now;
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    /// <summary>
    /// The saved settings, kept in memory for the life of the process.
    /// </summary>
    public static class PlayerPrefs {
        /// <summary>
        /// Values live only in this dictionary and are lost when the process ends, unlike Unity's
        /// PlayerPrefs, which are saved on the device.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out object value) && value is int number ? number : defaultValue;

        public static void SetInt(string key, int value) {
            values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "") =>
            values.TryGetValue(key, out object value) && value is string text ? text : defaultValue;

        public static void SetString(string key, string value) {
            values[key] = value;
        }

        public static void DeleteAll() {
            values.Clear();
        }
    }

    public enum KeyCode { Escape }

    public static class Input {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    public static class Handheld {
        public static void Vibrate() {
            Debug.Log("Handheld vibrates");
        }
    }

    public record struct Color(float r, float g, float b, float a) {
        public static Color white => new Color(1, 1, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
    }

    public static class RenderSettings {
        public static Material skybox;
        public static Light sun;
        public static Color fogColor;
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Rigidbody : Component {
        public bool isKinematic;
    }

    public class Light : Component { }

    public class AudioSource : Component {
        public AudioClip clip;
        public bool isPlaying;
        bool paused;

        public void Play() {
            isPlaying = true;
            paused = false;
            Debug.Log("Sound: " + clip.name);
        }

        public void Stop() {
            isPlaying = paused = false;
        }

        public void Pause() {
            paused = isPlaying;
            isPlaying = false;
        }

        public void UnPause() {
            isPlaying |= paused;
            paused = false;
        }

        public void PlayOneShot(AudioClip clip) {
            Debug.Log("Sound: " + clip.name);
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        public static void LoadScene(string sceneName) {
            // In this stub the old scene is torn down and the new one built before this returns,
            // unlike Unity, where LoadScene completes in the next frame.
            Engine.Load(sceneName);
        }
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text;
        public Color color;
    }

    public class Image : Component {
        public float fillAmount = 1;
        public Color color;
    }

    public class Button : Component { }
}
