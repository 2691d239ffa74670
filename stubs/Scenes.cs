// Stand-in for Unity's scene management and resources (UnityEngine, UnityEngine.SceneManagement):
// scenes are not files here; the host registers each by name with the code that builds its objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement {
    internal class SceneData {
        internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static List<SceneData> loaded = new List<SceneData>();
        internal static SceneData active;

        internal string name;
        internal bool isLoaded;

        internal static SceneData Load(string name) {
            var scene = new SceneData { name = name, isLoaded = true };
            loaded.Add(scene);
            active = active ?? scene;
            World.sceneForNewObjects = scene;
            try {
                builders[name]();
            } finally {
                World.sceneForNewObjects = null;
            }
            return scene;
        }
    }

    public struct Scene {
        internal SceneData data;
        public string name { get { return data == null ? null : data.name; } }
        public bool isLoaded { get { return data != null && data.isLoaded; } }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager {
        internal static List<AsyncOperation> pending = new List<AsyncOperation>();

        public static int sceneCount { get { return SceneData.loaded.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene { data = SceneData.loaded[index] }; }
        public static Scene GetSceneByName(string name) { return new Scene { data = SceneData.loaded.FirstOrDefault(s => s.name == name) }; }

        public static bool SetActiveScene(Scene scene) {
            if (!scene.isLoaded) {
                return false;
            }
            SceneData.active = scene.data;
            return true;
        }

        /// <summary>
        /// mode is ignored, so a Single load leaves the other scenes loaded just as Additive does.
        /// Unity unloads them for Single.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
            var operation = new AsyncOperation { sceneName = sceneName };
            pending.Add(operation);
            return operation;
        }

        // Leaves the loaded scenes at once; its objects are destroyed at the end of the frame.
        public static bool UnloadScene(string sceneName) {
            var scene = SceneData.loaded.FirstOrDefault(s => s.name == sceneName);
            if (scene == null) {
                return false;
            }
            scene.isLoaded = false;
            SceneData.loaded.Remove(scene);
            if (SceneData.active == scene) {
                SceneData.active = SceneData.loaded.FirstOrDefault();
            }
            foreach (var go in World.objects.Where(o => o.transform.parent == null && o.scene == scene)) {
                Object.Destroy(go);
            }
            return true;
        }

        // Builds each pending scene whose activation is allowed; the host calls it at the start of a frame.
        internal static void LoadPending() {
            foreach (var operation in pending.Where(o => o.allowSceneActivation).ToList()) {
                pending.Remove(operation);
                SceneData.Load(operation.sceneName);
                // isDone turns true in one go, and no progress value exists, unlike Unity's
                // AsyncOperation.progress.
                operation.isDone = true;
            }
        }
    }
}

namespace UnityEngine {
    public class AsyncOperation {
        internal string sceneName;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
    }

    public static class Resources {
        internal static Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static Object Load(string path) {
            return registered.TryGetValue(path, out var found) ? found : null;
        }
    }
}
