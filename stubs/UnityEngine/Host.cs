// Stand-in for the Unity engine: the player loop (scenes, frames, messages, destruction) as the host program drives it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
namespace UnityEngine
{
    public static class Host
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static List<Object> doomed = new List<Object>();
        internal static string pendingScene;

        public static event Action<string> Printed;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void LoadScene(string name)
        {
            foreach (var t in Transform.roots.ToArray())
                if (!t.gameObject.prefab && !t.gameObject.keep) Kill(t.gameObject);
            Coroutine.StopInactive();
            scenes[name]();
        }

        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true };

        public static void Place(GameObject prefabRoot)
        {
            prefabRoot.prefab = false;
            Wake(prefabRoot);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            // Every frame lasts exactly a sixtieth of a second scaled by timeScale, unlike Unity,
            // which measures real frame time.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time = (float)(Time.clock += Time.deltaTime);
            var live = Scene().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            // FixedUpdate and LateUpdate are never sent in this loop, unlike Unity.
            foreach (var c in live)
                if (Runs(c) && !c.started) { c.started = true; Send(c, "Start"); }
            foreach (var c in live)
                if (Runs(c) && c.started) Send(c, "Update");
            Coroutine.RunAll();
            // OnGUI runs once a frame here, while Unity calls it for each GUI event, often several
            // times a frame.
            foreach (var c in live)
                if (Runs(c) && c.started) Send(c, "OnGUI");
            while (doomed.Count > 0)
            {
                var o = doomed[0];
                doomed.RemoveAt(0);
                Kill(o);
            }
            Coroutine.StopInactive();
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
        }

        public static void SetTouches(params Touch[] touches) => Input.current = touches;

        public static void SendApplicationPause(bool paused)
        {
            foreach (var c in Scene().SelectMany(g => g.components).ToList()) Send(c, "OnApplicationPause", paused);
        }

        public static void Quit() => PlayerPrefs.Save();

        public static void Print(string line)
        {
            line = string.Format(CultureInfo.InvariantCulture, "[{0,9:0.000}] {1}", Time.time, line);
            Console.Out.WriteLine(line);
            Printed?.Invoke(line);
        }

        static bool Runs(MonoBehaviour c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;

        // Active scene objects, parents before children, in hierarchy order.
        internal static IEnumerable<GameObject> Scene() => Transform.roots.Where(t => !t.gameObject.prefab).ToArray().SelectMany(Walk);
        static IEnumerable<GameObject> Walk(Transform t)
        {
            if (!t.gameObject.active) yield break;
            yield return t.gameObject;
            foreach (var c in t.children.ToArray())
                foreach (var g in Walk(c)) yield return g;
        }

        internal static void Wake(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) Awake(c);
            foreach (var t in g.transform.children.ToArray()) Wake(t.gameObject);
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour m && !m.awoken && !m.destroyed && m.gameObject.activeInHierarchy)
            {
                m.awoken = true;
                // No OnEnable follows Awake here, unlike Unity.
                Send(m, "Awake");
            }
        }

        // Destroys at once: OnDestroy of components that woke, then the children.
        static void Kill(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                foreach (var c in g.components.Skip(1).ToArray()) Kill(c);
                foreach (var t in g.transform.children.ToArray()) Kill(t.gameObject);
                g.transform.parent?.children.Remove(g.transform);
                Transform.roots.Remove(g.transform);
                g.transform.destroyed = true;
            }
            else if (o is Component c)
            {
                // OnDestroy comes without an OnDisable before it, unlike Unity.
                if (c is MonoBehaviour m && m.awoken) Send(m, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        // Messages are found by name on the class and its bases, whatever their access.
        internal static MethodInfo Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name)] = m;
        }

        internal static void Send(Component c, string name, params object[] args)
        {
            if (c is not MonoBehaviour) return;
            var m = Method(c.GetType(), name, args.Length);
            try { m?.Invoke(c, args); }
            catch (TargetInvocationException e) { Print(e.InnerException.ToString()); }
        }
    }
}
