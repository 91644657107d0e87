// Stand-in for Unity's script lifecycle: the messages (Awake, OnEnable, Start, ...), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Lifecycle
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static Component Create(Type type)
        {
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
            return c;
        }

        // Unity's serializer leaves no serialized field null: arrays and lists come out empty, strings "",
        // and [Serializable] classes as new objects, also for a component added at run time (a clone copies them).
        internal static void FillSerializedDefaults(object o, int depth)
        {
            if (depth > 7) return;
            for (var t = o.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !ft.ContainsGenericParameters && ft.IsDefined(typeof(SerializableAttribute), false)
                        && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        v = Activator.CreateInstance(ft);
                        FillSerializedDefaults(v, depth + 1);
                    }
                    if (v != null) f.SetValue(o, v);
                }
        }

        // Finds a message method by name on the type or its bases (any visibility), with no parameter or one parameter.
        internal static MethodInfo Message(Type t, string name, int paramCount = 0)
        {
            var key = (t, name, paramCount);
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var m)) return m;
                for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(ScriptableObject) && x != typeof(Object); x = x.BaseType)
                {
                    m = x.GetMethods(Flags).FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == paramCount && !mi.IsGenericMethodDefinition);
                    if (m != null) break;
                }
                s_Cache[key] = m;
                return m;
            }
        }
        internal static MethodInfo FindMethod(Type t, string name, object arg)
        {
            return (arg != null ? Message(t, name, 1) : null) ?? Message(t, name, 0) ?? Message(t, name, 1);
        }

        internal static object Call(Object target, MethodInfo m, object arg = null)
        {
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }
        internal static void Send(MonoBehaviour mb, string name) => Call(mb, Message(mb.GetType(), name));
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            var m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return false;
            Call(mb, m, arg);
            return true;
        }
        internal static void SendScriptable(ScriptableObject so, string name) => Call(so, Message(so.GetType(), name));

        internal static void OnAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.m_GameObject.activeInHierarchy) Activate(mb);
        }

        // Awake (once) and OnEnable for a behaviour whose object is active.
        static void Activate(MonoBehaviour mb)
        {
            if (!Object.IsAlive(mb)) return;
            if (!mb.m_Registered) { mb.m_Registered = true; EngineHost.RegisterBehaviour(mb); }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (Object.IsAlive(mb) && mb.m_Enabled && !mb.m_EnabledActive && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnabledActive = true;
                Send(mb, "OnEnable");
            }
        }
        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.m_EnabledActive) return;
            mb.m_EnabledActive = false;
            Send(mb, "OnDisable");
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !Object.IsAlive(mb) || mb.m_GameObject == null) return;
            if (mb.m_Enabled) { if (mb.m_GameObject.activeInHierarchy) Activate(mb); }
            else Deactivate(mb);
        }

        // Walks the object's subtree and sends Awake/OnEnable or OnDisable where activeInHierarchy changed.
        internal static void PropagateActivation(GameObject go)
        {
            if (!Object.IsAlive(go)) return;
            bool now = go.activeInHierarchy;
            if (now != go.m_WasActivated)
            {
                go.m_WasActivated = now;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || !Object.IsAlive(mb)) continue;
                    if (now) { if (go.activeInHierarchy) Activate(mb); }
                    else { Deactivate(mb); Coroutines.Stop(mb, x => true); }
                }
            }
            foreach (var child in go.transform.m_Children.ToArray()) PropagateActivation(child.gameObject);
        }

        // Activation of a freshly cloned or loaded tree whose objects have not been activated yet.
        internal static void ActivateNewTree(GameObject go)
        {
            bool now = go.activeInHierarchy;
            go.m_WasActivated = now;
            if (now)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && Object.IsAlive(mb) && go.activeInHierarchy) Activate(mb);
            foreach (var child in go.transform.m_Children.ToArray()) ActivateNewTree(child.gameObject);
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (!Object.IsAlive(go)) return;
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && Object.IsAlive(mb)) Deactivate(mb);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && Object.IsAlive(mb)) FinishBehaviour(mb);
            foreach (var g in all)
            {
                foreach (var c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
                g.m_WasActivated = false;
            }
            var t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else EngineHost.UnregisterRoot(go);
        }
        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var c in go.transform.m_Children.ToArray()) Collect(c.gameObject, all);
        }
        static void FinishBehaviour(MonoBehaviour mb)
        {
            Coroutines.Stop(mb, x => true);
            Invokes.Cancel(mb, null);
            if (mb.m_Awoken) Send(mb, "OnDestroy");
        }

        internal static void DestroyComponent(Component c)
        {
            if (!Object.IsAlive(c)) return;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (c is MonoBehaviour mb) { Deactivate(mb); FinishBehaviour(mb); }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }
    }

    static class Coroutines
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            // The frame loop leaves it until it has run to its first yield: a coroutine started off the frame thread
            // would otherwise be stepped by both threads at once.
            c.m_Starting = true;
            lock (s_All) s_All.Add(c);
            Step(c);
            c.m_Starting = false;
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            lock (s_All)
                foreach (var c in s_All)
                    if (c.m_Owner == (object)owner && !c.m_Done && which(c)) c.m_Done = true;
        }

        static bool Alive(Coroutine c) => !c.m_Done && Object.IsAlive(c.m_Owner) && c.m_Owner.m_GameObject != null && c.m_Owner.m_GameObject.activeInHierarchy;

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Step(Coroutine c)
        {
            while (true)
            {
                if (!Alive(c)) { c.m_Done = true; return; }
                if (c.m_Stack.Count == 0) { c.m_Done = true; return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { c.m_Done = true; Debug.LogException(e, c.m_Owner); return; }
                if (!moved) { c.m_Stack.Pop(); continue; }
                var y = top.Current;
                c.m_Wait = y;
                c.m_WaitFrame = Time.frameCount;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: c.m_WaitUntilTime = Time.time + w.m_Seconds; return;
                    case CustomYieldInstruction cy: if (KeepWaiting(cy, c)) return; continue;
                    case Coroutine other: if (!other.m_Done) return; continue;
                    case AsyncOperation op: if (!op.isDone) return; continue;
                    case System.Threading.Tasks.Task task: if (!task.IsCompleted) return; continue;
                    case IEnumerator nested: c.m_Stack.Push(nested); c.m_Wait = null; continue;
                    default: return;
                }
            }
        }
        static bool KeepWaiting(CustomYieldInstruction cy, Coroutine c)
        {
            try { return cy.keepWaiting; }
            catch (Exception e) { c.m_Done = true; Debug.LogException(e, c.m_Owner); return false; }
        }

        // Phase: 0 = after FixedUpdate, 1 = after Update, 2 = end of frame.
        internal static void Resume(int phase)
        {
            Coroutine[] list;
            lock (s_All) { s_All.RemoveAll(x => x.m_Done); list = s_All.ToArray(); }
            int frame = Time.frameCount;
            foreach (var c in list)
            {
                if (c.m_Starting) continue;
                if (!Alive(c)) { c.m_Done = true; continue; }
                bool ready;
                switch (c.m_Wait)
                {
                    case WaitForFixedUpdate _: ready = phase == 0 && frame > c.m_WaitFrame; break;
                    case WaitForEndOfFrame _: ready = phase == 2; break;
                    case WaitForSeconds _: ready = phase == 1 && frame > c.m_WaitFrame && Time.time >= c.m_WaitUntilTime - 1e-5f; break;
                    case CustomYieldInstruction cy: ready = phase == 1 && !KeepWaiting(cy, c); break;
                    case Coroutine other: ready = phase == 1 && other.m_Done; break;
                    case AsyncOperation op: ready = phase == 1 && op.isDone; break;
                    case System.Threading.Tasks.Task task: ready = phase == 1 && task.IsCompleted; break;
                    default: ready = phase == 1 && frame > c.m_WaitFrame; break;
                }
                if (ready && !c.m_Done) Step(c);
            }
        }

        internal static void Clear() { lock (s_All) s_All.Clear(); }
    }

    static class Invokes
    {
        class Entry { public MonoBehaviour Target; public string Method; public float Due; public float Rate; public bool Cancelled; }
        static readonly List<Entry> s_List = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string method, float time, float rate)
        {
            if (Lifecycle.Message(mb.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            lock (s_List) s_List.Add(new Entry { Target = mb, Method = method, Due = Time.time + Math.Max(0f, time), Rate = rate });
        }
        internal static void Cancel(MonoBehaviour mb, string method)
        {
            lock (s_List) foreach (var e in s_List) if (e.Target == (object)mb && (method == null || e.Method == method)) e.Cancelled = true;
        }
        internal static bool IsInvoking(MonoBehaviour mb, string method)
        {
            lock (s_List) return s_List.Any(e => !e.Cancelled && e.Target == (object)mb && (method == null || e.Method == method));
        }
        internal static void Run()
        {
            Entry[] list;
            lock (s_List) { s_List.RemoveAll(e => e.Cancelled || !Object.IsAlive(e.Target)); list = s_List.ToArray(); }
            float now = Time.time;
            foreach (var e in list)
            {
                if (e.Cancelled || !Object.IsAlive(e.Target) || now < e.Due - 1e-5f) continue;
                if (e.Rate > 0f) e.Due += e.Rate; else e.Cancelled = true;
                Lifecycle.Call(e.Target, Lifecycle.Message(e.Target.GetType(), e.Method));
            }
        }
        internal static void Clear() { lock (s_List) s_List.Clear(); }
    }
}
