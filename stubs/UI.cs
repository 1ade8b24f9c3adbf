// Stand-in for the engine (Unity) input, events, UI, TextMeshPro and services, written from what src/
// calls: not the engine's code. No rendering: UI parts hold their values and dispatch clicks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum KeyCode { None, A, D, E, S, W, Escape, Space }
    public enum CursorLockMode { None, Locked, Confined }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>(), Down = new HashSet<KeyCode>(), Up = new HashSet<KeyCode>();
        internal static readonly HashSet<int> ButtonsDown = new HashSet<int>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
        public static bool GetMouseButtonDown(int button) => ButtonsDown.Contains(button);
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        internal static bool QuitRequested;
        public static void Quit() { QuitRequested = true; }
    }

    public static class Debug
    {
        internal static readonly List<string> Messages = new List<string>(), Errors = new List<string>();
        internal static bool Echo = true;

        public static void Log(object message)
        {
            Messages.Add(message?.ToString() ?? "Null");
            if (Echo) { Console.WriteLine(message); }
        }

        public static void LogError(object message)
        {
            Errors.Add(message?.ToString() ?? "Null");
            Messages.Add(message?.ToString() ?? "Null");
            if (Echo) { Console.WriteLine("ERROR: " + message); }
        }
    }

    public static class Gizmos
    {
        internal static readonly List<(Color color, Vector3 from, Vector3 to)> Lines = new List<(Color, Vector3, Vector3)>();
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((color, from, to));
    }

    public class Sprite : Object { }
    public class Material : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Material material;
        public Vector2 size;
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen pixels for no camera; for a camera, where its ray meets the rect's plane.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 p = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 n = rect.forward;
                float denom = Vector3.Dot(n, ray.direction);
                if (Math.Abs(denom) < 1e-6f) { return false; }
                float t = Vector3.Dot(rect.position - ray.origin, n) / denom;
                if (t < 0) { return false; }
                p = ray.origin + ray.direction * t;
            }
            // Scale is ignored here: the point is only unrotated about the rect's position. Unity
            // maps it through the rect's whole inverse transform.
            localPoint = Quaternion.Inverse(rect.rotation) * (p - rect.position);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
        public RequireComponent(Type type, Type type2) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { World.PendingScene = sceneBuildIndex; }
        public static void LoadScene(string sceneName) { World.PendingScene = sceneName; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired in the inspector: a target and a method name, copied with the object.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_persistentCalls.ToList())
            {
                if (!call.target) { continue; }
                MethodInfo m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .First(x => x.Name == call.method && x.GetParameters().Length == args.Length);
                try { m.Invoke(call.target, args); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> m_calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_calls.Add(call);

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in m_calls.ToList()) { call(); }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_calls.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_calls.ToList()) { call(arg0); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class LayoutGroup : MonoBehaviour { }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable) { onClick.Invoke(); }
        }
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] float m_value, m_minValue, m_maxValue = 1f;
        public float minValue { get => m_minValue; set { m_minValue = value; this.value = m_value; } }
        public float maxValue { get => m_maxValue; set { m_maxValue = value; this.value = m_value; } }
        public float value { get => m_value; set => m_value = Mathf.Clamp(value, m_minValue, m_maxValue); }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : UnityEngine.MonoBehaviour
    {
        public int value;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            internal object m_value;
            internal bool m_performed;
            public bool performed => m_performed;
            /// <summary>
            /// A stored value of another type gives default here, while the Input System throws.
            /// </summary>
            public T ReadValue<T>() where T : struct => m_value is T t ? t : default;
        }
    }

    /// <summary>Handlers wired per action map, as the inspector's events are; only the current map's are called.</summary>
    public class PlayerInput : MonoBehaviour
    {
        [Serializable]
        internal class Binding
        {
            public string map, action;
            public UnityEvent<InputAction.CallbackContext> handlers = new UnityEvent<InputAction.CallbackContext>();
        }

        [SerializeField] internal string m_currentMap;
        [SerializeField] internal List<Binding> m_bindings = new List<Binding>();

        public void SwitchCurrentActionMap(string mapNameOrId) { m_currentMap = mapNameOrId; }
    }
}
