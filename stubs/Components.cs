// Stand-in for Unity's components, assets, Debug and attributes (UnityEngine): keeps the state scripts set so the host can read it back.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Camera : Behaviour {
        public float fieldOfView = 60f;
        public float aspect = 16f / 9f;

        public static Camera main {
            get {
                foreach (var c in Object.FindObjectsOfType<Camera>()) {
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }

        public static Camera current { get; internal set; }

        public Ray ViewportPointToRay(Vector3 p) {
            float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var dir = new Vector3((2f * p.x - 1f) * t * aspect, (2f * p.y - 1f) * t, 1f);
            return new Ray(transform.position, (transform.rotation * dir).normalized);
        }
    }

    public class Animator : Behaviour {
        internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal Dictionary<string, int> ints = new Dictionary<string, int>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Triggers are stored as plain bools that stay set until ResetTrigger; in Unity the
        /// Animator clears a trigger when a transition consumes it.
        /// </summary>
        public void SetTrigger(string name) { bools[name] = true; }
        public void ResetTrigger(string name) { bools[name] = false; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float pitch = 1f;
        public float volume = 1f;
        internal List<AudioClip> played = new List<AudioClip>();

        /// <summary>
        /// Playing only records the clip for the host to read back and produces no sound, unlike
        /// Unity's AudioSource.
        /// </summary>
        public void Play() { Record(clip); }
        public void PlayOneShot(AudioClip clip) { Record(clip); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { Record(clip); }

        void Record(AudioClip c) {
            if (c != null) played.Add(c);
        }
    }

    public class AudioClip : Object {
        public AudioClip(string name) { this.name = name; }
    }

    public class ParticleSystem : Component {
        public int particleCount { get; private set; }

        /// <summary>
        /// Emit only adds to a counter; no particles exist or expire, unlike Unity, where
        /// particleCount falls as particles die.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    public class LineRenderer : Component {
        Vector3[] positions = new Vector3[2];

        public int positionCount {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPositions(Vector3[] newPositions) {
            Array.Copy(newPositions, positions, Math.Min(newPositions.Length, positions.Length));
        }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class Material : Object {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture tex) { textures[name] = tex; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var t) ? t : null; }
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class SpriteRenderer : Component {
        public Sprite sprite;
    }

    public class CanvasGroup : Component {
        public float alpha = 1f;
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute {
        public Type type;

        public RequireComponent(Type type) { this.type = type; }
    }
}
