// Stands in for the Unity engine: the player loop, messages, Instantiate and Destroy, invokes and
// coroutines. Engine's public members are the host's: load a scene built in code, run a frame,
// send the application to the background.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static bool s_Loading;
        internal static double s_Time;
        internal static int s_Frame;
        static double s_FixedTime;
        static long s_Sequence;
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        class Invocation
        {
            public MonoBehaviour Target;
            public MethodInfo Method;
            public double Time;
            public long Sequence;
        }

        // Builds the scene: objects made inside build get no messages until it returns, then Awake
        // and OnEnable run for every active component in creation order.
        public static void LoadScene(Action build)
        {
            s_Loading = true;
            try
            {
                build();
            }
            finally
            {
                s_Loading = false;
            }
            foreach (var c in s_Components.ToArray())
            {
                Wake(c);
            }
        }

        // One frame of the player loop, with an unscaled length of dt seconds.
        public static void Frame(float dt = 1f / 60f)
        {
            s_Frame++;
            float scaled = dt * Time.timeScale;
            s_Time += scaled;
            Time.s_DeltaTime = scaled;
            Input.BeginFrame();
            foreach (var c in s_Components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_Started && c.m_OnEnableCalled && c.gameObject.IsInScene)
                {
                    c.m_Started = true;
                    if (Send(c, "Start") is IEnumerator routine)
                    {
                        StartCoroutine((MonoBehaviour)c, routine);
                    }
                }
            }
            // Catch-up has no cap, unlike Unity's Time.maximumDeltaTime, so one long frame runs
            // every fixed step it spans. The 1e-7 slack lets a step land when float rounding
            // leaves the time just short.
            while (s_FixedTime + Time.fixedDeltaTime <= s_Time + 1e-7)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.s_InFixedStep = false;
            }
            // No LateUpdate is sent, while Unity calls it each frame. After Update come UI events,
            // invokes, coroutines and pending destroys.
            Broadcast("Update");
            UnityEngine.EventSystems.EventSystem.Process();
            RunInvokes();
            RunCoroutines();
            DestroyPending();
            Input.EndFrame();
        }

        // Keeps a built object out of the scene as an inert prefab that Instantiate can clone.
        public static void MakePrefab(GameObject root)
        {
            root.m_Prefab = true;
            s_Roots.Remove(root);
        }

        // The application goes to the background (true) or comes back (false).
        public static void ApplicationPause(bool pause)
        {
            Broadcast("OnApplicationPause", pause);
        }

        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var c in s_Components.ToArray())
            {
                if (c.m_Started && c.m_OnEnableCalled && Object.Alive(c))
                {
                    Send(c, message, args);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (!s_Methods.TryGetValue(key, out var found))
            {
                for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_Methods[key] = found;
            }
            return found;
        }

        // Calls a message by name, as Unity does: an exception is printed and the caller goes on.
        internal static object Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour))
            {
                return null;
            }
            var method = FindMethod(c.GetType(), message, args.Length);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static bool IsEnabled(Component c)
        {
            return !(c is Behaviour b) || b.enabled;
        }

        internal static void Wake(Component c)
        {
            if (s_Loading || !Object.Alive(c) || !c.gameObject.IsInScene || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (!c.m_OnEnableCalled && IsEnabled(c) && Object.Alive(c) && c.gameObject.activeInHierarchy)
            {
                c.m_OnEnableCalled = true;
                Send(c, "OnEnable");
            }
        }

        static List<Component> Subtree(GameObject go)
        {
            var result = new List<Component>();
            go.GetComponentsInChildren(true, result);
            return result;
        }

        internal static void Activate(GameObject go)
        {
            if (s_Loading || !go.IsInScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in Subtree(go))
            {
                Wake(c);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in Subtree(go))
            {
                Disable(c);
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                }
            }
        }

        static void Disable(Component c)
        {
            if (c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = false;
                Send(c, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled)
            {
                if (b.m_Awoken)
                {
                    Wake(b);
                }
            }
            else
            {
                Disable(b);
            }
        }

        internal static void Invoke(MonoBehaviour target, string name, float time)
        {
            var method = FindMethod(target.GetType(), name, 0);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new Invocation { Target = target, Method = method, Time = s_Time + time, Sequence = s_Sequence++ });
        }

        static void RunInvokes()
        {
            var due = s_Invokes.FindAll(i => i.Time <= s_Time + 1e-6);
            due.Sort((a, b) => a.Time != b.Time ? a.Time.CompareTo(b.Time) : a.Sequence.CompareTo(b.Sequence));
            foreach (var invocation in due)
            {
                s_Invokes.Remove(invocation);
                if (Object.Alive(invocation.Target))
                {
                    try
                    {
                        invocation.Method.Invoke(invocation.Target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            if (Step(co))
            {
                s_Coroutines.Add(co);
            }
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            s_Coroutines.RemoveAll(co => ReferenceEquals(co.m_Owner, owner));
        }

        static bool Step(Coroutine co)
        {
            try
            {
                if (!co.m_Routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            // Only WaitForSeconds delays by time. Any other yielded value resumes on the next
            // frame, including a Coroutine, which Unity would wait on until it finishes.
            if (co.m_Routine.Current is WaitForSeconds wait)
            {
                co.m_WaitUntil = s_Time + wait.m_Seconds;
                co.m_WaitFrame = 0;
            }
            else
            {
                co.m_WaitFrame = s_Frame + 1;
            }
            return true;
        }

        static void RunCoroutines()
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (!s_Coroutines.Contains(co))
                {
                    continue;
                }
                if (!Object.Alive(co.m_Owner))
                {
                    s_Coroutines.Remove(co);
                }
                else if (s_Frame >= co.m_WaitFrame && s_Time + 1e-6 >= co.m_WaitUntil && !Step(co))
                {
                    s_Coroutines.Remove(co);
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (Object.Alive(obj) && !s_ToDestroy.Contains(obj))
            {
                s_ToDestroy.Add(obj);
            }
        }

        static void DestroyPending()
        {
            while (s_ToDestroy.Count > 0)
            {
                var obj = s_ToDestroy[0];
                s_ToDestroy.RemoveAt(0);
                if (!Object.Alive(obj))
                {
                    continue;
                }
                if (obj is GameObject go)
                {
                    var components = Subtree(go);
                    components.ForEach(Disable);
                    foreach (var c in components)
                    {
                        if (c.m_Awoken)
                        {
                            Send(c, "OnDestroy");
                        }
                    }
                    if (go.transform.parent != null)
                    {
                        go.transform.parent.m_Children.Remove(go.transform);
                    }
                    else
                    {
                        s_Roots.Remove(go);
                    }
                    foreach (var c in components)
                    {
                        Forget(c);
                        c.gameObject.m_Destroyed = true;
                    }
                }
                else if (obj is Component c)
                {
                    Disable(c);
                    if (c.m_Awoken)
                    {
                        Send(c, "OnDestroy");
                    }
                    c.gameObject.m_Components.Remove(c);
                    Forget(c);
                }
                else
                {
                    obj.m_Destroyed = true;
                }
            }
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            s_Components.Remove(c);
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Target, c));
            s_Coroutines.RemoveAll(co => ReferenceEquals(co.m_Owner, c));
        }

        internal static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, pair.Value, from.GetType(), map);
                }
            }
            Transform t = clone.transform;
            if (parent == null || worldSpace)
            {
                t.m_LocalPosition = source.transform.position;
                t.m_LocalRotation = source.transform.rotation;
            }
            if (parent != null)
            {
                s_Roots.Remove(clone);
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldSpace)
                {
                    Vector3 p = t.m_LocalPosition;
                    Quaternion r = t.m_LocalRotation;
                    t.position = p;
                    t.rotation = r;
                }
            }
            Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            clone.tag = source.tag;
            clone.layer = source.layer;
            if (!source.activeSelf)
            {
                clone.SetActive(false);
            }
            map[source] = clone;
            foreach (var c in source.m_Components)
            {
                if (c is Transform)
                {
                    map[c] = clone.transform;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = clone;
                clone.m_Components.Add(copy);
                s_Components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.m_Children)
            {
                var childClone = CloneTree(child.gameObject, map);
                s_Roots.Remove(childClone);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(childClone.transform);
            }
            return clone;
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(f) && TryClone(f.GetValue(from), f.FieldType, map, out var value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        // References inside the cloned tree are remapped, [Serializable] classes, arrays and lists
        // are deep-copied, and anything else that Unity would not serialize keeps its initial value.
        static bool TryClone(object value, Type type, Dictionary<object, object> map, out object result)
        {
            result = value;
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value != null && map.TryGetValue(value, out var mapped))
                {
                    result = mapped;
                }
                return true;
            }
            if (type.IsValueType || type == typeof(string))
            {
                return true;
            }
            if (type.IsArray)
            {
                if (value == null)
                {
                    return true;
                }
                var array = (Array)value;
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    TryClone(array.GetValue(i), type.GetElementType(), map, out var element);
                    copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (value == null)
                {
                    return true;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    TryClone(item, type.GetGenericArguments()[0], map, out var element);
                    list.Add(element);
                }
                result = list;
                return true;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
            {
                if (value == null)
                {
                    return true;
                }
                var copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
                CopyFields(value, copy, value.GetType(), map);
                result = copy;
                return true;
            }
            return false;
        }
    }

    public static class Time
    {
        internal static float s_DeltaTime;
        internal static bool s_InFixedStep;

        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
    }

    public static class Application
    {
        /// <summary>
        /// Fixed answers: always playing and never the editor, while Unity reports where the game
        /// runs.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Settable, so the host chooses the folder; in Unity it is read-only and given by the
        /// platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = ".";
        /// <summary>
        /// Stored only: Frame does not read it, so frames are not paced, unlike Unity, which aims
        /// for this rate.
        /// </summary>
        public static int targetFrameRate { internal get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Replace(Environment.NewLine, " |"));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        // Host-facing: gives an asset, or a prefab's root, its path.
        public static void Register(string path, Object asset)
        {
            s_Assets[path] = asset;
        }

        /// <summary>
        /// Only paths given to Register resolve; Unity loads from the project's Resources folders.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!s_Assets.TryGetValue(path, out var asset))
            {
                return null;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return go.GetComponent(systemTypeInstance);
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>
        /// Only live components are returned, so a GameObject or asset type gives an empty array;
        /// Unity also returns assets, GameObjects and hidden objects.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var c in Engine.s_Components)
            {
                if (c is T t && Object.Alive(c))
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size; Unity reports the real screen.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class SystemInfo
    {
        static string s_Id;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    // Derived from this machine's id, or its name, as a lowercase SHA-1 hex string
                    // and cached; Unity's comes from the platform.
                    string machine = System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(machine));
                    s_Id = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_Id;
            }
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        RenderTexture m_TargetTexture;

        public static Camera main
        {
            get
            {
                foreach (var c in Engine.s_Components)
                {
                    if (c is Camera cam && cam.m_OnEnableCalled && cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public RenderTexture targetTexture { internal get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>
        /// Draws nothing, so a targetTexture keeps its contents; Unity renders the camera into it.
        /// </summary>
        public void Render()
        {
        }

        float UnitsPerPixel
        {
            // Orthographic only, unlike Unity's camera, which may be perspective. E.g. size 5
            // gives 10 / 1280 ≈ 0.0078 world units per pixel.
            get { return 2f * orthographicSize / Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - Screen.width / 2f) * UnitsPerPixel, c.y + (position.y - Screen.height / 2f) * UnitsPerPixel, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width / 2f, (position.y - c.y) / UnitsPerPixel + Screen.height / 2f, position.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always points along +z and ignores the camera's rotation, which Unity takes
            // into account.
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), Vector3.forward);
        }
    }

    // A canvas places its UI in the world space of its camera; without one, UI positions are screen
    // pixels.
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects()
        {
            return Engine.s_Roots.FindAll(go => go.IsInScene).ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            // There is only one scene here: every call returns a value that reads the same root
            // list.
            return new Scene();
        }
    }
}
