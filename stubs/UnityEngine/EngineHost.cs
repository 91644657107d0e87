// The engine's host loop (not a Unity API): runs frames, owns the scene lists and the main-thread context.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<WeakReference<Object>> s_Assets = new List<WeakReference<Object>>();
        static readonly List<(Object obj, float due)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<Action> s_FrameTasks = new List<Action>();
        static readonly EngineSynchronizationContext s_Context = new EngineSynchronizationContext();
        static int s_MainThread = -1;
        static readonly System.Diagnostics.Stopwatch s_FrameClock = System.Diagnostics.Stopwatch.StartNew();
        static bool s_InFrame;

        /// <summary>The context that queues continuations onto the frame loop.</summary>
        public static SynchronizationContext Context => s_Context;
        /// <summary>True once Application.Quit or Quit ran the quit sequence.</summary>
        public static bool HasQuit { get; private set; }
        public static bool IsMainThread => Thread.CurrentThread.ManagedThreadId == s_MainThread;
        internal static bool HasMainThread => s_MainThread >= 0;
        /// <summary>Called when a scene is loaded, before sceneLoaded fires: the host builds that scene's root objects here.</summary>
        public static Action<Scene> SceneBuilder { get; set; }
        /// <summary>Scene names in build order (Unity's build settings).</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        internal static void EnsureContext()
        {
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(s_Context);
                if (s_MainThread < 0) s_MainThread = Thread.CurrentThread.ManagedThreadId;
            }
        }

        // ---- frames
        public static void RunFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("RunFrame called from inside a frame");
            // The frame thread keeps the engine's context between frames too, as Unity's main thread does: what the host
            // does there (a press) continues its awaits on the frame thread.
            SynchronizationContext.SetSynchronizationContext(s_Context);
            s_MainThread = Thread.CurrentThread.ManagedThreadId;
            // A frame takes real time while a web request is out, so the code's timeouts in game time wait as long as Unity's do.
            if (UnityEngine.Networking.UnityWebRequest.InFlight > 0)
            {
                long wait = (long)(FrameTime * 1000) - s_FrameClock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
            s_FrameClock.Restart();
            s_InFrame = true;
            try
            {
                Time.Advance();
                s_Context.RunQueued();
                RunFrameTasks();
                SceneManager.Tick();
                RunStarts();
                ForEachBehaviour("FixedUpdate");
                Coroutines.Resume(0);
                ForEachBehaviour("Update");
                Invokes.Run();
                Coroutines.Resume(1);
                RunStarts();
                ForEachBehaviour("LateUpdate");
                Coroutines.Resume(2);
                ProcessDestroyQueue(false);
                if (s_QuitRequested) { s_QuitRequested = false; Quit(); }
            }
            finally
            {
                s_InFrame = false;
            }
        }
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        static void RunStarts()
        {
            foreach (var mb in Snapshot())
            {
                if (mb.m_Started || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                var m = Lifecycle.Message(mb.GetType(), "Start");
                var r = Lifecycle.Call(mb, m);
                if (r is System.Collections.IEnumerator e && mb.isActiveAndEnabled) Coroutines.Start(mb, e, "Start");
            }
        }
        static MonoBehaviour[] Snapshot()
        {
            lock (s_Behaviours) { s_Behaviours.RemoveAll(b => !Object.IsAlive(b)); return s_Behaviours.ToArray(); }
        }
        static void ForEachBehaviour(string message)
        {
            foreach (var mb in Snapshot())
            {
                if (!mb.m_Started || !mb.isActiveAndEnabled) continue;
                var m = Lifecycle.Message(mb.GetType(), message);
                if (m != null) Lifecycle.Call(mb, m);
            }
        }
        internal static void SendToAll(string message, object arg, int paramCount)
        {
            foreach (var mb in Snapshot())
            {
                if (!Object.IsAlive(mb)) continue;
                var m = Lifecycle.Message(mb.GetType(), message, paramCount);
                if (m != null) Lifecycle.Call(mb, m, arg);
            }
        }

        /// <summary>Runs an action on the frame loop at the start of the next frame.</summary>
        public static void RunNextFrame(Action action) { lock (s_FrameTasks) s_FrameTasks.Add(action); }
        static void RunFrameTasks()
        {
            Action[] tasks;
            lock (s_FrameTasks) { tasks = s_FrameTasks.ToArray(); s_FrameTasks.Clear(); }
            foreach (var t in tasks)
                try { t(); } catch (Exception e) { Debug.LogException(e); }
        }

        // ---- application events
        static bool s_QuitRequested;
        internal static void RequestQuit() { if (s_InFrame) s_QuitRequested = true; else Quit(); }
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            SendToAll("OnApplicationQuit", null, 0);
            Application.RaiseQuitting();
        }
        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused, 1);
        }
        public static void Focus(bool focused)
        {
            Application.s_Focused = focused;
            SendToAll("OnApplicationFocus", focused, 1);
            Application.RaiseFocus(focused);
        }

        /// <summary>Raised as the engine resets, after its objects went: what a library keeps waiting for frames goes too.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            // An object that a destroyed one makes while it goes (a singleton reached from OnDestroy) goes too.
            for (int pass = 0; pass < 3 && s_Roots.Count > 0; pass++)
                foreach (var root in s_Roots.ToArray())
                    try { Lifecycle.DestroyGameObject(root); } catch (Exception e) { Debug.LogException(e); }
            Resetting?.Invoke();
            lock (s_FrameTasks) s_FrameTasks.Clear();
            lock (s_Roots) s_Roots.Clear();
            lock (s_Behaviours) s_Behaviours.Clear();
            lock (s_Assets) s_Assets.Clear();
            lock (s_DestroyQueue) s_DestroyQueue.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            s_Context.Clear();
            s_QuitRequested = false;
            HasQuit = false;
            Time.Reset();
            SceneManager.ResetState();
            Application.ResetState();
            Resources.ResetState();
            PlayerPrefs.ResetState();
            Input.ResetState();
            Screen.ResetState();
            Microphone.ResetState();
            XR.XRDevice.Connect(null);
            Debug.unityLogger.logEnabled = true;
            Debug.unityLogger.filterLogType = LogType.Log;
        }

        // ---- registry
        internal static void RegisterRoot(GameObject go) { lock (s_Roots) if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void UnregisterRoot(GameObject go) { lock (s_Roots) s_Roots.Remove(go); }
        internal static int RootIndex(GameObject go) { lock (s_Roots) return s_Roots.Where(r => r.m_Scene == go.m_Scene).ToList().IndexOf(go); }
        internal static void SetRootIndex(GameObject go, int index)
        {
            lock (s_Roots)
            {
                var same = s_Roots.Where(r => r.m_Scene == go.m_Scene && r != go).ToList();
                index = Mathf.Clamp(index, 0, same.Count);
                s_Roots.Remove(go);
                int at = index < same.Count ? s_Roots.IndexOf(same[index]) : (same.Count > 0 ? s_Roots.IndexOf(same[same.Count - 1]) + 1 : s_Roots.Count);
                s_Roots.Insert(at, go);
            }
        }
        internal static GameObject[] Roots() { lock (s_Roots) return s_Roots.Where(Object.IsAlive).ToArray(); }
        internal static void RegisterBehaviour(MonoBehaviour mb) { lock (s_Behaviours) s_Behaviours.Add(mb); }
        internal static void RegisterAsset(Object o) { lock (s_Assets) s_Assets.Add(new WeakReference<Object>(o)); }

        internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
        {
            var stack = new Stack<GameObject>();
            foreach (var r in Roots().Reverse()) stack.Push(r);
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                if (!Object.IsAlive(g) || (!includeInactive && !g.activeInHierarchy)) continue;
                yield return g;
                var ch = g.transform.m_Children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].gameObject);
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject)) { foreach (var g in AllGameObjects(includeInactive)) yield return g; yield break; }
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
                foreach (var g in AllGameObjects(includeInactive).ToArray())
                    foreach (var c in g.m_Components.ToArray())
                        if (Object.IsAlive(c) && type.IsInstanceOfType(c)) yield return c;
            if (!typeof(Component).IsAssignableFrom(type))
            {
                Object[] assets;
                lock (s_Assets)
                {
                    s_Assets.RemoveAll(w => !w.TryGetTarget(out var o) || !Object.IsAlive(o));
                    assets = s_Assets.Select(w => w.TryGetTarget(out var o) ? o : null).Where(o => o != null).ToArray();
                }
                foreach (var a in assets) if (type.IsInstanceOfType(a)) yield return a;
            }
        }

        // ---- destroy
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.m_DestroyQueued && delay <= 0f) return;
            if (delay <= 0f) obj.m_DestroyQueued = true;
            lock (s_DestroyQueue) s_DestroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));
        }
        static void ProcessDestroyQueue(bool all)
        {
            (Object obj, float due)[] due;
            lock (s_DestroyQueue)
            {
                due = s_DestroyQueue.Where(e => all || e.due <= Time.time + 1e-5f).ToArray();
                s_DestroyQueue.RemoveAll(e => all || e.due <= Time.time + 1e-5f);
            }
            foreach (var (obj, _) in due) DestroyNow(obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go: Lifecycle.DestroyGameObject(go); break;
                case Component c: Lifecycle.DestroyComponent(c); break;
                default:
                    if (obj is ScriptableObject so) { Lifecycle.SendScriptable(so, "OnDisable"); Lifecycle.SendScriptable(so, "OnDestroy"); }
                    obj.OnDestroyInternal();
                    break;
            }
        }
    }

    // Unity's UnitySynchronizationContext: posts run on the frame loop in the next frame.
    sealed class EngineSynchronizationContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback cb, object state, ManualResetEventSlim done)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();

        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state, null));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (EngineHost.IsMainThread) { d(state); return; }
            using var done = new ManualResetEventSlim(false);
            m_Queue.Enqueue((d, state, done));
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;

        internal void RunQueued()
        {
            int n = m_Queue.Count;
            for (int i = 0; i < n && m_Queue.TryDequeue(out var item); i++)
            {
                try { item.cb(item.state); }
                catch (Exception e) { Debug.LogException(e); }
                finally { item.done?.Set(); }
            }
        }
        internal void Clear() { while (m_Queue.TryDequeue(out var item)) item.done?.Set(); }
    }
}
