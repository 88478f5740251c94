// Stand-in for the Unity player's side of the engine: scene builders, the frame loop, Destroy and LoadLevel at the end of a frame, output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances time by this fixed step, whereas Unity's deltaTime is each frame's
        /// measured duration.
        /// </summary>
        public static float step { get; set; } = 1f / 30f;
        public static readonly List<string> Output = new List<string>();
        public static bool quitRequested;

        internal static double time;
        internal static int frame;
        internal static int pendingAwake;
        internal static string pendingLevel;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        static int building;

        public static IEnumerable<GameObject> AllObjects { get { return objects.ToArray(); } }

        public static void Print(string line)
        {
            Console.Out.WriteLine(line);
            Output.Add(line);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear();
            pendingLevel = null; pendingAwake = 0; building = 0;
            time = 0; frame = 0;
            Input.mousePosition = Vector3.zero;
            Output.Clear();
            quitRequested = false;
            PlayerPrefs.Forget();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Application.systemLanguage = SystemLanguage.English;
            Application.loadedLevelName = "";
            UIButton.current = null;
        }

        // Destroys every root object not kept by DontDestroyOnLoad, then builds the scene.
        public static void LoadLevelNow(string name)
        {
            // An unregistered name throws here, whereas Unity logs an error rather than throwing.
            if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("No scene registered as " + name);
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent is null && !go.keep) destroyQueue.Add(go);
            ProcessDestroys();
            Application.loadedLevelName = name;
            Build(build);
        }

        public static void Frame()
        {
            frame++;
            time += step;
            int n = behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.started && b.awoken && Live(b)) { b.started = true; Call(b, "Start"); }
            }
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.started && Live(b)) Call(b, "Update");
            }
            foreach (Coroutine co in coroutines.ToArray())
                if (co.Ready()) co.Step();
            coroutines.RemoveAll(c => c.done);
            ProcessDestroys();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadLevelNow(level);
            }
        }

        public static void Send(GameObject go, string message, params object[] args)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && b.enabled && !b.destroyed) Call(b, message, args);
        }

        public static void Broadcast(string message, params object[] args)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy) Send(go, message, args);
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        // Runs build with Awake deferred; then Awake for the new components that are active.
        internal static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            AwakePending();
        }

        internal static void AwakePending()
        {
            if (building > 0 || pendingAwake == 0) return;
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                b.awoken = true;
                pendingAwake--;
                Call(b, "Awake");
            }
        }

        internal static void StopInactive()
        {
            foreach (Coroutine co in coroutines)
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
        }

        // Unity messages: found by name and argument count, most-derived declaration first, private included.
        internal static MethodInfo FindMessage(Type type, string name, int argc)
        {
            if (messages.TryGetValue((type, name, argc), out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length == argc) { found = m; break; }
            messages[(type, name, argc)] = found;
            return found;
        }

        // As Unity, an exception in a script is printed and the frame goes on.
        static void Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMessage(b.GetType(), name, args.Length);
            if (m == null) return;
            object result;
            try { result = m.Invoke(b, args); }
            catch (TargetInvocationException e) { Print(e.InnerException.ToString()); return; }
            if (result is IEnumerator routine) b.StartCoroutine(routine);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is GameObject go) Kill(go);
                else if (o is Component c && !(c is Transform))
                {
                    c.destroyed = true;
                    RemoveRef(c.gameObject.components, c);
                    if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                }
                else o.destroyed = true;
            }
            behaviours.RemoveAll(b => b.destroyed);
            pendingAwake = 0;
            foreach (MonoBehaviour b in behaviours) if (!b.awoken) pendingAwake++;
            foreach (Coroutine co in coroutines) if (co.owner.destroyed) co.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            RemoveRef(objects, go);
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
            foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
            go.transform.Detach();
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }
    }
}
