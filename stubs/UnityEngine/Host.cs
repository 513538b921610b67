// Stand-in of the Unity player's loop (scenes, frames, messages, coroutines, Instantiate) driven by the host program: plain replacement, Unity can't run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation { public MonoBehaviour owner; public string method; public float due; }

        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> pending = new List<GameObject>();   // made while deferring, woken after
        internal static int deferDepth;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invocations = new List<Invocation>();
        internal static int pendingScene = -1, activeScene = -1;

        public static bool QuitRequested { get; internal set; }
        public static string LastOpenedUrl { get; internal set; }
        public static bool SupportsGyroscope = true;
        public static SystemLanguage Language = SystemLanguage.English;
        public static string PlayerPrefsPath { get => PlayerPrefs.FilePath; set => PlayerPrefs.FilePath = value; }

        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        public static void SetMouse(Vector3 position, bool pressed) { Input.nextMouse = position; Input.nextPressed = pressed; }
        public static void PressKeys(params KeyCode[] keys) => Input.nextKeys.UnionWith(keys);

        // Marks a tree as an asset: no messages, not found by Find*, kept across loads; Instantiate gives live copies.
        // Make it while a scene is being built (its components are not awake yet then).
        public static GameObject MakePrefab(GameObject root)
        {
            root.asset = true;
            root.transform.SetParent(null, false);
            foreach (var b in root.GetComponentsInChildren<Behaviour>(true)) b.live = false;
            return root;
        }

        public static void Reset()
        {
            DestroyRoots(objects.Where(g => g.transform.parent == null).ToArray());
            objects.Clear(); pending.Clear(); deferDepth = 0;
            destroyQueue.Clear(); coroutines.Clear(); invocations.Clear();
            scenes.Clear(); pendingScene = -1; activeScene = -1;
            Time.Restart(); Input.Clear(); Physics.contacts.Clear();
            QuitRequested = false; LastOpenedUrl = null;
            XR.XRSettings.enabled = false; XR.XRSettings.loadedDeviceName = "";
            Application.targetFrameRate = -1; Screen.orientation = ScreenOrientation.Portrait;
        }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();

            for (var todo = LiveBehaviours(false); todo.Count > 0; todo = LiveBehaviours(false))
                foreach (var mb in todo)
                    if (mb.live && !mb.started)
                    {
                        mb.started = true;
                        if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                        Send(mb, "OnBecameVisible"); // nothing is culled here: every renderer is in view
                    }
            foreach (var mb in LiveBehaviours(true)) if (mb.live) Send(mb, "Update");
            ResumeCoroutines();
            RunInvocations();
            Physics.Simulate(Time.deltaTime);

            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            if (pendingScene >= 0) LoadNow();
        }

        static List<MonoBehaviour> LiveBehaviours(bool started)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb && mb.live && mb.started == started) list.Add(mb);
            return list;
        }

        // ---- scenes ----
        internal static void LoadNow()
        {
            int index = pendingScene;
            pendingScene = -1;
            DestroyRoots(objects.Where(g => g.transform.parent == null && !g.kept && !g.IsAsset).ToArray());
            activeScene = index;
            BeginDefer();
            try { scenes[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndDefer(); }
        }

        // OnDisable on every live root first, then the destruction.
        static void DestroyRoots(GameObject[] roots)
        {
            foreach (var r in roots) if (!r.destroyed && !r.Quiet && r.activeInHierarchy) Deactivate(r);
            foreach (var r in roots) DestroyNow(r);
        }

        // ---- object lifecycle ----
        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (deferDepth > 0) pending.Add(go);
        }

        internal static void BeginDefer() => deferDepth++;
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = pending;
            pending = new List<GameObject>();
            foreach (var go in list)
                foreach (var c in go.components.ToArray())
                {
                    if (go.destroyed || go.IsAsset || !go.activeInHierarchy) break;
                    Wake(c);
                }
        }

        // Awake once, then OnEnable when enabled.
        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.live && !b.destroyed && b.go.activeInHierarchy)
            {
                b.live = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }
            foreach (var co in coroutines) if (ReferenceEquals(co.owner.go, go)) co.done = true;
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.dying) return;
                go.dying = true;
                if (!go.Quiet && go.activeInHierarchy) Deactivate(go);
                go.transform.Link(null);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.go.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (c.awoken) Send(c, "OnDestroy");
            foreach (var child in go.transform.children.ToArray()) { child.gameObject.dying = true; DestroyTree(child.gameObject); }
            foreach (var c in go.components) Forget(c);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            c.OnDetach();
            if (c is MonoBehaviour mb)
            {
                foreach (var co in coroutines) if (co.owner == mb) co.done = true;
                invocations.RemoveAll(i => ReferenceEquals(i.owner, mb));
            }
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // A Unity message: the most derived method of that name, public or not, declared below MonoBehaviour.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        // Calls the message if the component has it; an exception is logged and the frame goes on, as in Unity.
        internal static object Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour)) return null;
            var m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            int n = m.GetParameters().Length;
            try { return m.Invoke(c, n == 0 ? null : args.Take(n).ToArray()); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // ---- coroutines and Invoke ----
        internal static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.done = true; return; }
            object y = co.routine.Current;
            co.readyFrame = Time.frameCount + 1;
            co.wait = y;
            if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
        }

        static void ResumeCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (Time.frameCount < co.readyFrame) continue;
                bool ready = co.wait switch
                {
                    WaitForSeconds _ => Time.time >= co.until,
                    CustomYieldInstruction c => !c.keepWaiting,
                    _ => true,
                };
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvocations()
        {
            foreach (var inv in invocations.ToArray())
            {
                if (inv.due > Time.time || !invocations.Contains(inv)) continue;
                invocations.Remove(inv);
                if (inv.owner.destroyed) continue;
                Send(inv.owner, inv.method);
            }
        }
    }

    // Instantiate: copies a GameObject tree (or a ScriptableObject) the way Unity's serializer would.
    internal static class Cloner
    {
        internal static Object Clone(Object original)
        {
            if (original is GameObject || original is Component)
            {
                var srcGo = original as GameObject ?? ((Component)original).gameObject;
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                GameObject root;
                Host.BeginDefer();
                try
                {
                    root = CopyTree(srcGo, map);
                    foreach (var pair in map.ToArray())
                        if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
                    root.name = srcGo.name + "(Clone)";
                    root.transform.position = srcGo.transform.position; root.transform.rotation = srcGo.transform.rotation;
                }
                finally { Host.EndDefer(); }
                return (Object)map[original];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>(), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, src.transform is RectTransform) { layer = src.layer, tag = src.tag };
            dst.activeFlag = src.activeFlag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (var c in src.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
                CopyTree(child.gameObject, map).transform.Link(dst.transform);
            return dst;
        }

        // Engine types: every field but [NonSerialized]; game types: public or [SerializeField] ones, no delegates.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (TryCopy(f.GetValue(src), map, engine, depth, out var v)) f.SetValue(dst, v);
                }
            }
        }

        static bool TryCopy(object value, Dictionary<object, object> map, bool engine, int depth, out object result)
        {
            result = value;
            if (value == null || value is string) return true;
            if (value is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            var type = value.GetType();
            if (type.IsValueType) return true;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (TryCopy(a.GetValue(i), map, engine, depth, out var e)) copy.SetValue(e, i);
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(TryCopy(item, map, engine, depth, out var e) ? e : null);
                result = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.FullName.StartsWith("System.") && depth < 10)
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, depth + 1);
                result = copy;
                return true;
            }
            return engine;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name => buildIndex >= 0 && buildIndex < Host.scenes.Count ? Host.scenes[buildIndex].name : null;
    }

    // Loads happen at the end of the frame (Host.Step).
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Host.activeScene };
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadScene(Host.scenes.FindIndex(s => s.name == sceneName), mode);
        }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            Host.pendingScene = sceneBuildIndex;
        }
    }
}
