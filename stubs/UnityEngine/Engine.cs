// Stand-in for the Unity engine, not a rebuild of it: objects, components and the frame loop with
// only the members that this project's files call. Engine holds the host's hooks that the example
// and the tests use to play Unity's part: register a scene, run frames, press a key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int frame;
        static bool building;

        /// <summary>
        /// SceneManager.LoadScene(name) builds the scene with this code.
        /// </summary>
        public static void RegisterScene(string name, Action build) {
            scenes[name] = build;
        }

        /// <summary>
        /// Input.GetKeyDown(key) is true in the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) {
            keys.Add(key);
        }

        /// <summary>
        /// Runs frames of 1/30 s of unscaled time for that many seconds.
        /// </summary>
        public static void RunFrames(float seconds) {
            for (int i = (int)Math.Round(seconds * 30); i > 0; i--) {
                frame++;
                // In this stub every frame lasts a fixed 1/30 s times timeScale, unlike Unity,
                // where frame time varies. A timeScale near 0 therefore all but stops
                // WaitForSeconds. Half a second rounds to 15 frames.
                Time.deltaTime = Time.timeScale / 30f;
                Time.now += Time.deltaTime;
                foreach (MonoBehaviour b in Live()) {
                    if (!b.started) {
                        b.started = true;
                        b.Send("Start");
                    }
                }
                foreach (MonoBehaviour b in Live()) b.Send("Update");
                foreach (MonoBehaviour b in Live()) b.Resume();
                foreach (MonoBehaviour b in Live()) b.Send("LateUpdate");
                keys.Clear();
            }
        }

        static IEnumerable<MonoBehaviour> Live() {
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                if (b.live) yield return b;
            }
        }

        /// <summary>
        /// Wakes the components that have become active and disables those that no longer are.
        /// </summary>
        internal static void Refresh() {
            foreach (MonoBehaviour b in behaviours.ToArray()) {
                bool on = b.gameObject.activeInHierarchy;
                // Awake is held back while a registered scene is being built, unlike Unity, where
                // AddComponent on an active object runs Awake at once. Outside a build, Awake runs
                // at once here too.
                if (on && !b.awake && !building) {
                    b.awake = b.live = true;
                    b.Send("Awake");
                } else if (on && b.awake) {
                    b.live = true;
                } else if (!on && b.live) {
                    b.live = false;
                    b.routines.Clear();
                    b.Send("OnDisable");
                }
            }
        }

        internal static void Load(string name) {
            foreach (GameObject go in objects.ToArray()) {
                Transform root = go.transform;
                while (root.parent != null) root = root.parent;
                if (!kept.Contains(root.gameObject)) {
                    go.destroyed = true;
                    objects.Remove(go);
                }
            }
            Refresh();
            behaviours.RemoveAll(b => b.gameObject.destroyed);
            Debug.Log("Scene loaded: " + name);
            if (scenes.TryGetValue(name, out Action build)) {
                building = true;
                try {
                    build();
                } finally {
                    building = false;
                }
                Refresh();
            }
        }
    }

    public class Object {
        public string name;

        public static void DontDestroyOnLoad(Object target) {
            Engine.kept.Add(target as GameObject ?? ((Component)target).gameObject);
        }
    }

    public class GameObject : Object {
        bool self = true;
        internal bool destroyed;
        readonly List<Component> components = new List<Component>();
        public Transform transform;

        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => self;

        public bool activeInHierarchy =>
            self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            self = value;
            Engine.Refresh();
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T { name = name, gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) {
                Engine.behaviours.Add(behaviour);
                Engine.Refresh();
            }
            return component;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T found) return found;
            }
            return default;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Transform parent {
            get => parentTransform;
            set {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                Engine.Refresh();
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }

    public class MonoBehaviour : Component {
        internal bool awake, started, live;
        internal readonly List<Routine> routines = new List<Routine>();

        public static void print(object message) {
            Debug.Log(message);
        }

        /// <summary>
        /// This stub's StartCoroutine returns nothing, unlike Unity's, which returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) {
            StartCoroutine(routine, null);
        }

        public void StartCoroutine(string methodName) {
            StartCoroutine((IEnumerator)Send(methodName), methodName);
        }

        void StartCoroutine(IEnumerator routine, string name) {
            Routine started = new Routine { steps = routine, name = name };
            routines.Add(started);
            Step(started);
        }

        /// <summary>
        /// Stops the routines that were started by this method name.
        /// </summary>
        public void StopCoroutine(string methodName) {
            routines.RemoveAll(r => r.name == methodName);
        }

        public void Invoke(string methodName, float time) {
            StartCoroutine(CallLater(methodName, time));
        }

        IEnumerator CallLater(string methodName, float time) {
            yield return new WaitForSeconds(time);
            Send(methodName);
        }

        internal object Send(string methodName) {
            return GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                                null, Type.EmptyTypes, null)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal void Resume() {
            foreach (Routine r in routines.ToArray()) {
                // A routine may have been stopped by one that ran before it in this frame.
                if (live && routines.Contains(r) && Engine.frame >= r.frame && Time.now >= r.time - 1e-4) {
                    Step(r);
                }
            }
        }

        void Step(Routine r) {
            if (!r.steps.MoveNext()) {
                routines.Remove(r);
            } else if (r.steps.Current is WaitForSeconds wait) {
                r.time = Time.now + wait.seconds;
            } else {
                r.frame = Engine.frame + 1;
            }
        }

        internal class Routine {
            public IEnumerator steps;
            public int frame;
            public double time;
            public string name;
        }
    }

    public class WaitForSeconds {
        public readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}
