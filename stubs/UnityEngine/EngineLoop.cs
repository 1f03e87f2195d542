// Stand-in for the Unity engine: the player loop and the host's hook into the engine stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // What the Host calls: set the folders, the scene loader and the Resources, feed Input, run frames.
    public static class EngineLoop
    {
        // A start of the app: persistentDataPath (temporaryCachePath is its "Cache" folder) and the file that keeps PlayerPrefs.
        public static void SetDataFolder(string persistentDataPath, string playerPrefsFile)
        {
            QuitRequested = false;
            Directory.CreateDirectory(persistentDataPath);
            Application.s_PersistentDataPath = Path.GetFullPath(persistentDataPath);
            PlayerPrefs.Open(playerPrefsFile);
        }
        // Called with the scene name and whether it loads additively, when Application.LoadLevel* takes effect.
        public static void SetSceneLoader(Action<string, bool> loader) { s_Loader = loader; }
        // Resources.Load(path) finds what make builds; it is built once, on first load, as an asset outside the scene.
        public static void RegisterResource(string path, Func<Object> make) { Resources.s_Registered[path] = make; }
        // Builds objects as assets (prefabs): they stay outside the scene and get no messages until instantiated.
        public static T BuildAsset<T>(Func<T> make) { s_AssetMode++; try { return make(); } finally { s_AssetMode--; } }
        public static void SetScreen(int width, int height) { Screen.s_Width = width; Screen.s_Height = height; }
        public static void FeedMouse(Vector3 position, bool left, bool right) { Input.s_MousePosition = position; Input.s_Next[0] = left; Input.s_Next[1] = right; }
        public static void FeedTouches(params Touch[] touches) { Input.s_Touches = touches ?? new Touch[0]; }
        // Text typed on the next frame (Input.inputString, the focused GUI text field).
        public static void FeedText(string text) { Input.s_NextText += text; }
        // Where the last OnGUI pass put the controls with this label: screen rectangles, origin top left.
        public static Rect[] GUIControls(string label) { return GUI.s_LastPass.FindAll(c => c.Key == label).ConvertAll(c => c.Value).ToArray(); }
        public static void FeedKey(KeyCode key, bool down) { if (down) Input.s_NextKeys.Add(key); else Input.s_NextKeys.Remove(key); }
        // The app going to the background (true) or coming back (false): OnApplicationPause to every live behaviour.
        public static void Pause(bool pause)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Live && FindMethod(b.GetType(), "OnApplicationPause", false) != null) CallByName(b, "OnApplicationPause", pause, false);
        }
        // Text the user types on the next on-screen keyboard that opens (TouchScreenKeyboard).
        public static void FeedKeyboard(string text) { TouchScreenKeyboard.s_Typed = text; }
        // Where Debug writes (the console unless set; null for silence).
        public static TextWriter LogOutput = Console.Out;
        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        // One frame: FixedUpdate steps, Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene loads.
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            s_FixedTime += Time.deltaTime;
            while (Time.fixedTime + Time.fixedDeltaTime <= s_FixedTime)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                float dt = Time.s_DeltaTime; Time.s_DeltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate", true);
                Time.s_DeltaTime = dt;
            }
            Physics.SendTriggers();
            // Start runs after this frame's FixedUpdate steps, which reach only started
            // behaviours, so a new behaviour misses FixedUpdate on its first frame; Unity calls
            // Start before the first FixedUpdate.
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && !b.m_Started && b.m_Live) { b.m_Started = true; if (CallByName(b, "Start", null, true) is IEnumerator r) StartCoroutine(b, r, null); }
            Broadcast("Update", true);
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.Owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
                if (inv.Time > Time.time || !s_Invokes.Contains(inv)) continue;
                if (inv.Rate >= 0f) inv.Time += inv.Rate; else s_Invokes.Remove(inv);
                if (FindMethod(inv.Owner.GetType(), inv.Name, true) == null) Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Name + " couldn't be called.");
                else CallByName(inv.Owner, inv.Name, null, true);
            }
            ResumeCoroutines(false);
            Broadcast("LateUpdate", true);
            // End-of-frame coroutines resume here, before OnGUI; Unity resumes them only after the
            // frame and its GUI are drawn.
            ResumeCoroutines(true);
            GUI.BeginPass();
            // OnGUI gets one call a frame here; Unity calls it at least twice, for layout and
            // repaint, and again for each input event.
            Broadcast("OnGUI", true);
            GUI.EndPass();
            foreach (var d in s_Destroys.ToArray()) if (d.Value <= Time.time) { s_Destroys.Remove(d); DestroyNow(d.Key); }
            foreach (var l in s_Loads.ToArray())
            {
                if (l.Op != null && !l.Op.allowSceneActivation) { l.Op.m_Progress = 0.9f; continue; }
                if (l.Frame >= Time.frameCount && l.Op != null) continue;
                s_Loads.Remove(l);
                if (!l.Additive)
                {
                    foreach (var go in s_Objects.ToArray()) if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
                    Application.s_LoadedLevelName = l.Name;
                }
                // As in a scene load, the objects the loader builds wake (Awake, OnEnable) only once all of them are there.
                int before = s_Objects.Count;
                s_Suspend++;
                try { if (s_Loader != null) s_Loader(l.Name, l.Additive); else Debug.LogError("Scene '" + l.Name + "' couldn't be loaded: no scene loader is registered."); }
                catch (Exception e) { Debug.LogException(e); }
                finally { s_Suspend--; }
                for (int i = before; i < s_Objects.Count; i++) if (s_Objects[i].activeInHierarchy) WakeObject(s_Objects[i]);
                if (l.Op != null) { l.Op.m_Progress = 1f; l.Op.m_IsDone = true; }
            }
            s_Objects.RemoveAll(o => o.m_Destroyed);
            s_Behaviours.RemoveAll(o => o.m_Destroyed);
        }

        internal static int s_Suspend, s_AssetMode;
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static Action<string, bool> s_Loader;
        static float s_FixedTime;

        class PendingInvoke { public MonoBehaviour Owner; public string Name; public float Time, Rate; }
        static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        class PendingLoad { public string Name; public bool Additive; public AsyncOperation Op; public int Frame; }
        static readonly List<PendingLoad> s_Loads = new List<PendingLoad>();

        internal static AsyncOperation QueueLoad(string name, bool additive, bool async)
        {
            var l = new PendingLoad { Name = name, Additive = additive, Op = async ? new AsyncOperation() : null, Frame = Time.frameCount };
            s_Loads.Add(l);
            return l.Op;
        }

        static void Broadcast(string message, bool started)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.m_Live && (b.m_Started || !started) && FindMethod(b.GetType(), message, true) != null) CallByName(b, message, null, true);
        }

        // ---- messages by reflection: the most-derived method of that name, private ones too.
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, bool noArgs)
        {
            var key = (type, name, noArgs);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (var t = type; m == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= (noArgs ? 0 : 1)) { m = mi; if (mi.GetParameters().Length == (noArgs ? 0 : 1)) break; }
            return s_Methods[key] = m;
        }
        internal static object CallByName(object target, string name, object value, bool noArgs)
        {
            var m = FindMethod(target.GetType(), name, noArgs && value == null);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        // ---- life of components
        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken) { mb.m_Awoken = true; CallByName(mb, "Awake", null, true); }
            if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_Live && mb.gameObject.activeInHierarchy) Enable(mb);
        }
        internal static void Enable(MonoBehaviour mb) { mb.m_Live = true; CallByName(mb, "OnEnable", null, true); }
        internal static void Disable(MonoBehaviour mb) { mb.m_Live = false; CallByName(mb, "OnDisable", null, true); }
        internal static void Activate(GameObject go)
        {
            if (s_Suspend > 0) return;
            WakeObject(go);
            foreach (var t in go.transform.m_Children.ToArray())
                if (t.gameObject.m_ActiveSelf && t.gameObject.activeInHierarchy) Activate(t.gameObject);
        }
        static void WakeObject(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy) Wake(mb);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) { StopCoroutines(mb, x => true); if (mb.m_Live) Disable(mb); }
            foreach (var t in go.transform.m_Children.ToArray()) if (t.gameObject.m_ActiveSelf) Deactivate(t.gameObject);
        }
        internal static ScriptableObject CreateScriptable(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Object.FillDefaults(so, 0);
            CallByName(so, "Awake", null, true);
            CallByName(so, "OnEnable", null, true);
            return so;
        }

        internal static void ScheduleDestroy(Object o, float t) { s_Destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                Kill(go);
                var p = go.transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb) { if (mb.m_Live) Disable(mb); EndScript(mb); }
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                if (o is ScriptableObject) { CallByName(o, "OnDisable", null, true); CallByName(o, "OnDestroy", null, true); }
                o.m_Destroyed = true;
            }
        }
        static void Kill(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) { if (c is MonoBehaviour mb) EndScript(mb); c.m_Destroyed = true; }
            foreach (var t in go.transform.m_Children.ToArray()) Kill(t.gameObject);
            go.m_Destroyed = true;
        }
        static void EndScript(MonoBehaviour mb)
        {
            StopCoroutines(mb, x => true);
            CancelInvoke(mb, null);
            if (mb.m_Awoken && !mb.m_Destroyed) CallByName(mb, "OnDestroy", null, true);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }

        // ---- Invoke
        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            s_Invokes.Add(new PendingInvoke { Owner = mb, Name = name, Time = Time.time + time, Rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string name) { s_Invokes.RemoveAll(i => i.Owner == (object)mb && (name == null || i.Name == name)); }
        internal static bool IsInvoking(MonoBehaviour mb, string name) { return s_Invokes.Exists(i => i.Owner == (object)mb && (name == null || i.Name == name)); }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            // (one started by a running coroutine yields before it, and so goes on before it, as the engine queues them)
            int at = s_Stepping == null ? -1 : s_Coroutines.IndexOf(s_Stepping);
            s_Coroutines.Insert(at < 0 ? s_Coroutines.Count : at, c);
            Stepping(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in s_Coroutines.ToArray()) if (c.m_Owner == (object)owner && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }
        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                bool more;
                try { more = c.m_Routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (c.m_Done) return;
                if (!more) { Finish(c); return; }
                var y = c.m_Routine.Current;
                c.m_Frame = Time.frameCount;
                c.m_Wait = y;
                if (y is IEnumerator nested && c.m_Owner.gameObject.activeInHierarchy) y = c.m_Wait = StartCoroutine(c.m_Owner, nested, null);
                if (y is Coroutine child) { if (child.m_Done) continue; child.m_Waiters.Add(c); return; }
                if (y is WaitForSeconds w) c.m_WakeTime = Time.time + w.m_Seconds;
                return;
            }
        }
        static Coroutine s_Stepping;
        static void Stepping(Coroutine c)
        {
            var outer = s_Stepping;
            s_Stepping = c;
            Step(c);
            s_Stepping = outer;
        }
        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
            foreach (var w in c.m_Waiters) if (!w.m_Done && w.m_Wait == c) Step(w);
        }
        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Done || c.m_Wait is Coroutine) continue;
                bool go;
                if (c.m_Wait is WaitForEndOfFrame) go = endOfFrame;
                else if (endOfFrame || c.m_Frame >= Time.frameCount) go = false;
                else if (c.m_Wait is WaitForSeconds) go = Time.time >= c.m_WakeTime;
                else if (c.m_Wait is AsyncOperation op) go = op.isDone;
                else go = true;
                if (go) Stepping(c);
            }
        }
    }
}
