/*
 * Loads VRM avatars from a .vrm path or a byte array and hands the spawned root GameObject, plus a
 * list of renderers to cull in first person, to a callback. Parsing and importer-context
 * construction run on worker threads via Task.Run, then the shared Import(GltfData) reads the
 * meta, loads the model and collects renderers whose first-person annotation is ThirdPersonOnly.
 * GetHeadlessMeshList works on an already loaded avatar: it finds a neck or head transform and
 * picks Auto-flagged renderers tied to it, creating erased-mesh copies for skinned ones. Failures
 * in the path and byte pipelines are reported through the optional failure callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniGLTF;
using UniGLTF.MeshUtility;
using UnityEngine;
using VRM;
using VRMShaders;

namespace VRAvatar.VRMAvatar
{
    public class AvatarVRMImporter
    {
        /// <summary>
        /// Returns at once because the import is async void; either onImportVRM or failedCallback
        /// runs later, so callers must not expect the avatar to exist on return.
        /// </summary>
        public void ImportAvatar(string fileName, Action<GameObject, List<Renderer>> onImportVRM, Action<string> failedCallback = null)
        {
            Import(fileName, onImportVRM, failedCallback);
        }

        public void ImportAvatar(byte[] byteData, Action<GameObject, List<Renderer>> onImportVRM, Action<string> failedCallback = null )
        {
            Import(byteData, onImportVRM, failedCallback);
        }

        //get mesh that need to eliminate in first person.
        public static List<Renderer> GetHeadlessMeshList(GameObject avatarObj)
        {
            List<Renderer> targetMeshList = new List<Renderer>();

            VRMFirstPerson vrmFirstPerson = avatarObj.GetComponent<VRMFirstPerson>();
            Transform head;
            // With an Animator the Neck bone is preferred and Head is the fallback; without one,
            // VRMFirstPerson.FirstPersonBone is used. The avatar must carry a VRMFirstPerson,
            // since its Renderers are read below without a check.
            var animator = avatarObj.GetComponent<Animator>();
            if (animator != null)
            {
                head = animator.GetBoneTransform(HumanBodyBones.Neck);
                if (head == null)
                {
                    head = animator.GetBoneTransform(HumanBodyBones.Head);
                }
            }  
            else
            {
                head = vrmFirstPerson.FirstPersonBone;
            }

            // With no bone found nothing is culled and an empty list comes back.
            if (head == null)
            {
                return targetMeshList;
            }

            // 除去対象に設定する
            foreach (var r in vrmFirstPerson.Renderers)
            {
                // Only Auto renderers are split here; ThirdPersonOnly ones are gathered by
                // Import(GltfData), and other flags are skipped.
                if (r.FirstPersonFlag == FirstPersonFlag.Auto)
                {
                    var headless = CreateHeadlessModel(r.Renderer, head);
                    if (headless != null)
                    {
                        // The name logged is the returned renderer's, which is the original
                        // renderer rather than any _headless_ copy.
                        Debug.Log("Add culling mesh by EraseBone :" + headless.name);
                        targetMeshList.Add(headless);
                    }
                }
            }

            return targetMeshList;
        }

        //get all mesh23
        public static List<Renderer> GetAllMeshList(GameObject avatarObj)
        {
            List<Renderer> targetMeshList = new List<Renderer>();

            // Every renderer listed in VRMFirstPerson is returned, whatever its FirstPersonFlag.
            VRMFirstPerson vrmFirstPerson = avatarObj.GetComponent<VRMFirstPerson>();
            foreach (var r in vrmFirstPerson.Renderers)
            {
                targetMeshList.Add(r.Renderer);
            }

            return targetMeshList;
        }

        /// <summary>
        /// Maps a renderer to its glTF mesh index and looks up that index in the VRM firstPerson
        /// meshAnnotations; any missing link yields Auto.
        /// </summary>
        private static FirstPersonFlag GetFirstPersonFlag(VRMImporterContext context, RuntimeGltfInstance loaded, Renderer r)
        {
            // VRM extension があるとき
            var sharedMesh = r.transform.GetSharedMesh();
            if (sharedMesh == null) return FirstPersonFlag.Auto;

            // The mesh index is found by reference among loaded.Meshes; e.g. if the shared mesh is
            // loaded.Meshes[4], meshIndex becomes 4 and an annotation with mesh == 4 decides the
            // flag.
            var meshIndex = -1;
            for (int i = 0; i < loaded.Meshes.Count; ++i)
            {
                if (loaded.Meshes[i] == sharedMesh)
                {
                    meshIndex = i;
                    break;
                }
            }

            if (meshIndex == -1) return FirstPersonFlag.Auto;

            // The first annotation matching the index wins; an unparsable flag string falls back
            // to Auto.
            foreach (var x in context.VRM.firstPerson.meshAnnotations)
            {
                if (x.mesh == meshIndex)
                {
                    return CacheEnum.TryParseOrDefault<FirstPersonFlag>(x.firstPersonFlag, true, FirstPersonFlag.Auto);
                }
            }

            return FirstPersonFlag.Auto;
        }

        private static Renderer CreateHeadlessModelForSkinnedMeshRenderer(SkinnedMeshRenderer renderer, Transform eraseRoot)
        {
            var bones = renderer.bones;

            // 除去ボーンとその子孫に weigt があたっている場合は、頂点と indices を除去する
            var eraseBones = bones
            .Select((x, i) =>
            {
                // Each bone index is kept if eraseRoot appears in that bone's Ancestors(); e.g. if
                // bones 2 and 3 report it, eraseBones is {2, 3}.
                var erase = x.Ancestors().Any(y => y == eraseRoot);
                return (i, erase);
            })
            .Where(x => x.erase)
            .Select(x => x.i)
            .ToArray()
            ;

            // No affected bone means the renderer is not a culling target, so null keeps it out of
            // the list.
            if (eraseBones.Length == 0)
            {
                // skip
                return null;
            }

            var sharedMesh = renderer.sharedMesh;
            var newMesh = BoneMeshEraser.CreateErasedMesh(sharedMesh, eraseBones);

            // no index ?
            if (newMesh.triangles.Length == 0)
            {
                // When erasing leaves no triangles, the temporary mesh is destroyed and the
                // original renderer is returned as a culling target with no copy made.
                MonoBehaviour.Destroy(newMesh);
                // 描画しない前提なので、描画コストは低いはず
                return renderer;
            }

            {
                // Otherwise a sibling named _headless_ plus the renderer name is placed under the
                // same parent and layer, sharing bones, materials, root bone and probe anchor so
                // it deforms like the original.
                GameObject go = new GameObject("_headless_" + renderer.name);
                go.layer = renderer.gameObject.layer;
                go.transform.SetParent(renderer.transform.parent, false);

                // コピーを作る。仮実装
                var smr = go.AddComponent<SkinnedMeshRenderer>();
                smr.sharedMesh = newMesh;
                smr.sharedMaterials = renderer.sharedMaterials;
                smr.bones = bones;
                smr.rootBone = renderer.rootBone;
                smr.probeAnchor = renderer.probeAnchor;
                smr.updateWhenOffscreen = true;
                smr.enabled = renderer.enabled;
                // The original renderer, not the copy, is returned, so the caller's list holds the
                // full mesh while the erased copy stays in the scene.
                return renderer;
            }
        }

        /// <summary>
        /// A plain MeshRenderer can't be partly erased, so it is returned whole as a culling target
        /// only when eraseRoot appears in its transform's Ancestors(); otherwise null.
        /// </summary>
        private static Renderer CreateHeadlessModelForMeshRenderer(MeshRenderer renderer, Transform eraseRoot)
        {
            var go = renderer.gameObject;

            var erase = go.transform.Ancestors().Any(x => x == eraseRoot);

            if (erase)
            {
                return renderer;
            }
            else
            {
                return null;
            }
        }

        private static Renderer CreateHeadlessModel(Renderer _renderer, Transform EraseRoot)
        {
            // Renderer types other than skinned and plain mesh renderers yield null and are never
            // culled.
            switch (_renderer)
            {
                case SkinnedMeshRenderer m:
                return CreateHeadlessModelForSkinnedMeshRenderer(m, EraseRoot);

                case MeshRenderer m:
                return CreateHeadlessModelForMeshRenderer(m, EraseRoot);
            }

            return null;
        }

        // Import files
        static async void Import(string path, Action<GameObject, List<Renderer>> onImportVRM, Action<string> failedCallback)
        {
            // Only the extension is checked, and case-sensitively, so a name ending in .VRM is
            // refused; whether the file exists is not tested here, and parse errors land in the
            // catch below.
            if (string.IsNullOrEmpty(path) || !path.EndsWith(".vrm"))
            {
                failedCallback?.Invoke(  "VRM file not found!");
                return;
            }
            Debug.Log("Import VRM from path: " + path);
            try
            {
                // GLB parsing runs on a thread-pool thread; when started from Unity's main thread,
                // the await resumes there, so the Unity-object work in Import(GltfData) runs on
                // the main thread.
                var data = await Task.Run(() =>
                {
                    var parser = new GlbFileParser(path);
                    return parser.Parse();
                });

                // Exceptions from loading are caught here as well, because nothing can observe
                // errors from an async void method.
                await Import(data, onImportVRM);
            }
            catch (Exception ex)
            {
                Debug.LogError("Import VRM file failed! " + ex);
                failedCallback?.Invoke("Import VRM file failed!");
            }

        }

        static async void Import(byte[] vrmBytes, Action<GameObject, List<Renderer>> onImportVRM, Action<string> failedCallback)
        {
            if (vrmBytes == null)
            {
                failedCallback?.Invoke("VRM data is null!");
                return;
            }

            Debug.Log($"Import VRM from byte array: {vrmBytes.Length}");

            try
            {
                var data = await Task.Run(() =>
                {
                    // Parses the buffer in memory, with no file path attached.
                    var parser = new GlbLowLevelParser(String.Empty, vrmBytes);
                    return parser.Parse();
                }); 

                await Import(data, onImportVRM);
            }
            catch (Exception ex)
            {
                Debug.LogError("Import VRM file failed! " + ex);
                failedCallback?.Invoke("Import VRM file failed!");
            }
        }

        static async Task Import(GltfData data, Action<GameObject, List<Renderer>> onImportVRM)
        {
            var vrm = new VRMData(data);
            IMaterialDescriptorGenerator _materialGenerator = new VRMMaterialDescriptorGenerator(vrm.VrmExtension);

            // The importer context is built off the main thread and disposed by the using block
            // only after the callback has run.
            using (var context = await Task.Run(() =>
            {
                return new VRMImporterContext(vrm, materialGenerator: _materialGenerator);
            }))
            {
                var awaitCaller = new RuntimeOnlyAwaitCaller();

                // Meta
                var meta = await context.ReadMetaAsync(awaitCaller);
                UnityEngine.Debug.LogFormat("meta: title:{0}", meta.Title);

                // Load
                var loaded = await context.LoadAsync(awaitCaller);

                loaded.ShowMeshes();
                loaded.EnableUpdateWhenOffscreen();
                List<Renderer> headLessMesh = new List<Renderer>();

                // Every loaded renderer annotated ThirdPersonOnly becomes a culling target.
                foreach (var mesh in loaded.Renderers)
                {
                    if (GetFirstPersonFlag(context, loaded, mesh) == FirstPersonFlag.ThirdPersonOnly)
                    {
                        Debug.Log("Add culling mesh:" + mesh.name);
                        headLessMesh.Add(mesh);
                    }
                }

                // The meta object is destroyed before the callback, so receivers get only the root
                // GameObject and the culling list.
                MonoBehaviour.Destroy(meta);
                onImportVRM?.Invoke(loaded.gameObject, headLessMesh);
            };
        }
    }
}
