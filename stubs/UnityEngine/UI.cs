// Stands in for the Unity engine: UI graphics, buttons, events and the event system.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Events keep plain listener lists and run over a snapshot, so a listener that adds another
    /// does not change the current call. The event system queues presses and clicks that the host
    /// names, and Process sends them after the frame's Updates. It then finds what lies under the
    /// mouse by a raycast over active graphics and sends enter and exit to objects that came or
    /// went.
    /// </summary>
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Not [Serializable]: Instantiate gives a clone a new, empty event, as Unity does for runtime
    // listeners.
    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Calls.Add(call);
        }

        internal void Invoke()
        {
            foreach (var call in m_Calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Calls.Add(call);
        }

        internal void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public static class RectTransformUtility
    {
        // The rect's world corners, projected through cam when there is one, hold the point (min
        // edges inclusive, max edges exclusive, as Rect.Contains).
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            rect.GetWorldRect(out Vector3 a, out Vector3 b);
            if (cam != null)
            {
                a = cam.WorldToScreenPoint(a);
                b = cam.WorldToScreenPoint(b);
            }
            Vector2 p = screenPoint;
            return p.x >= Mathf.Min(a.x, b.x) && p.x < Mathf.Max(a.x, b.x)
                && p.y >= Mathf.Min(a.y, b.y) && p.y < Mathf.Max(a.y, b.y);
        }

        // The camera of the nearest canvas above t that has one: its UI lies in that camera's world.
        internal static Camera CanvasCamera(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var canvas = t.gameObject.GetComponent<Canvas>();
                if (canvas != null && canvas.worldCamera != null)
                {
                    return canvas.worldCamera;
                }
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        [SerializeField]
        Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField]
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField]
        float m_FillAmount = 1f;
        [SerializeField]
        Sprite m_Sprite;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public Sprite sprite { internal get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class RawImage : Graphic
    {
        [SerializeField]
        Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    // As in Unity, a selectable takes the pointer-down, so a press on it goes no further up.
    public class Selectable : Behaviour, IPointerDownHandler
    {
        [SerializeField]
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        readonly ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        // Reached only through EventSystem.Click, which sends it to enabled, active buttons.
        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            if (interactable)
            {
                m_OnClick.Invoke();
            }
        }
    }

    public class Slider : Selectable, IPointerDownHandler
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        float m_MinValue;
        [SerializeField]
        float m_MaxValue = 1f;
        [SerializeField]
        float m_Value;
        readonly SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
        public float value { get { return m_Value; } set { Set(value); } }

        public float minValue
        {
            internal get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            internal get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                Set(m_Value);
            }
        }

        // A press sets the value from where the pointer lies along the slider's width.
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            ((RectTransform)transform).GetWorldRect(out Vector3 a, out Vector3 b);
            Camera cam = RectTransformUtility.CanvasCamera(transform);
            if (cam != null)
            {
                a = cam.WorldToScreenPoint(a);
                b = cam.WorldToScreenPoint(b);
            }
            if (interactable && b.x > a.x)
            {
                // The value runs left to right only, with no direction or whole-number setting as
                // Unity's slider has.
                Set(m_MinValue + (m_MaxValue - m_MinValue) * Mathf.Clamp01((eventData.position.x - a.x) / (b.x - a.x)));
            }
        }

        void Set(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == clamped)
            {
                return;
            }
            m_Value = clamped;
            m_OnValueChanged.Invoke(clamped);
        }
    }

    public class ScrollRect : Behaviour
    {
    }

    public class LayoutElement : Behaviour
    {
        [SerializeField]
        bool m_IgnoreLayout;
        [SerializeField]
        float m_PreferredWidth = -1f;
        [SerializeField]
        float m_PreferredHeight = -1f;

        public bool ignoreLayout { internal get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        [SerializeField]
        TextAnchor m_ChildAlignment;

        public TextAnchor childAlignment { internal get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { internal get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; internal set; }
    }

    public class EventSystem : Behaviour
    {
        static EventSystem s_Current;
        static readonly List<(EventSystem Sender, GameObject Target)> s_Presses = new List<(EventSystem, GameObject)>();
        static readonly List<(EventSystem Sender, GameObject Target)> s_Clicks = new List<(EventSystem, GameObject)>();
        static readonly List<GameObject> s_Hovered = new List<GameObject>();

        internal EventSystem()
        {
            s_Current = this;
        }

        public static EventSystem current { get { return s_Current; } }

        // Every active Graphic whose rect holds the point, topmost (drawn last) first.
        public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var root in Engine.s_Roots.ToArray())
            {
                if (root.IsInScene)
                {
                    Collect(root.transform, eventDataCurrentPosition.position, raycastResults);
                }
            }
            // Order is hierarchy order reversed, with no canvas sorting order and no raycastTarget
            // check, unlike Unity's GraphicRaycaster; world objects are never hit here.
            raycastResults.Reverse();
        }

        static void Collect(Transform t, Vector2 point, List<RaycastResult> results)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            var graphic = t.gameObject.GetComponent<UI.Graphic>();
            if (graphic != null && graphic.enabled && t is RectTransform rect && RectTransformUtility.RectangleContainsScreenPoint(rect, point, RectTransformUtility.CanvasCamera(t)))
            {
                results.Add(new RaycastResult { gameObject = t.gameObject });
            }
            foreach (var child in t.m_Children)
            {
                Collect(child, point, results);
            }
        }

        // Host-facing: where go shows on the screen, in pixels.
        public static Vector3 ScreenPointOf(GameObject go)
        {
            Transform t = go.transform;
            Camera cam = t is RectTransform ? RectTransformUtility.CanvasCamera(t) : WorldCamera;
            return cam != null ? cam.WorldToScreenPoint(t.position) : t.position;
        }

        // The main camera, or the camera tagged MainCamera while it is disabled (a menu is open).
        static Camera WorldCamera
        {
            get
            {
                if (Camera.main != null)
                {
                    return Camera.main;
                }
                foreach (var c in Engine.s_Components)
                {
                    if (c is Camera cam && Object.Alive(cam) && cam.gameObject.tag == "MainCamera" && cam.gameObject.IsInScene && cam.gameObject.activeInHierarchy)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        // Host-facing: a pointer-down on go, sent after this frame's Updates.
        public void Press(GameObject go)
        {
            s_Presses.Add((this, go));
        }

        // Host-facing: a click on go, sent after this frame's Updates and presses.
        public void Click(GameObject go)
        {
            s_Clicks.Add((this, go));
        }

        // Called by the engine once per frame after all Update calls.
        internal static void Process()
        {
            var presses = s_Presses.ToArray();
            var clicks = s_Clicks.ToArray();
            s_Presses.Clear();
            s_Clicks.Clear();
            foreach (var (sender, target) in presses)
            {
                ExecuteHierarchy<IPointerDownHandler>(sender, target, (h, e) => h.OnPointerDown(e));
            }
            foreach (var (sender, target) in clicks)
            {
                ExecuteHierarchy<IPointerClickHandler>(sender, target, (h, e) => h.OnPointerClick(e));
            }
            if (Object.Alive(s_Current) && s_Current.enabled && s_Current.gameObject.activeInHierarchy)
            {
                s_Current.Hover();
            }
        }

        static bool Reachable(GameObject go)
        {
            if (!Object.Alive(go) || !go.IsInScene || !go.activeInHierarchy)
            {
                return false;
            }
            // World objects are hit by the physics raycaster on the main camera.
            return go.transform is RectTransform || Camera.main != null;
        }

        // As ExecuteEvents.ExecuteHierarchy: the first object from go up that has a handler gets
        // the event on each of its handlers.
        static void ExecuteHierarchy<T>(EventSystem sender, GameObject go, Action<T, PointerEventData> call)
        {
            if (!Reachable(go))
            {
                return;
            }
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = Handlers<T>(t.gameObject);
                if (handlers.Count > 0)
                {
                    // The event carries only the mouse position, while Unity's also holds the
                    // button, the press position and raycast data.
                    Execute(handlers, new PointerEventData(sender) { position = Input.mousePosition }, call);
                    return;
                }
            }
        }

        static List<T> Handlers<T>(GameObject go)
        {
            var result = new List<T>();
            if (!Object.Alive(go) || !go.activeInHierarchy)
            {
                return result;
            }
            foreach (var c in go.m_Components)
            {
                if (c is T handler && Object.Alive(c) && (!(c is Behaviour b) || b.enabled))
                {
                    result.Add(handler);
                }
            }
            return result;
        }

        static void Execute<T>(List<T> handlers, PointerEventData eventData, Action<T, PointerEventData> call)
        {
            foreach (var handler in handlers)
            {
                try
                {
                    call(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Objects that came under the pointer get OnPointerEnter, those that left OnPointerExit.
        void Hover()
        {
            Vector2 point = Input.mousePosition;
            var results = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = point }, results);
            var now = results.ConvertAll(r => r.gameObject);
            foreach (var go in s_Hovered.ToArray())
            {
                if (!now.Contains(go))
                {
                    s_Hovered.Remove(go);
                    // Exit and enter go only to the object's own handlers, unlike Unity, which
                    // also sends them up through its parents to the nearest ancestor shared by the
                    // old and new targets.
                    Execute(Handlers<IPointerExitHandler>(go), new PointerEventData(this) { position = point }, (h, e) => h.OnPointerExit(e));
                }
            }
            foreach (var go in now)
            {
                if (!s_Hovered.Contains(go))
                {
                    s_Hovered.Add(go);
                    Execute(Handlers<IPointerEnterHandler>(go), new PointerEventData(this) { position = point }, (h, e) => h.OnPointerEnter(e));
                }
            }
        }
    }
}
