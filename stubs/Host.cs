// Stand-in for the Unity player loop. Host is the stand-in's own entry (not Unity's): it registers scene
// builders and runs frames (start, FixedUpdate + physics, Update, coroutines, animators, LateUpdate,
// destroys, level load). Time and Application are Unity's names, driven from here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static string pendingLevel;

        // the components the frame loop visits, kept apart so a frame need not walk every object
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<BoxCollider> boxes = new List<BoxCollider>();
        internal static readonly List<Animator> animators = new List<Animator>();

        internal static void Register(GameObject go)
        {
            go.registered = true;
            objects.Add(go);
            foreach (Component c in go.components) Track(c);
        }

        internal static void Track(Component c)
        {
            if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
            else if (c is Rigidbody) bodies.Add((Rigidbody)c);
            else if (c is BoxCollider) boxes.Add((BoxCollider)c);
            else if (c is Animator) animators.Add((Animator)c);
        }

        static void Untrack(Component c)
        {
            if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
            else if (c is Rigidbody) bodies.Remove((Rigidbody)c);
            else if (c is BoxCollider) boxes.Remove((BoxCollider)c);
            else if (c is Animator) animators.Remove((Animator)c);
        }

        /// <summary>Set by Application.Quit().</summary>
        public static bool quit { get; set; }

        /// <summary>Frames run since the start (or the last Reset).</summary>
        public static int frameCount { get; private set; }

        /// <summary>The builder run when Application.LoadLevel(name) takes effect.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        /// <summary>Runs frames until done() is true; false if maxFrames passed first.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                RunFrame();
            }
            return done();
        }

        public static void RunFrame()
        {
            frameCount++;
            Time.BeginFrame();
            RunPendingStarts();
            // There is exactly one FixedUpdate and one physics step per frame, and none while
            // timeScale is 0, with a step of 1/60 s times timeScale. Unity instead runs as many
            // fixed steps (zero, one or several) as the elapsed time fills, using a settable
            // fixedDeltaTime that defaults to 0.02 s and is not scaled by timeScale.
            if (Time.timeScale > 0f)
            {
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Step(Time.fixedDeltaTime);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            Broadcast("Update");
            TickCoroutines();
            Animator.StepAll(Time.deltaTime);
            Broadcast("LateUpdate");
            Input.EndFrame();
            ProcessDestroys();
            ProcessLoad();
        }

        /// <summary>Destroys every object (kept ones too), clears pending loads, destroys and coroutines,
        /// sets Time back, clears Input and quit. Registered scenes stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) mb.StopAllCoroutines();
                    c.destroyed = true;
                }
                go.destroyed = true;
                go.registered = false;
            }
            objects.Clear();
            behaviours.Clear();
            bodies.Clear();
            boxes.Clear();
            animators.Clear();
            pendingDestroys.Clear();
            pendingLevel = null;
            Application.loadedLevelName = string.Empty;
            Time.ResetClock();
            Input.ResetState();
            Physics.ResetState();
            quit = false;
            frameCount = 0;
        }

        // ---- scene load

        internal static void RequestLoad(string name) { pendingLevel = name; }

        static void ProcessLoad()
        {
            if (pendingLevel == null) return;
            string name = pendingLevel;
            pendingLevel = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null) && !go.keepOnLoad) DestroyNow(go);
            Application.loadedLevelName = name;
            build();
        }

        // ---- messages

        static readonly Dictionary<(Type, string, Type), MethodInfo> methodCache = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>The most-derived method of that name (any access level), taking no parameter or the given one.</summary>
        internal static MethodInfo FindMessage(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (argType != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType)))
                    {
                        if (found == null || (ps.Length == 1 && found.GetParameters().Length == 0)) found = m;
                    }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }

        /// <summary>Calls a message on a script as Unity does: found by reflection; an exception is logged and the frame goes on.</summary>
        internal static bool Call(MonoBehaviour target, string name, object arg = null, Type argType = null)
        {
            MethodInfo m = FindMessage(target.GetType(), name, argType);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
                IEnumerator routine = result as IEnumerator;
                if (routine != null && Object.IsAlive(target)) target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }

        /// <summary>Sends a message to every script on the object (used for collisions and animation events).</summary>
        internal static void SendToScripts(GameObject go, string name, object arg = null, Type argType = null)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.enabled && mb.awoken && go.activeInHierarchy) Call(mb, name, arg, argType);
            }
        }

        static List<MonoBehaviour> LiveBehaviours(bool startedOnly)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.destroyed && mb.enabled && mb.awoken && (!startedOnly || mb.started) && mb.gameObject.activeInHierarchy) list.Add(mb);
            return list;
        }

        static bool StillLive(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours(true))
                if (StillLive(mb)) Call(mb, message);
        }

        static void RunPendingStarts()
        {
            while (true)
            {
                List<MonoBehaviour> pending = LiveBehaviours(false).FindAll(mb => !mb.started);
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.started || !StillLive(mb)) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        static void TickCoroutines()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.coroutines.Count == 0) continue;
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    if (mb.destroyed || !mb.gameObject.activeInHierarchy) break;
                    co.Tick();
                }
            }
        }

        // ---- activation

        internal static List<GameObject> ActiveSubtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            CollectActive(root.transform, list);
            return list;
        }

        static void CollectActive(Transform t, List<GameObject> list)
        {
            if (!t.gameObject.activeInHierarchy) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.children) CollectActive(c, list);
        }

        /// <summary>The object has just become active in the hierarchy: Awake (first time) and OnEnable on its and its active children's scripts.</summary>
        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in ActiveSubtree(root))
                foreach (Component c in go.components.ToArray())
                    if (go.activeInHierarchy) WakeComponent(c);
        }

        internal static void WakeComponent(Component c)
        {
            PlayOnAwake(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        /// <summary>These objects were active and are no longer: OnDisable, and their coroutines stop.</summary>
        internal static void Deactivate(List<GameObject> wereActive)
        {
            foreach (GameObject go in wereActive)
            {
                if (go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed) continue;
                    mb.StopAllCoroutines();
                    if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                }
            }
        }

        static void PlayOnAwake(Component c)
        {
            AudioSource source = c as AudioSource;
            if (source != null && source.enabled && source.playOnAwake && source.clip != null) source.Play();
        }

        internal static void OnBehaviourEnabled(Behaviour b)
        {
            PlayOnAwake(b);
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && mb.awoken) Call(mb, "OnEnable");
        }

        internal static void OnBehaviourDisabled(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && mb.awoken) Call(mb, "OnDisable");
        }

        // ---- destruction

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time);
            pendingDestroys.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due)
                if (Object.IsAlive(p.Key)) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null))
            {
                List<GameObject> all = new List<GameObject>();
                CollectAll(go.transform, all);
                if (go.activeInHierarchy)
                {
                    List<GameObject> active = ActiveSubtree(go);
                    foreach (GameObject a in active)
                        foreach (Component c in a.components.ToArray())
                        {
                            MonoBehaviour mb = c as MonoBehaviour;
                            if (mb != null && !mb.destroyed && mb.enabled && mb.awoken) Call(mb, "OnDisable");
                        }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            mb.StopAllCoroutines();
                            if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                        }
                        c.destroyed = true;
                        Untrack(c);
                    }
                    g.destroyed = true;
                    g.registered = false;
                    objects.Remove(g);
                }
                go.transform.Detach();
                return;
            }
            Component comp = obj as Component;
            if (!ReferenceEquals(comp, null))
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                comp.destroyed = true;
                Untrack(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void CollectAll(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children) CollectAll(c, list);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s before scaling. In Unity, deltaTime and
        /// unscaledDeltaTime follow the measured length of each frame instead.
        /// </summary>
        const float Step = 1f / 60f;
        static float m_TimeScale = 1f;
        static float m_DeltaTime = Step;
        internal static bool inFixedStep;

        /// <summary>Game time in seconds (scaled by timeScale).</summary>
        public static float time { get; private set; }
        /// <summary>Advances 1/60 s each frame whatever the timeScale, so every run is repeatable.</summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float unscaledDeltaTime { get; private set; }

        /// <summary>The frame's 1/60 s scaled by timeScale; inside FixedUpdate the fixed step.</summary>
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : m_DeltaTime; } }

        /// <summary>One physics step per frame covering the frame's scaled time.</summary>
        public static float fixedDeltaTime { get { return Step * m_TimeScale; } }

        public static float timeScale
        {
            get { return m_TimeScale; }
            set { m_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void BeginFrame()
        {
            m_DeltaTime = Step * m_TimeScale;
            time += m_DeltaTime;
            unscaledDeltaTime = Step;
            realtimeSinceStartup += Step;
        }

        internal static void ResetClock()
        {
            m_TimeScale = 1f;
            m_DeltaTime = Step;
            time = 0f;
            realtimeSinceStartup = 0f;
            unscaledDeltaTime = Step;
            inFixedStep = false;
        }
    }

    public static class Application
    {
        static string m_PersistentDataPath;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadLevel(string name) { Host.RequestLoad(name); }

        public static string loadedLevelName { get; internal set; } = string.Empty;

        /// <summary>
        /// Only sets Host.quit, and frames go on running. In Unity a built player exits.
        /// </summary>
        public static void Quit() { Host.quit = true; }

        /// <summary>
        /// Only logs the address. Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>
        /// Always false here. In Unity it is true when the game runs inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }

        /// <summary>A folder the host may set; by default a fresh temporary folder.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (m_PersistentDataPath == null)
                {
                    // A new folder is made for each process, so saved files do not carry over to
                    // the next run. Unity's read-only path stays the same between launches of a
                    // build.
                    m_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(m_PersistentDataPath);
                }
                return m_PersistentDataPath;
            }
            set { m_PersistentDataPath = value; }
        }
    }
}
