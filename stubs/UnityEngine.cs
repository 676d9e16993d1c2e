// Stand-in for the Unity engine's core: objects, components, the lifecycle (Awake, Start, Update),
// coroutines, Invoke, Instantiate, Destroy, scene loading and the frame loop with a fixed time step.
// Only the members the game calls, doing what the engine does with them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0f) => EngineLoop.ScheduleDestroy(obj, t);

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, (Transform)null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = EngineLoop.Clone(source, parent);
            if (original is GameObject) return (T)(Object)copy;
            return (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            // Only a GameObject original works here: a component throws InvalidCastException,
            // while Unity copies the component's GameObject and returns the matching component.
            GameObject copy = Instantiate((GameObject)original, parent);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, isPrefab;
        private bool active = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every new object gets a RectTransform here, so the RectTransform casts in CloneTree
            // always succeed; in Unity a new GameObject gets a plain Transform.
            Attach(new RectTransform());
            EngineLoop.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// SetActive here only runs Awake on components that have just become active, and only
        /// stops coroutines and Invokes on deactivation; OnEnable and OnDisable are never called,
        /// while Unity calls them on every change.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) EngineLoop.AwakeTree(this);
            if (was && !activeInHierarchy) EngineLoop.StopTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.type) == null) AddComponent(req.type);
            }
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (!EngineLoop.building && !isPrefab && activeInHierarchy) EngineLoop.Awake(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            // The component's name is copied once here, so renaming the GameObject later leaves
            // its components' names unchanged, unlike Unity, where a component's name is always
            // its GameObject's name.
            c.name = name;
            components.Add(c);
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
            foreach (Transform child in go.transform) Collect(child.gameObject, found, includeInactive);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awakened, started;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        internal bool Live => !destroyed && gameObject != null && !gameObject.destroyed && !gameObject.isPrefab;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => Live && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (gameObject != null && !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, routine = routine };
            EngineLoop.coroutines.Add(c);
            EngineLoop.Resume(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new EngineLoop.Pending { owner = this, method = methodName, time = Time.time + time });
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>
        /// World position here is only the sum of the parents' local positions, ignoring parent
        /// rotation and scale, unlike Unity: a child at local (1,0,0) under a parent at (5,0,0)
        /// turned 90 degrees is at (6,0,0) here.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        /// <summary>
        /// rotation is the local rotation here, not the world rotation built up through the parents
        /// as in Unity.
        /// </summary>
        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        /// <summary>
        /// Only subtracts the world position; Unity also undoes the rotation and scale.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal float resumeTime;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// The frame loop: Start before an object's first Update, Update while active, then coroutines,
    /// Invokes and tweens; destroys and scene loads at the end of the frame. The console player
    /// builds the scenes (SceneBuilder) and drives the frames.
    /// </summary>
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 30f;
        public static Action<string> SceneBuilder;
        public static Action<string> SceneLoaded;
        public static string activeScene = string.Empty;

        internal class Pending
        {
            public Object owner;
            public string method;
            public float time;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        private static readonly List<Pending> destroys = new List<Pending>();
        internal static bool building;
        private static int frame;
        private static string sceneToLoad;

        public static void LoadFirstScene(string name) => Load(name);
        internal static void RequestLoad(string name) => sceneToLoad = name;

        public static List<GameObject> Roots() => objects.Where(o => !o.isPrefab && o.transform.parent == null).ToList();

        public static void MarkPrefab(GameObject root)
        {
            root.isPrefab = true;
            foreach (Transform child in root.transform) MarkPrefab(child.gameObject);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Step();
        }

        public static void Step()
        {
            frame++;
            // deltaTime is always 1/30 s here, whatever real time passes, where Unity measures
            // each frame.
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Input.BeginFrame();
            List<Behaviour> live = objects.Where(o => !o.isPrefab).SelectMany(o => o.components).OfType<Behaviour>().ToList();
            foreach (Behaviour b in live.Where(b => b.isActiveAndEnabled && b.awakened && !b.started).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (Behaviour b in live)
            {
                if (b.isActiveAndEnabled && b.started) Call(b, "Update");
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.frame < frame && Time.time >= c.resumeTime) Resume(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Pending p in invokes.Where(p => p.time <= Time.time).ToList())
            {
                invokes.Remove(p);
                if (((MonoBehaviour)p.owner).isActiveAndEnabled) Call(p.owner, p.method);
            }
            DG.Tweening.DOTween.Tick(FrameTime);
            foreach (Pending p in destroys.Where(p => p.time <= Time.time).ToList())
            {
                destroys.Remove(p);
                DestroyNow(p.owner);
            }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                Load(name);
            }
        }

        private static void Load(string name)
        {
            foreach (GameObject root in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) DestroyNow(root);
            activeScene = name;
            building = true;
            int first = objects.Count;
            try
            {
                SceneBuilder(name);
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.Skip(first).ToList())
            {
                if (go.transform.parent == null && !go.isPrefab && go.activeInHierarchy) AwakeTree(go);
            }
            SceneLoaded?.Invoke(name);
        }

        public static void Broadcast(string message, bool value)
        {
            foreach (Behaviour b in objects.SelectMany(o => o.components).OfType<Behaviour>().Where(b => b.isActiveAndEnabled).ToList())
            {
                Call(b, message, value);
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.isPrefab || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) if (!c.awakened) Awake(c);
            foreach (Transform child in go.transform) AwakeTree(child.gameObject);
        }

        internal static void Awake(Component c)
        {
            c.awakened = true;
            Call(c, "Awake");
        }

        /// <summary>Deactivating an object stops its coroutines and pending Invokes.</summary>
        internal static void StopTree(GameObject go)
        {
            HashSet<Component> stopped = new HashSet<Component>(go.GetComponentsInChildren<Component>(true).Where(c => !c.gameObject.activeInHierarchy));
            foreach (Coroutine c in coroutines) if (stopped.Contains(c.owner)) c.done = true;
            invokes.RemoveAll(p => stopped.Contains((Component)p.owner));
        }

        internal static void Resume(Coroutine c)
        {
            if (c.done) return;
            if (!c.owner.Live)
            {
                c.done = true;
                return;
            }
            c.frame = frame;
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Console.Error.WriteLine(e.InnerException ?? e);
                return;
            }
            // Only WaitForSeconds delays here; any other yielded value, including a Coroutine from
            // StartCoroutine, resumes on the next frame, while Unity waits for a yielded Coroutine
            // to finish.
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            c.resumeTime = wait == null ? 0 : Time.time + wait.seconds;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj != null) destroys.Add(new Pending { owner = obj, time = Time.time + delay });
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // A Transform passed here destroys its whole GameObject; Unity refuses to destroy a
            // Transform component and logs an error instead.
            if (obj is Component comp && !(obj is Transform))
            {
                if (comp.awakened) Call(comp, "OnDestroy");
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
                return;
            }
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToList())
            {
                if (c.awakened) Call(c, "OnDestroy");
                c.destroyed = true;
            }
            go.transform.SetParent(null);
            go.destroyed = true;
            objects.Remove(go);
        }

        /// <summary>
        /// Copies a hierarchy with its components: public and [SerializeField] fields of the game's
        /// components, every field of the engine's own; references inside the original point at the copy.
        /// </summary>
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            }
            if (!building) AwakeTree(copy);
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool wasBuilding = building;
            building = true;
            GameObject copy = new GameObject(source.name);
            building = wasBuilding;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            ((RectTransform)to).rect = ((RectTransform)from).rect;
            map[from] = to;
            foreach (Component c in source.components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(made);
                map[c] = made;
            }
            foreach (Transform child in from) CloneTree(child.gameObject, map).transform.SetParent(to, false);
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
                    else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
                    {
                        Array copied = (Array)array.Clone();
                        for (int i = 0; i < copied.Length; i++)
                        {
                            if (copied.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copied.SetValue(m, i);
                        }
                        value = copied;
                    }
                    f.SetValue(to, value);
                }
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message by name, as the engine does; an exception is printed and the frame goes on.</summary>
        internal static void Call(Object target, string method, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                }
                methods[(type, method)] = info;
            }
            if (info == null) return;
            try
            {
                info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The scene changes at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => EngineLoop.RequestLoad(sceneName);
        public static Scene GetActiveScene() => new Scene { name = EngineLoop.activeScene };
    }
}

namespace UnityEngine.SocialPlatforms
{
    internal class NamespaceMarker { }
}
