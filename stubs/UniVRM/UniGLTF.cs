// Stand-in for UniVRM's UniGLTF (GLB parsing, runtime instance) and UniGLTF.MeshUtility: the GLB container and JSON are read for real; meshes are plain, with their blend shapes' names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UniGLTF
{
    public interface IAwaitCaller
    {
        Task NextFrame();
        Task Run(Action action);
        Task<T> Run<T>(Func<T> action);
    }

    /// <summary>Runs everything at once on the calling thread (no frame splitting).</summary>
    public class ImmediateCaller : IAwaitCaller
    {
        public Task NextFrame() { return Task.CompletedTask; }
        public Task Run(Action action) { action(); return Task.CompletedTask; }
        public Task<T> Run<T>(Func<T> action) { return Task.FromResult(action()); }
    }

    /// <summary>As UniGLTF's: Run does the work on a worker thread, NextFrame completes on the next frame of the engine's loop.</summary>
    public class RuntimeOnlyAwaitCaller : IAwaitCaller
    {
        public RuntimeOnlyAwaitCaller(float timeoutInSeconds = 1f / 30f) { }

        public Task NextFrame()
        {
            var next = new TaskCompletionSource<object>();
            UnityEngine.EngineHost.Context.Post(_ => next.SetResult(null), null);
            return next.Task;
        }

        public Task Run(Action action) { return Task.Run(action); }
        public Task<T> Run<T>(Func<T> action) { return Task.Run(action); }
    }

    public interface IMaterialDescriptorGenerator { }

    public class GltfNode
    {
        public string name;
        public int[] children = new int[0];
        public int mesh = -1;
        public int skin = -1;
        public float[] translation;
        public float[] rotation;
        public float[] scale;
    }

    public class GltfMesh
    {
        public string name;
        public string[] targetNames = new string[0];
    }

    /// <summary>The glTF JSON document, with the parts the importer reads.</summary>
    public class glTF
    {
        public List<GltfNode> nodes = new List<GltfNode>();
        public List<GltfMesh> meshes = new List<GltfMesh>();
        public int scene;
        public List<int[]> scenes = new List<int[]>();
        public JObject extensions;
        public JObject Raw;
    }

    public class GltfData : IDisposable
    {
        public string TargetPath { get; }
        public string Json { get; }
        public glTF GLTF { get; }
        public ArraySegment<byte> Bin { get; }
        public bool IsGlb { get; }

        public GltfData(string targetPath, string json, glTF gltf, ArraySegment<byte> bin, bool isGlb)
        {
            TargetPath = targetPath;
            Json = json;
            GLTF = gltf;
            Bin = bin;
            IsGlb = isGlb;
        }

        public void Dispose() { }
    }

    public class GlbParseException : Exception
    {
        public GlbParseException(string message) : base(message) { }
    }

    /// <summary>Reads a GLB container (header, JSON chunk, BIN chunk) from bytes.</summary>
    public class GlbLowLevelParser
    {
        private readonly string path;
        private readonly byte[] bytes;

        public GlbLowLevelParser(string path, byte[] bytes)
        {
            this.path = path;
            this.bytes = bytes;
        }

        public GltfData Parse()
        {
            if (bytes == null || bytes.Length < 20) throw new GlbParseException("not a glb: too short");
            if (Encoding.ASCII.GetString(bytes, 0, 4) != "glTF") throw new GlbParseException("not a glb: bad magic");
            uint version = BitConverter.ToUInt32(bytes, 4);
            if (version != 2) throw new GlbParseException("unknown glb version: " + version);
            int length = (int)Math.Min(BitConverter.ToUInt32(bytes, 8), (uint)bytes.Length);
            int pos = 12;
            string json = null;
            var bin = new ArraySegment<byte>(new byte[0]);
            while (pos + 8 <= length)
            {
                int chunkLength = (int)BitConverter.ToUInt32(bytes, pos);
                string chunkType = Encoding.ASCII.GetString(bytes, pos + 4, 4);
                pos += 8;
                if (pos + chunkLength > length) throw new GlbParseException("chunk out of range");
                if (chunkType == "JSON") json = Encoding.UTF8.GetString(bytes, pos, chunkLength).TrimEnd(' ', '\0');
                else if (chunkType == "BIN\0") bin = new ArraySegment<byte>(bytes, pos, chunkLength);
                pos += chunkLength;
            }
            if (json == null) throw new GlbParseException("no JSON chunk");
            return new GltfData(path, json, GltfJson.Read(json), bin, true);
        }
    }

    public class GlbFileParser
    {
        private readonly string path;

        public GlbFileParser(string path) { this.path = path; }

        public GltfData Parse()
        {
            return new GlbLowLevelParser(path, File.ReadAllBytes(path)).Parse();
        }
    }

    internal static class GltfJson
    {
        internal static glTF Read(string json)
        {
            var root = JObject.Parse(json);
            var g = new glTF { Raw = root, extensions = root["extensions"] as JObject };
            if (root["nodes"] is JArray nodes)
            {
                foreach (var n in nodes)
                {
                    g.nodes.Add(new GltfNode
                    {
                        name = (string)n["name"],
                        children = n["children"]?.ToObject<int[]>() ?? new int[0],
                        mesh = (int?)n["mesh"] ?? -1,
                        skin = (int?)n["skin"] ?? -1,
                        translation = n["translation"]?.ToObject<float[]>(),
                        rotation = n["rotation"]?.ToObject<float[]>(),
                        scale = n["scale"]?.ToObject<float[]>()
                    });
                }
            }
            if (root["meshes"] is JArray meshes)
            {
                foreach (var m in meshes) g.meshes.Add(new GltfMesh { name = (string)m["name"], targetNames = m["extras"]?["targetNames"]?.ToObject<string[]>() ?? new string[0] });
            }
            if (root["scenes"] is JArray scenes)
            {
                foreach (var s in scenes) g.scenes.Add(s["nodes"]?.ToObject<int[]>() ?? new int[0]);
            }
            g.scene = (int?)root["scene"] ?? 0;
            return g;
        }
    }

    /// <summary>The loaded model: its root object, meshes and renderers.</summary>
    public class RuntimeGltfInstance : MonoBehaviour, IDisposable
    {
        private readonly List<Mesh> meshes = new List<Mesh>();
        private readonly List<Renderer> renderers = new List<Renderer>();
        private readonly List<Transform> nodes = new List<Transform>();

        public IReadOnlyList<Mesh> Meshes => meshes;
        public IReadOnlyList<Renderer> Renderers => renderers;
        public IReadOnlyList<Transform> Nodes => nodes;
        public bool UpdateWhenOffscreen { get; private set; }

        internal void Add(Mesh m) { meshes.Add(m); }
        internal void Add(Renderer r) { renderers.Add(r); }
        internal void Add(Transform t) { nodes.Add(t); }

        public void ShowMeshes()
        {
            foreach (var r in renderers) if (r != null) r.enabled = true;
        }

        public void EnableUpdateWhenOffscreen()
        {
            UpdateWhenOffscreen = true;
        }

        public void Dispose()
        {
            if (this != null && gameObject != null) Destroy(gameObject);
        }
    }

    /// <summary>Builds the node hierarchy of a glTF document; each mesh becomes a (plain) Mesh on its node's renderer.</summary>
    public static class GltfHierarchyBuilder
    {
        public static RuntimeGltfInstance Build(GltfData data, string rootName)
        {
            var g = data.GLTF;
            var root = new GameObject(string.IsNullOrEmpty(rootName) ? "GLTF" : rootName);
            var instance = root.AddComponent<RuntimeGltfInstance>();
            var meshes = g.meshes.Select((m, i) => new Mesh { name = string.IsNullOrEmpty(m.name) ? "mesh_" + i : m.name }).ToList();
            // each mesh's blend shapes by their names (extras.targetNames, as UniVRM writes them)
            for (int i = 0; i < meshes.Count; i++) foreach (var target in g.meshes[i].targetNames) meshes[i].AddBlendShapeFrame(target, 100f, null, null, null);
            foreach (var m in meshes) instance.Add(m);
            var objects = new List<GameObject>();
            for (int i = 0; i < g.nodes.Count; i++)
            {
                var n = g.nodes[i];
                var go = new GameObject(string.IsNullOrEmpty(n.name) ? "node_" + i : n.name);
                if (n.translation != null && n.translation.Length == 3) go.transform.localPosition = new Vector3(-n.translation[0], n.translation[1], n.translation[2]);
                if (n.rotation != null && n.rotation.Length == 4) go.transform.localRotation = new Quaternion(n.rotation[0], -n.rotation[1], -n.rotation[2], n.rotation[3]);
                if (n.scale != null && n.scale.Length == 3) go.transform.localScale = new Vector3(n.scale[0], n.scale[1], n.scale[2]);
                objects.Add(go);
                instance.Add(go.transform);
            }
            var hasParent = new bool[objects.Count];
            for (int i = 0; i < g.nodes.Count; i++)
            {
                foreach (var c in g.nodes[i].children)
                {
                    if (c < 0 || c >= objects.Count) continue;
                    objects[c].transform.SetParent(objects[i].transform, false);
                    hasParent[c] = true;
                }
            }
            for (int i = 0; i < objects.Count; i++) if (!hasParent[i]) objects[i].transform.SetParent(root.transform, false);
            for (int i = 0; i < g.nodes.Count; i++)
            {
                var n = g.nodes[i];
                if (n.mesh < 0 || n.mesh >= meshes.Count) continue;
                Renderer r;
                if (n.skin >= 0)
                {
                    var smr = objects[i].AddComponent<SkinnedMeshRenderer>();
                    smr.sharedMesh = meshes[n.mesh];
                    r = smr;
                }
                else
                {
                    objects[i].AddComponent<MeshFilter>().sharedMesh = meshes[n.mesh];
                    r = objects[i].AddComponent<MeshRenderer>();
                }
                r.enabled = false;
                instance.Add(r);
            }
            return instance;
        }
    }

    public static class UnityExtensions
    {
        /// <summary>The transform and all its parents, nearest first.</summary>
        public static IEnumerable<Transform> Ancestors(this Transform t)
        {
            for (var x = t; x != null; x = x.parent) yield return x;
        }

        public static Mesh GetSharedMesh(this Transform t)
        {
            var smr = t.GetComponent<SkinnedMeshRenderer>();
            if (smr != null) return smr.sharedMesh;
            var mf = t.GetComponent<MeshFilter>();
            return mf != null ? mf.sharedMesh : null;
        }
    }

    public static class CacheEnum
    {
        public static T TryParseOrDefault<T>(string src, bool ignoreCase = true, T defaultValue = default) where T : struct, Enum
        {
            return Enum.TryParse<T>(src, ignoreCase, out var v) ? v : defaultValue;
        }
    }
}

namespace UniGLTF.MeshUtility
{
    public static class BoneMeshEraser
    {
        /// <summary>Copy of the mesh without the triangles weighted to the erased bones (meshes carry no vertex data here, so it is a plain copy).</summary>
        public static Mesh CreateErasedMesh(Mesh src, int[] eraseBoneIndices)
        {
            var mesh = UnityEngine.Object.Instantiate(src);
            mesh.name = src.name + "(erased)";
            return mesh;
        }
    }
}

namespace VRMShaders
{
    internal static class VRMShadersPlaceholder { }
}
