// Stand-in for Unity's Object.Instantiate: clones objects the way Unity's serializer copies them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(srcGo, map, pairs);
            root.m_Name = srcGo.name + "(Clone)";
            foreach (var (s, d) in pairs) CopyComponent(s, d, map);

            var src = srcGo.transform; var rt = root.transform;
            root.m_Scene = SceneManagement.SceneManager.GetActiveScene();
            if (parent != null)
            {
                rt.m_Parent = parent; parent.m_Children.Add(rt);
                if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation ?? Quaternion.identity; }
                else if (worldPositionStays) { rt.position = src.position; rt.rotation = src.rotation; }
            }
            else
            {
                EngineHost.RegisterRoot(root);
                rt.m_LocalPosition = position ?? src.position;
                rt.m_LocalRotation = rotation ?? src.rotation;
            }
            Lifecycle.ActivateNewTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject srcGo, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var srcT = srcGo.transform;
            var dstT = srcT is RectTransform ? new RectTransform() : new Transform();
            var go = new GameObject(srcGo.name, false, dstT);
            go.m_ActiveSelf = srcGo.m_ActiveSelf;
            go.tag = srcGo.tag; go.layer = srcGo.layer; go.isStatic = srcGo.isStatic; go.hideFlags = srcGo.hideFlags;
            map[srcGo] = go; map[srcT] = dstT;
            pairs.Add((srcT, dstT));
            for (int i = 1; i < srcGo.m_Components.Count; i++)
            {
                var sc = srcGo.m_Components[i];
                if (!Object.IsAlive(sc)) continue;
                var dc = Lifecycle.Create(sc.GetType());
                go.Attach(dc);
                map[sc] = dc;
                pairs.Add((sc, dc));
            }
            foreach (var child in srcT.m_Children)
            {
                if (!Object.IsAlive(child)) continue;
                var cg = CloneTree(child.gameObject, map, pairs);
                cg.transform.m_Parent = dstT;
                dstT.m_Children.Add(cg.transform);
            }
            return go;
        }

        static void CopyComponent(Component s, Component d, Dictionary<object, object> map)
        {
            if (s is Behaviour sb) ((Behaviour)d).m_Enabled = sb.m_Enabled;
            d.hideFlags = s.hideFlags;
            CopyFields(s, d, s.GetType(), map, 0);
        }

        static Object CloneAsset(Object original)
        {
            Object copy;
            if (original is Material mat) copy = new Material(mat);
            else
            {
                try { copy = (Object)Activator.CreateInstance(original.GetType(), true); }
                catch { copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType()); copy.m_InstanceID = Object.NextInstanceID(); }
                CopyFields(original, copy, original.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy }, 0, true);
            }
            copy.m_Name = original.m_Name + "(Clone)";
            copy.hideFlags = original.hideFlags;
            if (copy is ScriptableObject so) { Lifecycle.SendScriptable(so, "Awake"); Lifecycle.SendScriptable(so, "OnEnable"); }
            return copy;
        }

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(object);

        static void CopyFields(object s, object d, Type type, Dictionary<object, object> map, int depth, bool withReadonly = false)
        {
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (var f in t.GetFields(Flags))
                {
                    if (f.IsLiteral || f.IsNotSerialized || f.IsInitOnly && !(withReadonly && engine)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true) && !f.IsDefined(typeof(SerializeReference), true)) continue;
                    var v = CopyValue(f.GetValue(s), engine, map, depth);
                    if (v != Skip) f.SetValue(d, v);
                }
            }
        }

        static object CopyValue(object v, bool engine, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return Skip;
            if (t.IsValueType) return v;
            if (depth > 7) return engine ? v : Skip;
            if (v is Array arr)
            {
                var et = t.GetElementType();
                var na = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    var e = CopyValue(arr.GetValue(i), engine, map, depth + 1);
                    if (e != Skip) na.SetValue(e, i);
                }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v)
                {
                    var e = CopyValue(item, engine, map, depth + 1);
                    if (e != Skip) nl.Add(e);
                }
                return nl;
            }
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(v is IEnumerable) && !t.IsGenericType || (t.Attributes & TypeAttributes.Serializable) != 0 && t.Assembly == s_Engine)
            {
                if (map.TryGetValue(v, out var done)) return done;
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch { n = RuntimeHelpers.GetUninitializedObject(t); }
                map[v] = n;
                CopyFields(v, n, t, map, depth + 1);
                return n;
            }
            return engine ? v : Skip;
        }
    }
}
