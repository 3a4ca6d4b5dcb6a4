// Stand-in for the Unity 4 engine (UnityEngine): the host-only Engine API (scenes, frames, input, contacts) and the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What one GUI call drew in the last OnGUI pass (screen pixels, top-left origin).</summary>
    public class GuiItem
    {
        public string Kind;     // "Texture", "Label", "Button" or "Box"
        public Rect Rect;
        public string Text;
        public string Texture;  // texture name, or null

        public override string ToString()
        {
            return Kind + " " + Rect + (Text != null ? " \"" + Text + "\"" : "") + (Texture != null ? " [" + Texture + "]" : "");
        }
    }

    /// <summary>The host's handle on the engine: one per process, static as Unity's is.</summary>
    public static class Engine
    {
        // ---- host-visible state ----
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string SceneName { get; private set; }
        public static List<GuiItem> Drawn = new List<GuiItem>();
        public static List<Touch> Touches = new List<Touch>();
        public static Action<string> Log = Console.WriteLine;

        // ---- engine state ----
        internal static int generation;
        internal static bool building;
        internal static int frame;
        internal static double clock;              // scaled time since Reset (Time.time)
        internal static double levelClock;         // scaled time since the last Load
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static string pendingLevel;
        internal static readonly bool[] mouseHeld = new bool[3];
        internal static readonly HashSet<int> mouseDown = new HashSet<int>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool clickUsed;

        internal class Invocation { public MonoBehaviour target; public string method; public double due; }
        internal class Routine { public MonoBehaviour owner; public IEnumerator body; public int lastFrame; }

        /// <summary>A fresh engine: every old object compares equal to null; data folder set, PlayerPrefs read from it.</summary>
        public static void Reset(string persistentDataPath)
        {
            generation++;
            building = false;
            gameObjects.Clear();
            components.Clear();
            pendingDestroys.Clear();
            invokes.Clear();
            routines.Clear();
            pendingLevel = null;
            Scenes.Clear();
            SceneName = null;
            frame = 0;
            clock = levelClock = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Input.mousePosition = Vector3.zero;
            Array.Clear(mouseHeld, 0, mouseHeld.Length);
            mouseDown.Clear();
            keysDown.Clear();
            Touches.Clear();
            Screen.width = 1280;
            Screen.height = 800;
            Screen.showCursor = true;
            Drawn.Clear();
            GUI.ResetState();
            Application.persistentDataPath = persistentDataPath ?? "";
            if (!string.IsNullOrEmpty(persistentDataPath)) Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.Load();
        }

        /// <summary>Loads a scene now: drops every scene object not kept, runs the builder, then Awake.</summary>
        public static void Load(string name)
        {
            if (name == null || !Scenes.TryGetValue(name, out var builder))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLevel = null;
            foreach (var go in SceneObjects().Where(g => g.transform.parent is null && !g.kept).ToList())
                Object.DestroyNow(go);
            building = true;
            try { builder(); }
            finally { building = false; }
            levelClock = 0;
            SceneName = name;
            Drawn.Clear();
            foreach (var b in SceneComponents(true).OfType<MonoBehaviour>().ToList())
                if (Object.Alive(b) && b.gameObject.activeInHierarchy) EnsureAwake(b);
        }

        /// <summary>A GameObject outside the scene, to hand to Instantiate.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        /// <summary>The scene's live GameObjects in creation order (kept ones included).</summary>
        public static IEnumerable<GameObject> Objects { get { return SceneObjects().ToList(); } }

        // ---- input ----
        public static void Press(int button) { mouseHeld[button] = true; mouseDown.Add(button); }
        public static void Release(int button) { mouseHeld[button] = false; }
        public static void KeyDown(KeyCode key) { keysDown.Add(key); }

        /// <summary>The physics reports a contact between a and b.</summary>
        public static void Contact(GameObject a, GameObject b)
        {
            var ca = a.GetComponent<Collider>();
            var cb = b.GetComponent<Collider>();
            // The host reports contacts on demand, with no Rigidbody or overlap check. In Unity,
            // these messages come only from physics contacts in which at least one collider has a
            // Rigidbody.
            bool trigger = (Object.Alive(ca) && ca.isTrigger) || (Object.Alive(cb) && cb.isTrigger);
            if (trigger)
            {
                SendToScripts(a, "OnTriggerEnter", cb);
                SendToScripts(b, "OnTriggerEnter", ca);
            }
            else
            {
                SendToScripts(a, "OnCollisionEnter", new Collision { collider = cb });
                SendToScripts(b, "OnCollisionEnter", new Collision { collider = ca });
            }
        }

        static void SendToScripts(GameObject go, string method, object arg)
        {
            if (!go.InScene || !go.activeInHierarchy) return;
            foreach (var s in go.components.OfType<MonoBehaviour>().ToList())
                if (Object.Alive(s) && go.activeInHierarchy) Call(s, method, arg);
        }

        // ---- the frame ----

        public static void Frame(float dt)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            clock += Time.deltaTime;
            levelClock += Time.deltaTime;

            // Start (once), FixedUpdate, Update
            foreach (var b in Behaviours())
            {
                if (!Runs(b)) continue;
                if (!b.started)
                {
                    EnsureAwake(b);
                    b.started = true;
                    Call(b, "Start");
                    if (!Runs(b)) continue;
                }
                // FixedUpdate runs exactly once per frame here, just before Update and with the
                // same deltaTime. Unity runs it on its own fixed timestep, zero or more times per
                // frame.
                Call(b, "FixedUpdate");
                if (Runs(b)) Call(b, "Update");
            }

            // Invokes that are due
            var due = invokes.Where(i => i.due <= clock).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (var i in due)
                if (Object.Alive(i.target) && i.target.gameObject.InScene && i.target.gameObject.activeInHierarchy)
                    Call(i.target, i.method);

            // Coroutines: one step each
            foreach (var r in routines.ToList())
            {
                if (!Object.Alive(r.owner) || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
                if (r.lastFrame == frame) continue;
                // Only a pending WWW delays a coroutine. Any other yielded value, WaitForSeconds
                // or a nested IEnumerator included, resumes on the next frame, unlike Unity.
                if (r.body.Current is WWW www && !www.isDone) continue;
                r.lastFrame = frame;
                if (!Step(r)) routines.Remove(r);
            }

            // Animators
            foreach (var anim in SceneComponents(true).OfType<Animator>().ToList())
                if (anim.enabled) anim.Advance(Time.deltaTime);

            // GUI, lower GUI.depth first (stable)
            Drawn.Clear();
            clickUsed = false;
            // OnGUI runs once per frame here. Unity calls it several times per frame, once for
            // each GUI event such as layout, repaint and input.
            foreach (var b in Behaviours().Where(b => FindMessage(b.GetType(), "OnGUI") != null).OrderBy(b => b.guiDepth).ToList())
            {
                if (!Runs(b)) continue;
                GUI.BeginScript(b.guiDepth);
                Call(b, "OnGUI");
                b.guiDepth = GUI.depth;
            }

            // End of frame: destroys, level load, input edges
            var gone = pendingDestroys.Where(p => p.Value <= clock).ToList();
            pendingDestroys.RemoveAll(gone.Contains);
            foreach (var p in gone) Object.DestroyNow(p.Key);
            var level = pendingLevel;
            pendingLevel = null;
            if (level != null) Load(level);
            mouseDown.Clear();
            keysDown.Clear();
            Touches.Clear();
        }

        // ---- helpers used by the other files ----

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return gameObjects.Where(g => g.InScene);
        }

        internal static IEnumerable<Component> SceneComponents(bool activeOnly)
        {
            return components.Where(c => !c.IsDestroyed && c.gameObject.InScene && (!activeOnly || c.gameObject.activeInHierarchy));
        }

        static List<MonoBehaviour> Behaviours()
        {
            return SceneComponents(false).OfType<MonoBehaviour>().ToList();
        }

        static bool Runs(MonoBehaviour b)
        {
            return Object.Alive(b) && b.enabled && b.gameObject.InScene && b.gameObject.activeInHierarchy;
        }

        internal static void EnsureAwake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body, lastFrame = frame };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r)
        {
            try { return r.body.MoveNext(); }
            catch (Exception e)
            {
                var n = r.body.GetType().Name; // the compiler names an iterator "<Method>d__N"
                ReportException(e, r.owner, n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n);
                return false;
            }
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The named method on the script's class or its bases (derived first), any access.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messageCache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !m.ContainsGenericParameters);
                if (found != null) break;
            }
            messageCache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls a message if the script has it (arg passed when it takes one parameter); false when it has none.</summary>
        internal static bool Call(MonoBehaviour target, string name, object arg = null)
        {
            var m = FindMessage(target.GetType(), name);
            if (m == null) return false;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e, target, name);
            }
            catch (ArgumentException e)
            {
                ReportException(e, target, name);
            }
            return true;
        }

        static void ReportException(Exception e, MonoBehaviour target, string method)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + " (" + target.GetType().Name + "." + method + ")");
        }
    }
}
