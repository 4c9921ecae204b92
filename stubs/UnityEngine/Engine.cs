// Stand-in for the Unity player loop (not the real engine): scenes built from the start's scene
// table, script lifecycle by reflection, coroutines, deferred destroy, prefabs read from plain-text
// descriptors, and a simulated clock of 0.02 s frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// Every frame lasts exactly this long and runs FixedUpdate once, so Time.time is the frame
        /// count times 0.02 s; in Unity frame length varies and FixedUpdate can run several times
        /// or not at all in one frame.
        /// </summary>
        public const float FrameTime = 0.02f;
        static List<GameObject> objects = new List<GameObject>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<Object> destroying = new List<Object>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string nextScene;
        static bool building, template;
        public static string Scene;
        public static int Frame;
        public static bool Stopped;
        public static bool Fresh;       // a scene has loaded and no frame has run yet
        public static float Time { get { return Frame * FrameTime; } }

        // A scene: its scripts, each on an object of its name, whose public engine-typed fields get new
        // objects named after the field; `add` gives objects components ("obj:Comp,Comp"), `nest` moves
        // objects under a panel ("panel>obj,obj"), `hide` names the objects that start inactive.
        public static void AddScene(string name, Type[] scripts, string add = "", string hide = "", string nest = "")
        {
            scenes[name] = () =>
            {
                foreach (var m in scripts.Select(t => new GameObject(t.Name).AddComponent(t)).ToList()) Fill((MonoBehaviour)m);
                foreach (var entry in Words(add))
                {
                    var p = entry.Split(':');
                    var go = Resolve(p[0], objects).FirstOrDefault() ?? new GameObject(p[0]);
                    foreach (var c in p[1].Split(',')) Dress(go, TypeOf(c));
                }
                foreach (var entry in Words(nest))
                {
                    var p = entry.Split('>');
                    var panel = Must(p[0], objects);
                    foreach (var c in p[1].Split(','))
                    {
                        var child = Must(c, panel.transform.parent != null ? panel.transform.parent.SelfAndDescendants() : objects);
                        child.transform.SetParent(panel.transform);
                        if (panel.GetComponent<ToggleGroup>() != null) child.GetComponent<Toggle>().group = panel.GetComponent<ToggleGroup>();
                    }
                }
                foreach (var h in Words(hide)) Must(h, objects).activeSelf_ = false;
            };
        }

        static string[] Words(string s) { return s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries); }

        internal static void Register(GameObject g) { if (!template) { objects.Add(g); g.inScene = true; } }
        internal static List<GameObject> Live() { return objects.Where(g => !g.destroyed && g.activeInHierarchy).ToList(); }
        // "name#N": the N-th of the active objects of that name, in the order `show` prints them
        public static GameObject FindLive(string path)
        {
            int cut = path.LastIndexOf('#'), n;
            if (cut < 0 || !int.TryParse(path.Substring(cut + 1), out n)) { n = 1; cut = path.Length; }
            var live = Roots().SelectMany(r => r.transform.SelfAndDescendants()).Where(g => !g.destroyed && g.activeInHierarchy);
            return Resolve(path.Substring(0, cut), live).ElementAtOrDefault(n - 1);
        }
        public static IEnumerable<GameObject> Roots() { return objects.Where(g => g.transform.parent == null).ToList(); }

        static GameObject Must(string path, IEnumerable<GameObject> within)
        {
            var go = Resolve(path, within).FirstOrDefault();
            if (go == null) throw new ArgumentException("scene table: no object " + path);
            return go;
        }

        // "name", or "owner.name" / "parent/child" for a descendant
        static List<GameObject> Resolve(string path, IEnumerable<GameObject> within)
        {
            var list = within.ToList();
            var exact = list.Where(g => g.name == path).ToList();
            int cut = path.IndexOfAny(new[] { '.', '/' });
            if (exact.Count > 0 || cut < 0) return exact;
            var head = list.FirstOrDefault(g => g.name == path.Substring(0, cut));
            return head == null ? exact : Resolve(path.Substring(cut + 1), head.transform.SelfAndDescendants().Skip(1).Where(list.Contains));
        }

        static Dictionary<string, Type> types = new Dictionary<string, Type>();
        static Type TypeOf(string name)
        {
            Type t;
            if (!types.TryGetValue(name, out t))
                types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .First(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            return t;
        }

        // Fills a behaviour's empty public fields of engine types: the same object's component of that
        // type when it has one, else a new child object named after the field.
        static void Fill(MonoBehaviour m)
        {
            foreach (var f in m.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
                if (!ReferenceEquals(f.GetValue(m), null)) continue;
                var own = f.FieldType == typeof(GameObject) ? null : m.gameObject.GetComponent(f.FieldType);
                if (own == null || own == m)
                {
                    var go = new GameObject(f.Name);
                    go.transform.SetParent(m.transform);
                    f.SetValue(m, f.FieldType == typeof(GameObject) ? go : Dress(go, f.FieldType));
                }
                else f.SetValue(m, own);
            }
        }

        // A control as a scene would hold it: buttons and toggles with an image and a text label.
        static Component Dress(GameObject go, Type type)
        {
            var c = go.AddComponent(type);
            if (c is Button || c is Toggle)
            {
                go.AddComponent<Image>();
                new GameObject("Text").AddComponent<Text>().transform.SetParent(go.transform);
            }
            foreach (var image in go.GetComponentsInChildren<Image>(true)) image.sprite = image.sprite ?? new Sprite();
            if (c is MonoBehaviour m) Fill(m);
            return c;
        }

        internal static GameObject BuildPrefab(string file, bool asTemplate)
        {
            bool oldTemplate = template, oldBuilding = building;
            template = asTemplate; building = true;
            try
            {
                var stack = new List<GameObject>();
                foreach (var line in File.ReadAllLines(file))
                {
                    if (line.Trim() == "" || line.Trim().StartsWith("#")) continue;
                    int depth = (line.Length - line.TrimStart().Length) / 2;
                    var parts = line.Split(':');
                    var head = Words(parts[0]);
                    var go = new GameObject(head[0]);
                    foreach (var h in head.Skip(1).Where(h => h.StartsWith("tag="))) go.tag = h.Substring(4);
                    if (parts.Length > 1) foreach (var c in Words(parts[1])) go.AddComponent(TypeOf(c));
                    foreach (var image in go.GetComponents<Image>()) image.sprite = new Sprite();
                    if (depth > 0) go.transform.SetParent(stack[depth - 1].transform);
                    stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(go);
                }
                foreach (var m in stack[0].GetComponentsInChildren<MonoBehaviour>(true)) Fill(m);
                stack[0].prefab = file;
                return stack[0];
            }
            finally { template = oldTemplate; building = oldBuilding; }
        }

        internal static GameObject Instantiate(GameObject source)
        {
            // Only objects loaded from a prefab file can be cloned, and the clone is rebuilt from
            // that file, so changes made to the source at run time are not copied; Unity clones
            // any object with its current state.
            if (source.prefab == null) throw new NotSupportedException("only prefabs are instantiated here");
            var go = BuildPrefab(source.prefab, false);
            go.name = source.name + "(Clone)";
            Activate(go);
            return go;
        }

        // ---- lifecycle ----
        static MethodInfo Method(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo mi;
            if (!methods.TryGetValue(key, out mi))
            {
                for (var t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    mi = t.GetMethod(name, Flags | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = mi;
            }
            return mi;
        }

        // Runs a script callback; an exception is printed and the frame goes on, as in Unity.
        public static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Print(e); }
        }

        static void Print(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        static void Call(MonoBehaviour m, string name)
        {
            var mi = Method(m.GetType(), name);
            if (mi != null) Run(() => { if (mi.Invoke(m, null) is IEnumerator e) StartCoroutine(m, e, name); });
        }

        static void Enable(MonoBehaviour m)
        {
            if (!m.awoken) { m.awoken = true; Call(m, "Awake"); }
            if (m.enabled && !m.enabledCalled && !m.destroyed && m.gameObject.activeInHierarchy) { m.enabledCalled = true; Call(m, "OnEnable"); }
        }

        static void Disable(MonoBehaviour m)
        {
            if (!m.enabledCalled) return;
            m.enabledCalled = false;
            Call(m, "OnDisable");
        }

        static void Activate(GameObject g)
        {
            foreach (var go in g.transform.SelfAndDescendants())
                if (go.activeInHierarchy) foreach (var m in go.components.OfType<MonoBehaviour>().ToList()) Enable(m);
        }

        static void Deactivate(GameObject g)
        {
            foreach (var go in g.transform.SelfAndDescendants())
                if (go.activeSelf) foreach (var m in go.components.OfType<MonoBehaviour>().ToList()) { Disable(m); StopCoroutines(m, null); }
        }

        internal static void ActiveChanged(GameObject g, bool active)
        {
            if (building || !g.inScene) return;
            if (active) Activate(g); else Deactivate(g);
        }

        internal static void Added(Component c)
        {
            if (!building && c.gameObject.inScene && c is MonoBehaviour m && c.gameObject.activeInHierarchy) Enable(m);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var m = b as MonoBehaviour;
            if (building || m == null || !b.gameObject.inScene || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(m); else Disable(m);
        }

        internal static void Destroy(Object obj)
        {
            if (obj && !destroying.Contains(obj)) destroying.Add(obj);
        }

        /// <summary>
        /// Destroying a script or object calls OnDisable and stops its coroutines but never calls
        /// OnDestroy, which Unity calls on each destroyed script.
        /// </summary>
        static void Kill(Object obj)
        {
            if (!obj) return;
            var c = obj as Component;
            if (c != null)
            {
                if (c is MonoBehaviour m) { Disable(m); StopCoroutines(m, null); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                return;
            }
            var g = (GameObject)obj;
            if (g.activeInHierarchy) Deactivate(g);
            foreach (var d in g.transform.SelfAndDescendants())
            {
                foreach (var m in d.components.OfType<MonoBehaviour>()) StopCoroutines(m, null);
                foreach (var comp in d.components) comp.destroyed = true;
                d.destroyed = true;
                objects.Remove(d);
            }
            if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var co = new Coroutine { owner = owner, method = name ?? NameOf(routine) };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static string NameOf(IEnumerator e)
        {
            string n = e.GetType().Name;
            return n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Print(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                if (top.Current is IEnumerator inner) { co.stack.Push(inner); continue; }
                co.waitingOn = top.Current;
                co.notBefore = Frame + 1;
                if (top.Current is WaitForSeconds w) co.until = Time + w.seconds;
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && (name == null || c.method == name))) co.done = true;
        }

        static void Resume(bool fixedStep)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || Frame < co.notBefore) continue;
                var w = co.waitingOn;
                bool ready = fixedStep ? w is WaitForFixedUpdate
                    : w is WaitForSeconds ? Time >= co.until - 0.001f
                    : w is Coroutine c ? c.done
                    : !(w is WaitForFixedUpdate);
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- frames and scenes ----
        public static void LoadScene(string name) { nextScene = name; }
        public static void Quit() { Console.WriteLine("Application.Quit"); Stopped = true; }

        public static void Load(string name)
        {
            foreach (var g in Roots()) Kill(g);
            objects.Clear(); coroutines.Clear(); destroying.Clear();
            InputField.focused = null;
            Action build;
            // The old scene is already torn down here, so an unknown name leaves no scene at all;
            // Unity logs an error and keeps the current scene.
            if (!scenes.TryGetValue(name, out build)) { Console.WriteLine("Scene '" + name + "' is not in the scene table"); return; }
            Scene = name;
            Fresh = true;
            Console.WriteLine("== scene " + name);
            building = true;
            try { build(); } finally { building = false; }
            foreach (var g in Roots()) if (g.activeSelf) Activate(g);
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        static void Each(string name)
        {
            foreach (var m in Behaviours()) if (m.started && m.enabledCalled && !m.destroyed) Call(m, name);
        }

        public static void Step()
        {
            Frame++;
            Fresh = false;
            foreach (var m in Behaviours()) if (!m.started && m.enabledCalled && !m.destroyed) { m.started = true; Call(m, "Start"); }
            Each("FixedUpdate");
            Resume(true);
            // No LateUpdate pass follows Update, unlike Unity, which calls LateUpdate on each
            // enabled script after every Update pass.
            Each("Update");
            Resume(false);
            foreach (var o in destroying.ToList()) Kill(o);
            destroying.Clear();
            Input.EndFrame();
            if (nextScene != null) { var s = nextScene; nextScene = null; Load(s); }
        }

        public static void MouseDown(GameObject go)
        {
            foreach (var m in go.components.OfType<MonoBehaviour>().ToList()) Call(m, "OnMouseDown");
        }
    }
}
