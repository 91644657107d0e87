// Stand-in for UniVRM 0.x's runtime export (VRM.VRMExporter, UniGLTF.GltfExportSettings/ExportingGltfData, VRMShaders texture serializer): writes a real GLB with the node hierarchy and the VRM extension; meshes carry their names and their blend shapes' names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniGLTF;
using UnityEngine;
using VRMShaders;

namespace VRMShaders
{
    /// <summary>How textures are written into the exported file.</summary>
    public interface ITextureSerializer { }

    /// <summary>Texture serializer for export at runtime (outside the editor).</summary>
    public class RuntimeTextureSerializer : ITextureSerializer { }
}

namespace UniGLTF
{
    public class GltfExportSettings
    {
        /// <summary>Write every primitive with its own vertex buffer.</summary>
        public bool DivideVertexBuffer;
        /// <summary>Keep the vertex colors of the meshes.</summary>
        public bool ExportVertexColor;
        /// <summary>Leave out the meshes of inactive objects.</summary>
        public bool ExportOnlyActive = true;
    }

    /// <summary>An exported glTF document, ready to be written as GLB.</summary>
    public class ExportingGltfData
    {
        public JObject Gltf { get; }

        public ExportingGltfData(JObject gltf) { Gltf = gltf; }

        public string Json => Gltf.ToString(Formatting.None);

        /// <summary>The GLB container: 12-byte header and one JSON chunk padded with spaces to 4 bytes.</summary>
        public byte[] ToGlbBytes()
        {
            var json = Encoding.UTF8.GetBytes(Json);
            int padded = (json.Length + 3) & ~3;
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write(Encoding.ASCII.GetBytes("glTF"));
                w.Write((uint)2);
                w.Write((uint)(12 + 8 + padded));
                w.Write((uint)padded);
                w.Write(Encoding.ASCII.GetBytes("JSON"));
                w.Write(json);
                for (int i = json.Length; i < padded; i++) w.Write((byte)' ');
                w.Flush();
                return ms.ToArray();
            }
        }
    }
}

namespace VRM
{
    /// <summary>Exports a model to VRM 0.x: the root's children become the glTF nodes (Unity's left-handed axes mirrored on X),
    /// with meshes, skins, and the VRM extension from the root's VRMMeta, VRMFirstPerson and VRMBlendShapeProxy.</summary>
    public static class VRMExporter
    {
        public const string ExporterVersion = "UniVRM-0.x";

        public static ExportingGltfData Export(GltfExportSettings configuration, GameObject exportRoot, ITextureSerializer textureSerializer)
        {
            if (exportRoot == null) throw new ArgumentNullException(nameof(exportRoot));
            configuration = configuration ?? new GltfExportSettings();

            var transforms = new List<Transform>();
            var index = new Dictionary<Transform, int>();
            foreach (Transform child in Children(exportRoot.transform)) Collect(child, transforms, index);

            var nodes = new JArray();
            var meshes = new JArray();
            var skins = new JArray();
            var meshIndex = new Dictionary<Mesh, int>();
            foreach (var t in transforms)
            {
                var node = new JObject { ["name"] = t.name };
                var children = new JArray();
                foreach (Transform c in Children(t)) if (index.TryGetValue(c, out var ci)) children.Add(ci);
                if (children.Count > 0) node["children"] = children;
                var p = t.localPosition; var r = t.localRotation; var s = t.localScale;
                node["translation"] = new JArray(-p.x, p.y, p.z);
                node["rotation"] = new JArray(r.x, -r.y, -r.z, r.w);
                node["scale"] = new JArray(s.x, s.y, s.z);

                var renderer = t.GetComponent<Renderer>();
                var mesh = t.GetSharedMesh();
                if (mesh != null && renderer != null && (t.gameObject.activeInHierarchy || !configuration.ExportOnlyActive))
                {
                    if (!meshIndex.TryGetValue(mesh, out var mi))
                    {
                        mi = meshes.Count;
                        meshIndex[mesh] = mi;
                        var targetNames = new JArray();
                        for (int b = 0; b < mesh.blendShapeCount; b++) targetNames.Add(mesh.GetBlendShapeName(b));
                        meshes.Add(new JObject { ["name"] = mesh.name, ["extras"] = new JObject { ["targetNames"] = targetNames } });
                    }
                    node["mesh"] = mi;
                    if (renderer is SkinnedMeshRenderer smr)
                    {
                        var joints = new JArray();
                        foreach (var b in smr.bones ?? new Transform[0]) if (b != null && index.TryGetValue(b, out var bi)) joints.Add(bi);
                        node["skin"] = skins.Count;
                        skins.Add(new JObject { ["joints"] = joints });
                    }
                }
                nodes.Add(node);
            }

            var sceneNodes = new JArray();
            foreach (Transform child in Children(exportRoot.transform)) sceneNodes.Add(index[child]);

            var gltf = new JObject
            {
                ["asset"] = new JObject { ["version"] = "2.0", ["generator"] = ExporterVersion },
                ["extensionsUsed"] = new JArray("VRM"),
                ["scene"] = 0,
                ["scenes"] = new JArray(new JObject { ["nodes"] = sceneNodes }),
                ["nodes"] = nodes,
            };
            if (meshes.Count > 0) gltf["meshes"] = meshes;
            if (skins.Count > 0) gltf["skins"] = skins;
            gltf["extensions"] = new JObject { ["VRM"] = JObject.FromObject(BuildExtension(exportRoot, index, meshIndex)) };
            return new ExportingGltfData(gltf);
        }

        static glTF_VRM_extensions BuildExtension(GameObject root, Dictionary<Transform, int> index, Dictionary<Mesh, int> meshIndex)
        {
            var ext = new glTF_VRM_extensions { exporterVersion = ExporterVersion, specVersion = "0.0" };
            var meta = root.GetComponent<VRMMeta>()?.Meta;
            if (meta != null)
            {
                ext.meta.title = meta.Title;
                ext.meta.version = meta.Version;
                ext.meta.author = meta.Author;
                ext.meta.contactInformation = meta.ContactInformation;
                ext.meta.reference = meta.Reference;
            }
            var animator = root.GetComponent<Animator>();
            if (animator != null)
            {
                foreach (HumanBodyBones human in Enum.GetValues(typeof(HumanBodyBones)))
                {
                    var t = human == HumanBodyBones.LastBone ? null : animator.GetBoneTransform(human);
                    if (t != null && index.TryGetValue(t, out var node))
                        ext.humanoid.humanBones.Add(new glTF_VRM_HumanoidBone { bone = char.ToLowerInvariant(human.ToString()[0]) + human.ToString().Substring(1), node = node });
                }
            }
            var firstPerson = root.GetComponent<VRMFirstPerson>();
            if (firstPerson != null)
            {
                if (firstPerson.FirstPersonBone != null && index.TryGetValue(firstPerson.FirstPersonBone, out var bone)) ext.firstPerson.firstPersonBone = bone;
                foreach (var r in firstPerson.Renderers)
                {
                    var mesh = r.Renderer != null ? r.Renderer.transform.GetSharedMesh() : null;
                    if (mesh != null && meshIndex.TryGetValue(mesh, out var mi))
                        ext.firstPerson.meshAnnotations.Add(new glTF_VRM_MeshAnnotation { mesh = mi, firstPersonFlag = r.FirstPersonFlag.ToString() });
                }
            }
            var clips = root.GetComponent<VRMBlendShapeProxy>()?.BlendShapeAvatar?.Clips;
            if (clips != null)
            {
                foreach (var clip in clips)
                {
                    if (clip == null) continue;
                    ext.blendShapeMaster.blendShapeGroups.Add(new glTF_VRM_BlendShapeGroup
                    {
                        name = string.IsNullOrEmpty(clip.BlendShapeName) ? clip.Preset.ToString() : clip.BlendShapeName,
                        presetName = clip.Preset.ToString().ToLowerInvariant(),
                        isBinary = clip.IsBinary,
                        binds = clip.Values.Select(v => root.transform.Find(v.RelativePath)?.GetSharedMesh()).Zip(clip.Values, (mesh, v) =>
                            new glTF_VRM_BlendShapeBind { mesh = mesh != null && meshIndex.TryGetValue(mesh, out var mi) ? mi : -1, index = v.Index, weight = v.Weight }).ToList()
                    });
                }
            }
            return ext;
        }

        static void Collect(Transform t, List<Transform> list, Dictionary<Transform, int> index)
        {
            index[t] = list.Count;
            list.Add(t);
            foreach (Transform c in Children(t)) Collect(c, list, index);
        }

        static IEnumerable<Transform> Children(Transform t)
        {
            for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
        }
    }
}
