// Stand-in for Unity's player loop and its input, time and application state (UnityEngine).
// EngineHost holds every call that only the host makes: Unity itself would make these.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class EngineHost {
        // Clears the world, the registered scenes and resources, input and time, and reseeds Random.
        public static void Reset() {
            World.objects.Clear();
            World.pendingDestroy.Clear();
            SceneData.builders.Clear();
            SceneData.loaded.Clear();
            SceneData.active = null;
            SceneManager.pending.Clear();
            Resources.registered.Clear();
            Input.axes.Clear();
            Input.mousePosition = Vector3.zero;
            Input.pressed.Clear();
            Cursor.visible = true;
            Time.now = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Application.isPlaying = false;
            Physics.Reset();
            Random.Seed(0);
        }

        public static void RegisterScene(string name, Action build) { SceneData.builders[name] = build; }
        public static void RegisterResource(string path, Object asset) { Resources.registered[path] = asset; }
        public static void LoadScene(string name) { SceneData.Load(name); }
        public static void Seed(int seed) { Random.Seed(seed); }

        // A GameObject kept as an asset: it lives in no scene and gets no messages; what
        // Instantiate makes of it is live. Children parented under it are assets too.
        public static GameObject Prefab(string name) {
            return new GameObject(name) { isAsset = true };
        }

        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetMousePosition(Vector2 position) { Input.mousePosition = position; }
        public static void PressMouseButton(int button) { Input.pressed.Add(button); }

        public static List<AudioClip> Played(AudioSource source) { return source.played; }

        // One frame: scene loads, Start, FixedUpdate, the physics step, Update, coroutines,
        // OnRenderObject, then the destroys of the frame.
        public static void Step(float deltaTime) {
            Application.isPlaying = true;
            Time.deltaTime = deltaTime;
            Time.fixedDeltaTime = deltaTime;
            Time.now += deltaTime;
            Time.frameCount++;

            SceneManager.LoadPending();
            foreach (var behaviour in Behaviours().Where(b => !b.started)) {
                behaviour.started = true;
                Messages.Send(behaviour, "Start");
            }
            Send("FixedUpdate");
            Physics.Step();
            Send("Update");
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>()) {
                behaviour.TickCoroutines();
            }
            Camera.current = Camera.main;
            Send("OnRenderObject");
            Camera.current = null;
            World.DestroyPending();
            Input.pressed.Clear();
        }

        static List<MonoBehaviour> Behaviours() {
            return Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();
        }

        static void Send(string message) {
            foreach (var behaviour in Behaviours().Where(b => b.started)) {
                if (!behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
                    Messages.Send(behaviour, message);
                }
            }
        }
    }

    public static class Time {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; }
        public static float time { get { return (float)now; } }
        public static int frameCount { get; internal set; }
    }

    public static class Input {
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<int> pressed = new HashSet<int>();
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) { return pressed.Contains(button); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var value) ? value : 0; }
    }

    public static class Cursor {
        public static bool visible = true;
    }

    public static class Application {
        public static bool isPlaying { get; internal set; }
    }
}
