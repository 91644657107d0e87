// Stand-in for UniVRM 0.x (namespace VRM): importer over the GLB reader, blend shape proxy, first person and look-at components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UniGLTF;
using UnityEngine;

namespace VRM
{
    public enum BlendShapePreset
    {
        Unknown, Neutral, A, I, U, E, O, Blink, Joy, Angry, Sorrow, Fun, LookUp, LookDown, LookLeft, LookRight, Blink_L, Blink_R
    }

    public enum FirstPersonFlag { Auto, Both, ThirdPersonOnly, FirstPersonOnly }

    public enum UpdateType { None, Update, LateUpdate }

    public struct BlendShapeKey : IEquatable<BlendShapeKey>
    {
        public readonly string Name;
        public readonly BlendShapePreset Preset;

        private BlendShapeKey(string name, BlendShapePreset preset)
        {
            Name = name;
            Preset = preset;
        }

        public static BlendShapeKey CreateFromPreset(BlendShapePreset preset) { return new BlendShapeKey(preset.ToString(), preset); }
        public static BlendShapeKey CreateUnknown(string name) { return new BlendShapeKey(name, BlendShapePreset.Unknown); }
        public static BlendShapeKey CreateFromClip(BlendShapeClip clip) { return clip.Key; }

        public bool Equals(BlendShapeKey other) { return Preset == other.Preset && (Preset != BlendShapePreset.Unknown || Name == other.Name); }
        public override bool Equals(object obj) { return obj is BlendShapeKey k && Equals(k); }
        public override int GetHashCode() { return Preset == BlendShapePreset.Unknown ? (Name ?? "").GetHashCode() : (int)Preset; }
        public override string ToString() { return Name; }
    }

    /// <summary>A blend shape of a mesh that a clip moves: the renderer's path from the model's root, its index, its weight (0..100).</summary>
    [Serializable]
    public struct BlendShapeBinding
    {
        public string RelativePath;
        public int Index;
        public float Weight;
    }

    public class BlendShapeClip : ScriptableObject
    {
        public string BlendShapeName = "";
        public BlendShapePreset Preset;
        public bool IsBinary;
        public BlendShapeBinding[] Values = new BlendShapeBinding[0];

        public BlendShapeKey Key => Preset == BlendShapePreset.Unknown ? BlendShapeKey.CreateUnknown(BlendShapeName) : BlendShapeKey.CreateFromPreset(Preset);
    }

    public class BlendShapeAvatar : ScriptableObject
    {
        public List<BlendShapeClip> Clips = new List<BlendShapeClip>();

        public BlendShapeClip GetClip(BlendShapeKey key) { return Clips.FirstOrDefault(c => c != null && c.Key.Equals(key)); }
        public BlendShapeClip GetClip(BlendShapePreset preset) { return GetClip(BlendShapeKey.CreateFromPreset(preset)); }
    }

    /// <summary>Keeps the weight of each blend shape key (0..1); the mesh itself is not deformed.</summary>
    public class VRMBlendShapeProxy : MonoBehaviour
    {
        public BlendShapeAvatar BlendShapeAvatar;

        private readonly Dictionary<BlendShapeKey, float> values = new Dictionary<BlendShapeKey, float>();
        private readonly Dictionary<BlendShapeKey, float> accumulated = new Dictionary<BlendShapeKey, float>();

        public void ImmediatelySetValue(BlendShapeKey key, float value) { values[key] = Mathf.Clamp01(value); }
        public void AccumulateValue(BlendShapeKey key, float value) { accumulated[key] = value; }

        public void Apply()
        {
            foreach (var kv in accumulated) values[kv.Key] = Mathf.Clamp01(kv.Value);
            accumulated.Clear();
        }

        public void SetValues(IEnumerable<KeyValuePair<BlendShapeKey, float>> newValues)
        {
            foreach (var kv in newValues) values[kv.Key] = Mathf.Clamp01(kv.Value);
        }

        public float GetValue(BlendShapeKey key) { return values.TryGetValue(key, out var v) ? v : 0f; }

        public IEnumerable<KeyValuePair<BlendShapeKey, float>> GetValues() { return values; }
    }

    public class VRMFirstPerson : MonoBehaviour
    {
        [Serializable]
        public struct RendererFirstPersonFlags
        {
            public Renderer Renderer;
            public FirstPersonFlag FirstPersonFlag;
        }

        public Transform FirstPersonBone;
        public Vector3 FirstPersonOffset;
        public List<RendererFirstPersonFlags> Renderers = new List<RendererFirstPersonFlags>();
    }

    public class VRMMeta : MonoBehaviour
    {
        public VRMMetaObject Meta;
    }

    public class VRMMetaObject : ScriptableObject
    {
        public string ExporterVersion;
        public string Title;
        public string Version;
        public string Author;
        public string ContactInformation;
        public string Reference;
        public Texture2D Thumbnail;
    }

    /// <summary>Looks from the head towards a point; yaw and pitch are worked out from the head's transform.</summary>
    public class VRMLookAtHead : MonoBehaviour
    {
        public Transform Target;
        public UpdateType UpdateType = UpdateType.Update;
        public Transform Head;

        public void LookWorldPosition(Vector3 targetPosition, out float yaw, out float pitch)
        {
            var head = Head != null ? Head : transform;
            var local = head.InverseTransformPoint(targetPosition);
            yaw = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
            pitch = Mathf.Atan2(local.y, Mathf.Sqrt(local.x * local.x + local.z * local.z)) * Mathf.Rad2Deg;
        }

        public void LookWorldPosition()
        {
            if (Target != null) LookWorldPosition(Target.position, out _, out _);
        }
    }

    [Serializable]
    public class CurveMapper
    {
        public float CurveXRangeDegree;
        public float CurveYRangeDegree;

        public CurveMapper(float xRange, float yRange)
        {
            CurveXRangeDegree = xRange;
            CurveYRangeDegree = yRange;
        }

        public float Map(float src)
        {
            if (src < 0) src = 0;
            else if (src > CurveXRangeDegree) src = CurveXRangeDegree;
            return CurveXRangeDegree > 0 ? src / CurveXRangeDegree * CurveYRangeDegree : 0;
        }
    }

    public class VRMLookAtBoneApplyer : MonoBehaviour
    {
        public CurveMapper HorizontalOuter = new CurveMapper(90.0f, 10.0f);
        public CurveMapper HorizontalInner = new CurveMapper(90.0f, 10.0f);
        public CurveMapper VerticalDown = new CurveMapper(90.0f, 10.0f);
        public CurveMapper VerticalUp = new CurveMapper(90.0f, 10.0f);
    }

    // ---- VRM extension document ----

    [Serializable]
    public class glTF_VRM_Meta
    {
        public string title;
        public string version;
        public string author;
        public string contactInformation;
        public string reference;
    }

    [Serializable]
    public class glTF_VRM_MeshAnnotation
    {
        public int mesh;
        public string firstPersonFlag;
    }

    [Serializable]
    public class glTF_VRM_Firstperson
    {
        public int firstPersonBone = -1;
        public List<glTF_VRM_MeshAnnotation> meshAnnotations = new List<glTF_VRM_MeshAnnotation>();
    }

    [Serializable]
    public class glTF_VRM_BlendShapeGroup
    {
        public string name;
        public string presetName;
        public bool isBinary;
        public List<glTF_VRM_BlendShapeBind> binds = new List<glTF_VRM_BlendShapeBind>();
    }

    [Serializable]
    public class glTF_VRM_BlendShapeBind
    {
        public int mesh = -1;
        public int index = -1;
        public float weight;
    }

    [Serializable]
    public class glTF_VRM_BlendShapeMaster
    {
        public List<glTF_VRM_BlendShapeGroup> blendShapeGroups = new List<glTF_VRM_BlendShapeGroup>();
    }

    public class glTF_VRM_HumanoidBone
    {
        public string bone;
        public int node = -1;
    }

    public class glTF_VRM_Humanoid
    {
        public List<glTF_VRM_HumanoidBone> humanBones = new List<glTF_VRM_HumanoidBone>();
    }

    [Serializable]
    public class glTF_VRM_extensions
    {
        public string exporterVersion;
        public string specVersion;
        public glTF_VRM_Meta meta = new glTF_VRM_Meta();
        public glTF_VRM_Humanoid humanoid = new glTF_VRM_Humanoid();
        public glTF_VRM_Firstperson firstPerson = new glTF_VRM_Firstperson();
        public glTF_VRM_BlendShapeMaster blendShapeMaster = new glTF_VRM_BlendShapeMaster();
    }

    public class NotVrm0Exception : Exception
    {
        public NotVrm0Exception() : base("no VRM 0.x extension") { }
    }

    /// <summary>A glTF document with its VRM extension read.</summary>
    public class VRMData
    {
        public GltfData Data { get; }
        public glTF_VRM_extensions VrmExtension { get; }

        public VRMData(GltfData data)
        {
            Data = data;
            var ext = data.GLTF.extensions?["VRM"] as JObject;
            if (ext == null) throw new NotVrm0Exception();
            VrmExtension = ext.ToObject<glTF_VRM_extensions>() ?? new glTF_VRM_extensions();
        }
    }

    public class VRMMaterialDescriptorGenerator : IMaterialDescriptorGenerator
    {
        public glTF_VRM_extensions Vrm { get; }
        public VRMMaterialDescriptorGenerator(glTF_VRM_extensions vrm) { Vrm = vrm; }
    }

    /// <summary>Builds the avatar object from VRM data: node hierarchy, first person settings and blend shape clips.</summary>
    public class VRMImporterContext : IDisposable
    {
        private readonly VRMData data;

        public VRMImporterContext(VRMData data, IMaterialDescriptorGenerator materialGenerator = null)
        {
            this.data = data;
            MaterialDescriptorGenerator = materialGenerator ?? new VRMMaterialDescriptorGenerator(data.VrmExtension);
        }

        public glTF_VRM_extensions VRM => data.VrmExtension;
        public GltfData Data => data.Data;
        public IMaterialDescriptorGenerator MaterialDescriptorGenerator { get; }

        public VRMMetaObject ReadMeta(bool createThumbnail = false)
        {
            var meta = ScriptableObject.CreateInstance<VRMMetaObject>();
            var m = VRM.meta ?? new glTF_VRM_Meta();
            meta.name = "Meta";
            meta.ExporterVersion = VRM.exporterVersion;
            meta.Title = m.title;
            meta.Version = m.version;
            meta.Author = m.author;
            meta.ContactInformation = m.contactInformation;
            meta.Reference = m.reference;
            return meta;
        }

        public Task<VRMMetaObject> ReadMetaAsync(IAwaitCaller awaitCaller = null, bool createThumbnail = false)
        {
            return Task.FromResult(ReadMeta(createThumbnail));
        }

        public RuntimeGltfInstance Load()
        {
            var instance = GltfHierarchyBuilder.Build(data.Data, string.IsNullOrEmpty(VRM.meta?.title) ? "VRM" : VRM.meta.title);
            var root = instance.gameObject;

            // The humanoid avatar: each VRM human bone mapped to its node, on the root's Animator.
            var avatar = new Avatar { name = root.name + "Avatar" };
            foreach (var b in VRM.humanoid?.humanBones ?? new List<glTF_VRM_HumanoidBone>())
            {
                if (b.node >= 0 && b.node < instance.Nodes.Count && Enum.TryParse(b.bone, true, out HumanBodyBones bone)) avatar.Bones[bone] = instance.Nodes[b.node];
            }
            root.AddComponent<Animator>().avatar = avatar;

            var meta = root.AddComponent<VRMMeta>();
            meta.Meta = ReadMeta();

            var firstPerson = root.AddComponent<VRMFirstPerson>();
            int boneIndex = VRM.firstPerson?.firstPersonBone ?? -1;
            if (boneIndex >= 0 && boneIndex < instance.Nodes.Count) firstPerson.FirstPersonBone = instance.Nodes[boneIndex];
            foreach (var r in instance.Renderers)
            {
                var mesh = r.transform.GetSharedMesh();
                int meshIndex = -1;
                for (int i = 0; i < instance.Meshes.Count; i++) if (instance.Meshes[i] == mesh) { meshIndex = i; break; }
                var flag = FirstPersonFlag.Auto;
                var annotation = VRM.firstPerson?.meshAnnotations?.FirstOrDefault(a => a.mesh == meshIndex);
                if (annotation != null) flag = CacheEnum.TryParseOrDefault(annotation.firstPersonFlag, true, FirstPersonFlag.Auto);
                firstPerson.Renderers.Add(new VRMFirstPerson.RendererFirstPersonFlags { Renderer = r, FirstPersonFlag = flag });
            }

            var blendShapeAvatar = ScriptableObject.CreateInstance<BlendShapeAvatar>();
            foreach (var g in VRM.blendShapeMaster?.blendShapeGroups ?? new List<glTF_VRM_BlendShapeGroup>())
            {
                var clip = ScriptableObject.CreateInstance<BlendShapeClip>();
                clip.BlendShapeName = g.name;
                clip.Preset = CacheEnum.TryParseOrDefault(g.presetName, true, BlendShapePreset.Unknown);
                clip.IsBinary = g.isBinary;
                // each bind's mesh is the renderer of the node that holds that mesh
                clip.Values = (g.binds ?? new List<glTF_VRM_BlendShapeBind>()).Where(b => b.mesh >= 0 && b.mesh < instance.Meshes.Count)
                    .Select(b => new BlendShapeBinding { RelativePath = RelativePath(root.transform, instance.Renderers.First(r => r.transform.GetSharedMesh() == instance.Meshes[b.mesh]).transform), Index = b.index, Weight = b.weight })
                    .ToArray();
                blendShapeAvatar.Clips.Add(clip);
            }
            root.AddComponent<VRMBlendShapeProxy>().BlendShapeAvatar = blendShapeAvatar;
            root.AddComponent<VRMLookAtHead>().Head = firstPerson.FirstPersonBone;
            root.AddComponent<VRMLookAtBoneApplyer>();
            return instance;
        }

        private static string RelativePath(Transform root, Transform t)
        {
            return t == root ? "" : t.parent == root ? t.name : RelativePath(root, t.parent) + "/" + t.name;
        }

        // As UniGLTF's ImporterContext.LoadAsync with the caller it is given: each mesh is read through the caller's Run, and a
        // frame is awaited after the geometry, the nodes and the hierarchy, and after VRM's meta, humanoid, blend shapes and
        // spring bones (VRMImporterContext.OnLoadHierarchy); the objects are built at the end.
        public async Task<RuntimeGltfInstance> LoadAsync(IAwaitCaller awaitCaller = null)
        {
            awaitCaller = awaitCaller ?? new ImmediateCaller();
            foreach (var mesh in Data.GLTF.meshes)
            {
                await awaitCaller.Run(() => mesh.targetNames.Length);
            }
            for (int step = 0; step < 7; step++)
            {
                await awaitCaller.NextFrame();
            }
            return Load();
        }

        public void Dispose() { }
    }
}
