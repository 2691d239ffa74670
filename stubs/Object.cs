// Stand-in for Unity's object model (UnityEngine): objects, components, transforms, messages,
// coroutines, deferred destruction, serialized defaults and Instantiate's copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public class Object {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }

        public static void Destroy(Object obj) {
            if (!IsNull(obj) && !World.pendingDestroy.Contains(obj)) {
                World.pendingDestroy.Add(obj);
            }
        }

        public static T Instantiate<T>(T original) where T : Object {
            // Only a GameObject may be passed: a component makes this cast throw
            // InvalidCastException, whereas Unity copies the component's GameObject and returns
            // the copied component.
            return (T)(Object)Copier.CopyHierarchy((GameObject)(Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            // The same cast as the overload above, so a component is not accepted here either.
            var copy = Copier.CopyHierarchy((GameObject)(Object)original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            // Only components are searched, so asking for GameObject gives an empty array here,
            // while Unity returns the active GameObjects.
            return World.Live().SelectMany(go => go.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal SceneData scene;
        internal bool isAsset;
        bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) {
            this.name = name;
            scene = World.sceneForNewObjects ?? SceneData.active;
            components.Add(new Transform { gameObject = this });
            World.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        internal GameObject root { get { return transform.parent == null ? this : transform.parent.gameObject.root; } }
        internal bool IsLive { get { return !destroyed && !root.isAsset && root.scene != null && root.scene.isLoaded; } }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                if (!require.type.IsAbstract && GetComponent(require.type) == null) {
                    AddComponent(require.type);
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            Serializer.FillDefaults(component);
            components.Add(component);
            // Awake is sent here even when the object or one of its parents is inactive; Unity
            // holds Awake back until the object becomes active.
            if (!root.isAsset) {
                Messages.Send(component, "Awake");
            }
            return component;
        }

        Component GetComponent(Type type) {
            return components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>() {
            var found = new List<T>(GetComponents<T>());
            foreach (var child in transform.children) {
                if (child.gameObject.activeSelf) {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }

        public T GetComponentInParent<T>() {
            var found = GetComponent<T>();
            if (found == null && transform.parent != null) {
                return transform.parent.gameObject.GetComponentInParent<T>();
            }
            return found;
        }

        internal void SendMessageToScripts(string method, object arg) {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray()) {
                if (behaviour.enabled && !behaviour.destroyed) {
                    Messages.Send(behaviour, method, arg);
                }
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field, so changing it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal double resumeTime;
        internal int lastFrame;

        // Runs until the next yield that waits; false once the outermost body has ended.
        internal bool Advance() {
            lastFrame = Time.frameCount;
            while (stack.Count > 0) {
                var top = stack.Peek();
                if (!top.MoveNext()) {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested) {
                    stack.Push(nested);
                    continue;
                }
                // Anything yielded that is neither a WaitForSeconds nor a nested IEnumerator, a
                // Coroutine from StartCoroutine included, waits one frame here; Unity waits for a
                // yielded Coroutine to finish.
                var wait = top.Current as WaitForSeconds;
                resumeTime = Time.now + (wait != null ? wait.seconds : 0) - 1e-6;
                return true;
            }
            return false;
        }
    }

    public class WaitForSeconds {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) {
            var coroutine = new Coroutine();
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            if (!coroutine.Advance()) {
                coroutines.Remove(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine) {
            coroutines.RemoveAll(c => c.stack.Contains(routine));
        }

        internal void TickCoroutines() {
            foreach (var coroutine in coroutines.ToArray()) {
                // While the object is inactive its coroutines are only skipped and resume on
                // reactivation; Unity stops a behaviour's coroutines when its GameObject is
                // deactivated.
                if (destroyed || !gameObject.activeInHierarchy) {
                    return;
                }
                if (coroutines.Contains(coroutine) && coroutine.lastFrame != Time.frameCount && Time.now >= coroutine.resumeTime && !coroutine.Advance()) {
                    coroutines.Remove(coroutine);
                }
            }
        }
    }

    public class Transform : Component {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 lossyScale {
            get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        public Vector3 position {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 point) {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point) {
            var scale = lossyScale;
            var local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        // Keeps the world pose, as Unity's SetParent does by default.
        public void SetParent(Transform newParent) {
            var worldPosition = position;
            var worldRotation = rotation;
            if (parentTransform != null) {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null) {
                newParent.children.Add(this);
            }
            position = worldPosition;
            rotation = worldRotation;
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
            var direction = worldPosition - position;
            if (direction != Vector3.zero) {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }
    }

    // Finds messages by name, public or not, on the script's class or its bases.
    static class Messages {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string method) {
            if (!cache.TryGetValue((type, method), out var found)) {
                for (var t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType) {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);
                }
                cache[(type, method)] = found;
            }
            return found;
        }

        internal static void Send(Component component, string method, object arg = null) {
            var found = component is MonoBehaviour ? Find(component.GetType(), method) : null;
            if (found != null) {
                found.Invoke(component, found.GetParameters().Length == 0 ? null : new[] { arg });
            }
        }
    }

    // What the serializer does: fills a new component's fields, and copies a hierarchy.
    static class Serializer {
        internal static bool IsSerialized(FieldInfo field) {
            return !field.IsStatic && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                && !typeof(Delegate).IsAssignableFrom(field.FieldType);
        }

        internal static bool IsPlainSerializable(Type type) {
            return type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && !type.IsGenericType && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type);
        }

        internal static IEnumerable<FieldInfo> Fields(Type type, Type stop) {
            for (var t = type; t != stop && t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    yield return field;
                }
            }
        }

        internal static void FillDefaults(object target, int depth = 0) {
            if (target.GetType().Assembly == typeof(Object).Assembly || depth > 7) {
                return;
            }
            foreach (var field in Fields(target.GetType(), typeof(MonoBehaviour)).Where(IsSerialized)) {
                if (field.GetValue(target) != null) {
                    continue;
                }
                var type = field.FieldType;
                if (type == typeof(string)) {
                    field.SetValue(target, "");
                } else if (type.IsArray) {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                } else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                    field.SetValue(target, Activator.CreateInstance(type));
                } else if (IsPlainSerializable(type)) {
                    var value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                    FillDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }
    }

    // Instantiate: copies the objects and components of a hierarchy, maps references inside it to
    // the copies, deep-copies plain serialized objects, and leaves other fields as a new component has them.
    static class Copier {
        internal static GameObject CopyHierarchy(GameObject original) {
            var map = new Dictionary<Object, Object>();
            var copy = CopyObjects(original, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList()) {
                foreach (var field in Serializer.Fields(pair.Key.GetType(), typeof(MonoBehaviour))) {
                    bool engineState = field.DeclaringType.Assembly == typeof(Object).Assembly;
                    if (engineState ? !field.FieldType.IsGenericType : Serializer.IsSerialized(field)) {
                        field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
                    }
                }
                if (pair.Key is Behaviour behaviour) {
                    ((Behaviour)pair.Value).enabled = behaviour.enabled;
                }
            }
            // Awake goes to every copied component, even those on inactive objects, while Unity
            // sends it only to components whose objects are active.
            foreach (var component in copy.GetComponentsInChildrenAll()) {
                Messages.Send(component, "Awake");
            }
            return copy;
        }

        static GameObject CopyObjects(GameObject original, Transform parent, Dictionary<Object, Object> map) {
            // Every copy, the root included, keeps the original's name; Unity adds "(Clone)" to
            // the name of the root copy.
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            var from = original.transform;
            var to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (parent != null) {
                to.SetParent(parent);
                to.localPosition = from.localPosition;
                to.localRotation = from.localRotation;
            }
            foreach (var component in original.components.Skip(1)) {
                var made = (Component)Activator.CreateInstance(component.GetType(), true);
                made.gameObject = copy;
                copy.components.Add(made);
                map[component] = made;
            }
            foreach (var child in from.children) {
                CopyObjects(child.gameObject, to, map);
            }
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map) {
            if (value is Object obj) {
                return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            }
            if (value is Array array) {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType) {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value != null && Serializer.IsPlainSerializable(value.GetType())) {
                var copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
                foreach (var field in Serializer.Fields(value.GetType(), typeof(object))) {
                    field.SetValue(copy, CopyValue(field.GetValue(value), map));
                }
                return copy;
            }
            return value;
        }

        static IEnumerable<Component> GetComponentsInChildrenAll(this GameObject go) {
            return go.components.Concat(go.transform.children.SelectMany(c => c.gameObject.GetComponentsInChildrenAll())).ToList();
        }
    }

    // The objects of the world, and what is waiting to be destroyed at the end of the frame.
    static class World {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static SceneData sceneForNewObjects;

        internal static IEnumerable<GameObject> Live() {
            return objects.Where(go => go.IsLive && go.activeInHierarchy).ToList();
        }

        internal static void DestroyPending() {
            while (pendingDestroy.Count > 0) {
                var obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj is GameObject go) {
                    DestroyObject(go);
                } else if (obj is Component component && !obj.destroyed && !(obj is Transform)) {
                    Messages.Send(component, "OnDestroy");
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
        }

        static void DestroyObject(GameObject go) {
            if (go.destroyed) {
                return;
            }
            foreach (var child in go.transform.children.ToList()) {
                DestroyObject(child.gameObject);
            }
            foreach (var component in go.components.ToList()) {
                Messages.Send(component, "OnDestroy");
                component.destroyed = true;
            }
            go.destroyed = true;
            go.transform.SetParent(null);
            objects.Remove(go);
        }
    }
}
