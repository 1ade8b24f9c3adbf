// Stand-in for the engine (Unity) object model, written from what src/ calls: not the engine's code.
// Objects, components, messages, Instantiate copies, destroy at the end of the frame, transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        internal bool m_keepOnLoad;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// The text uses the bare type name, as in "Player (GameObject)", whereas Unity prints the
        /// namespace-qualified type, as in "Player (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static GameObject Instantiate(GameObject original, Transform parent) =>
            World.Clone(original, parent, false, Vector3.zero, Quaternion.identity)[original] as GameObject;
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, position, rotation, null);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
            World.Clone(original, parent, true, position, rotation)[original] as GameObject;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            return (T)World.Clone(go, null, true, position, rotation)[original];
        }

        public static void Destroy(Object obj)
        {
            if (obj) { World.PendingDestroy.Add(obj); }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) { go.transform.root.gameObject.m_keepOnLoad = true; }
        }

        public static T FindObjectOfType<T>() where T : Object =>
            World.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), true) { }

        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            m_activeSelf = active;
            World.Objects.Add(this);
            Attach((Component)Activator.CreateInstance(transformType, true));
        }

        public Transform transform => (Transform)m_components[0];
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) { return; }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            World.ActiveChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is Behaviour b) { World.Behaviours.Add(b); }
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (activeInHierarchy && c is Behaviour b) { b.Activate(); }
            return c;
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponentsInChildren<T>() => transform.Tree(true).SelectMany(t => t.gameObject.m_components).OfType<T>().ToArray();

        /// <summary>
        /// A tag that no active object carries, or that was never defined, gives null in this stub,
        /// unlike Unity, which throws for a tag missing from its tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            World.Objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }
        public bool CompareTag(string t) => m_gameObject.tag == t;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();

        /// <summary>
        /// Every ancestor is searched, whether or not it is active, whereas Unity's call without
        /// includeInactive skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) { return c; }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_enabled = true;
        internal bool m_awoken, m_onEnabled, m_started;

        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) { return; }
                m_enabled = value;
                if (!gameObject.activeInHierarchy) { return; }
                if (value) { Activate(); }
                else { Deactivate(); }
            }
        }

        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;

        internal void Activate()
        {
            if (!m_awoken) { m_awoken = true; World.Send(this, "Awake"); }
            if (m_enabled && !m_onEnabled && !m_destroyed && gameObject.activeInHierarchy)
            {
                m_onEnabled = true;
                World.Send(this, "OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (!m_onEnabled) { return; }
            m_onEnabled = false;
            World.Send(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The first step runs even when the owner's GameObject is inactive, unlike Unity, which
        /// refuses to start a coroutine on an inactive object and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var r = new Coroutine { m_owner = this, m_routine = routine };
            World.Routines.Add(r);
            World.Step(r);
            return r;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The new instance gets no Awake or OnEnable message, unlike Unity, which sends both when
        /// it creates a ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value.Normalized(); }

        public Vector3 position
        {
            // World position and rotation leave scale out, because these transforms have none,
            // whereas Unity's position also applies each parent's scale.
            get => m_parent == null ? m_localPosition : m_parent.position + m_parent.rotation * m_localPosition;
            set => m_localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : (m_parent.rotation * m_localRotation).Normalized();
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Transform parent { get => m_parent; set => SetParent(value); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            newParent?.m_children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            World.ActiveChanged(gameObject, was);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public void Rotate(Vector3 axis, float angle) => localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
        public void Rotate(Vector3 eulers) => localRotation = m_localRotation * Quaternion.Euler(eulers);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) { rotation = Quaternion.LookRotation(d); }
        }

        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();

        /// <summary>This transform and its descendants, depth first; with activeOnly, inactive branches are left out.</summary>
        internal IEnumerable<Transform> Tree(bool activeOnly)
        {
            if (activeOnly && !gameObject.activeInHierarchy) { yield break; }
            yield return this;
            foreach (Transform c in m_children.ToList())
            {
                foreach (Transform t in c.Tree(activeOnly)) { yield return t; }
            }
        }
    }

    /// <summary>A UI transform with its anchors at one point: the rect follows sizeDelta and pivot.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin => new Vector2(anchoredPosition.x - pivot.x * sizeDelta.x, anchoredPosition.y - pivot.y * sizeDelta.y);
        public Vector2 offsetMax => offsetMin + sizeDelta;
    }

    public class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal int m_frame = -1;
        internal float m_resumeAt;
        internal bool m_done;
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    /// <summary>The running scene: every live object, the message dispatch and the frame loop.</summary>
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Behaviour> Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static readonly List<Object> PendingDestroy = new List<Object>();
        internal static readonly HashSet<(Collider, Collider)> Contacts = new HashSet<(Collider, Collider)>();
        internal static object PendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Message(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out MethodInfo m)) { return m; }
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            }
            return s_messages[(type, name)] = m;
        }

        internal static void Send(Behaviour b, string name, object arg = null)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null) { return; }
            Call(() => m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }));
        }

        internal static void SendAll(GameObject go, string name, object arg = null)
        {
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToList()) { Send(b, name, arg); }
        }

        /// <summary>Runs a call as the engine runs a message: an exception is logged and the frame goes on.</summary>
        internal static void Call(System.Action call)
        {
            try { call(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) { e = e.InnerException; }
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now && !was) { Activated(go); }
            if (was && !now) { Deactivated(go); }
        }

        static void Activated(GameObject go)
        {
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToList())
            {
                if (go.activeInHierarchy) { b.Activate(); }
            }
            foreach (Transform c in go.transform.m_children.ToList())
            {
                if (go.activeInHierarchy && c.gameObject.m_activeSelf) { Activated(c.gameObject); }
            }
        }

        static void Deactivated(GameObject go)
        {
            foreach (Behaviour b in go.m_components.OfType<Behaviour>().ToList()) { b.Deactivate(); }
            foreach (Coroutine r in Routines.Where(r => r.m_owner.gameObject == go)) { r.m_done = true; }
            Routines.RemoveAll(r => r.m_done);
            foreach (Transform c in go.transform.m_children.ToList())
            {
                if (c.gameObject.m_activeSelf) { Deactivated(c.gameObject); }
            }
        }

        internal static void Step(Coroutine r)
        {
            r.m_frame = Time.frameCount;
            bool more = false;
            Call(() => more = r.m_routine.MoveNext());
            if (!more) { r.m_done = true; Routines.Remove(r); return; }
            if (r.m_routine.Current is WaitForSeconds w) { r.m_resumeAt = Time.time + w.m_seconds; }
        }

        /// <summary>
        /// Copies a hierarchy: new components with their serialized fields copied, references into the
        /// copied hierarchy pointed at the copy. Returns the map from each original to its copy.
        /// </summary>
        internal static Dictionary<Object, Object> Clone(GameObject original, Transform parent, bool worldPose, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(original, map);
            copy.transform.SetParent(parent, false);
            if (worldPose) { copy.transform.position = position; copy.transform.rotation = rotation; }
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            }
            copy.SetActive(original.m_activeSelf);
            return map;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            // The copied root keeps the original's name exactly, unlike Unity, which adds
            // "(Clone)" to the name of the instantiated root.
            var copy = new GameObject(original.name, original.transform.GetType(), false) { tag = original.tag };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.m_localPosition = original.transform.m_localPosition;
            copy.transform.m_localRotation = original.transform.m_localRotation;
            foreach (Component c in original.m_components.Skip(1))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.m_children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.m_activeSelf = child.gameObject.m_activeSelf;
                cc.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(cc.transform);
            }
            return copy;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f) && Serializable(f.FieldType)) { f.SetValue(to, CopyValue(f.GetValue(from), map)); }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) { return true; }
            if (t.IsArray) { return Serializable(t.GetElementType()); }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) { return Serializable(t.GetGenericArguments()[0]); }
            return t.IsSerializable && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string) { return v; }
            if (v is Object o) { return map.TryGetValue(o, out Object m) ? m : o; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) { return v; }
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { copy.SetValue(CopyValue(a.GetValue(i), map), i); }
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) { copy.Add(CopyValue(item, map)); }
                return copy;
            }
            object c = Activator.CreateInstance(t, true);
            CopyFields(v, c, t, map);
            return c;
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.m_destroyed) { return; }
            if (go.activeInHierarchy) { Deactivated(go); }
            go.transform.m_parent?.m_children.Remove(go.transform);
            go.transform.m_parent = null;
            MarkDestroyed(go);
        }

        /// <summary>
        /// No behaviour receives OnDestroy when its GameObject is destroyed here, unlike Unity,
        /// which sends OnDestroy to each destroyed component that had been awoken.
        /// </summary>
        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform c in go.transform.m_children.ToList()) { MarkDestroyed(c.gameObject); }
            go.m_destroyed = true;
            Objects.Remove(go);
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                if (c is Behaviour b) { Behaviours.Remove(b); }
            }
            Routines.RemoveAll(r => r.m_owner.gameObject == go);
        }

        internal static void FlushDestroy()
        {
            foreach (Object o in PendingDestroy.ToList())
            {
                if (o is GameObject go) { DestroyNow(go); }
                else if (o is Component c && c.m_gameObject != null && !c.m_destroyed)
                {
                    // A Transform passed to Destroy is removed here like any other component,
                    // whereas Unity refuses to destroy a Transform and logs an error.
                    if (c is Behaviour b) { b.Deactivate(); Behaviours.Remove(b); }
                    c.m_destroyed = true;
                    c.m_gameObject.m_components.Remove(c);
                }
                else { o.m_destroyed = true; }
            }
            PendingDestroy.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
