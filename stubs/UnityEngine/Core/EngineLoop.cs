// Stand-in for the Unity player loop (Unity engine): the frame order, coroutines, Invoke, deferred Destroy, test hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stand-in engine. A frame (<see cref="Step"/>): Time advances, Start for new components,
    /// FixedUpdate, Update, coroutines and Invokes that are due, <see cref="FrameUpdate"/>, LateUpdate, OnGUI,
    /// WaitForEndOfFrame coroutines, deferred Destroy, then per-frame input is cleared.
    /// </summary>
    public static class EngineLoop
    {
        sealed class InvokeEntry { public MonoBehaviour Target; public string Method; public double Due; public float Rate; }

        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double due)> s_Destroys = new List<(Object, double)>();

        /// <summary>Raised every Step after Update and coroutines, before LateUpdate (Time already advanced).</summary>
        internal static event Action FrameUpdate;
        /// <summary>Raised by <see cref="Reset"/>: stand-ins clear their static state.</summary>
        internal static event Action Resetting;

        public static int ErrorCount { get; internal set; }
        public static int ExceptionCount { get; internal set; }
        public static int WarningCount { get; internal set; }
        /// <summary>Every logged line, prefixed by its kind ("Log: ", "Warning: ", "Error: ", "Exception: ").</summary>
        public static List<string> Log { get; } = new List<string>();
        /// <summary>Whether logged lines are also written to the console.</summary>
        public static bool EchoToConsole { get; set; } = true;
        public static bool QuitRequested { get; internal set; }
        /// <summary>True while a Step runs.</summary>
        public static bool InFrame { get; private set; }

        // ---- frame ----
        public static void Step(float dt)
        {
            InFrame = true;
            try
            {
                Time.Advance(dt);
                RunStarts();
                // FixedUpdate runs exactly once per Step here, whatever dt is, unlike Unity, which
                // runs it zero or more times per frame to catch up with the fixed timestep.
                // WaitForFixedUpdate coroutines likewise resume once per Step.
                ForEachLive("FixedUpdate");
                foreach (Coroutine c in s_Coroutines.ToArray()) if (!c.m_Done && c.WaitsForFixedUpdate) c.Advance();
                RunStarts();
                ForEachLive("Update");
                RunInvokes();
                foreach (Coroutine c in s_Coroutines.ToArray()) if (!c.m_Done && c.ReadyInUpdate()) c.Advance();
                Raise(FrameUpdate);
                ForEachLive("LateUpdate");
                // OnGUI gets a single call per Step here, with no GUI events, unlike Unity, which
                // calls it once for each GUI event in a frame (layout, repaint, input).
                ForEachLive("OnGUI");
                foreach (Coroutine c in s_Coroutines.ToArray()) if (!c.m_Done && c.WaitsForEndOfFrame) c.Advance();
                s_Coroutines.RemoveAll(c => c.m_Done);
                RunDestroys();
            }
            finally
            {
                InFrame = false;
                Input.EndFrame();
            }
        }

        public static void Run(float seconds)
        {
            const float dt = 1f / 60f;
            int frames = seconds > 0f ? Math.Max(1, (int)Math.Round(seconds / dt)) : 0;
            for (int i = 0; i < frames; i++) Step(dt);
        }

        public static bool RunUntil(Func<bool> cond, float maxSeconds)
        {
            const float dt = 1f / 60f;
            if (cond()) return true;
            for (float t = 0f; t < maxSeconds; t += dt)
            {
                Step(dt);
                if (cond()) return true;
            }
            return false;
        }

        /// <summary>Destroys every object without messages and clears all stand-ins' static state.</summary>
        public static void Reset()
        {
            foreach (Object o in Object.s_Live.Values.ToArray()) o.MarkDestroyed();
            Object.s_Live.Clear();
            Object.AssetLoadDepth = 0;
            GameObject.s_Building = 0;
            s_Components.Clear(); s_PendingStart.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            ErrorCount = ExceptionCount = WarningCount = 0;
            Log.Clear();
            QuitRequested = false;
            Time.ResetTime();
            Input.ResetInput();
            PlayerPrefs.ResetMemory();
            Application.ResetState();
            Screen.ResetState();
            Cursor.ResetState();
            Raise(Resetting);
        }

        /// <summary>Calls each handler on its own, so one that throws does not stop the others.</summary>
        static void Raise(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action a in handlers.GetInvocationList())
                try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- input setters ----
        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void HoldKey(KeyCode key, bool down) => Input.Hold(key, down);
        public static void SetMousePosition(Vector3 position) => Input.s_MousePosition = position;
        public static void SetMouseButton(int button, bool down) => Input.Hold(KeyCode.Mouse0 + button, down);
        public static void PressMouseButton(int button) => Input.Press(KeyCode.Mouse0 + button);
        public static void SetMouseScrollDelta(Vector2 delta) => Input.s_ScrollDelta = delta;
        public static void SetAxis(string axis, float value) => Input.s_Axes[axis] = value;
        public static void PressButton(string button) => Input.PressButton(button);
        public static void HoldButton(string button, bool down) => Input.HoldButton(button, down);
        /// <summary>The touches <see cref="Input.touches"/> reports during the next frame.</summary>
        public static void SetTouches(params Touch[] touches) => Input.s_Touches = touches ?? new Touch[0];
        /// <summary>The hit every Physics.Raycast reports from now on (null: rays hit nothing again).</summary>
        public static void SetRaycastHit(RaycastHit? hit) => Physics.s_Fed = hit;

        // ---- components ----
        internal static void Register(Component c)
        {
            s_Components.Add(c);
            s_PendingStart.Add(c);
        }

        internal static void Forget(Component c)
        {
            s_Components.Remove(c);
            s_PendingStart.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb); CancelInvoke(mb, null); }
        }

        static bool Runs(Component c) => !c.m_Destroyed && c.EnabledFlag && c.m_GameObject is object && c.m_GameObject.activeInHierarchy;

        static void RunStarts()
        {
            if (s_PendingStart.Count == 0) return;
            foreach (Component c in s_PendingStart.ToArray())
            {
                if (c.m_Destroyed) { s_PendingStart.Remove(c); continue; }
                if (!Runs(c) || c.m_Started) continue;
                c.m_Started = true;
                s_PendingStart.Remove(c);
                Messages.Send(c, "Start");
            }
        }

        static void ForEachLive(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!c.m_Started || !Runs(c)) continue;
                MethodInfo mi = Messages.Find(c.GetType(), message);
                if (mi != null) Messages.Call(c, mi, null);
            }
        }

        /// <summary>Calls a message on every live awoken component that has it (OnApplicationQuit).</summary>
        internal static void Broadcast(string message)
        {
            foreach (Component c in s_Components.ToArray())
                if (!c.m_Destroyed && c.m_GameObject is object && c.m_GameObject.activeInHierarchy) Messages.Send(c, message);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (ReferenceEquals(c.m_Owner, owner) && match(c)) c.Stop();
        }

        internal static void StopCoroutines(MonoBehaviour owner) => StopCoroutine(owner, c => true);

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            if (target.m_Destroyed) return;
            if (rate == 0f) { Debug.LogError("InvokeRepeating: repeat rate must be greater than 0"); return; }
            s_Invokes.Add(new InvokeEntry { Target = target, Method = method, Due = Time.timeAsDouble + Math.Max(0f, time), Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method) =>
            s_Invokes.RemoveAll(e => ReferenceEquals(e.Target, target) && (method == null || e.Method == method));

        internal static bool IsInvoking(MonoBehaviour target, string method) =>
            s_Invokes.Any(e => ReferenceEquals(e.Target, target) && (method == null || e.Method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.OrderBy(e => e.Due).ToArray())
            {
                if (e.Due > Time.timeAsDouble || !s_Invokes.Contains(e)) continue;
                if (e.Target.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.Rate > 0f) e.Due += e.Rate; else s_Invokes.Remove(e);
                MethodInfo mi = Messages.Find(e.Target.GetType(), e.Method);
                if (mi == null) Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
                else Messages.Call(e.Target, mi, null);
            }
        }

        // ---- Destroy ----
        internal static void ScheduleDestroy(Object obj, float delay) =>
            s_Destroys.Add((obj, delay > 0f ? Time.timeAsDouble + delay : double.NegativeInfinity));

        static void RunDestroys()
        {
            if (s_Destroys.Count == 0) return;
            var due = s_Destroys.Where(d => d.due <= Time.timeAsDouble).ToList();
            s_Destroys.RemoveAll(d => d.due <= Time.timeAsDouble);
            foreach (var d in due) if (d.obj) d.obj.DestroyNow();
        }
    }
}
