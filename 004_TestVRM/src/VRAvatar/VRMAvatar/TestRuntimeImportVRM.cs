/*
 * Loads a VRM file at runtime and turns the loaded model into an avatar the rest of the avatar
 * system can drive. When the importer finishes, OnLoaded adds an AvatarBase and resolves bone
 * references from the humanoid rig. It then registers each renderer for camera culling and moves
 * renderers sitting directly under the root into a new "Model" child. Unless the control type is
 * Static, it also adds a locally driven VRAvatarController. That controller is set to OSC eye
 * tracking and lip sync, personalized expressions and calibration, and the headset and controller
 * transforms. Start creates the importer, so it must run before ImportAvatar.
 */
using UnityEngine;
using System.Collections.Generic;
using VRAvatar;
using VRAvatar.AvatarCreator;

namespace VRAvatar.VRMAvatar
{
    public class TestRuntimeImportVRM : MonoBehaviour
    {
        [Header("VR Object Referenece")]
        [SerializeField] Transform hmdTransfrom;
        [SerializeField] Transform leftControllerTransform;
        [SerializeField] Transform rightControllerTransform;

        [Header("Import Setting")]
        [SerializeField] string outputPath = "VRM_Export";
        [SerializeField] AvatarControlType controlType = AvatarControlType.Static;

        [Header("Debug Information")]
        [SerializeField] AvatarVRMImporter vrmImporter;
        [SerializeField] GameObject vrmAvatarObj;

        void Start()
        {
            vrmImporter = new AvatarVRMImporter();
        }

        public void ImportAvatar(string vrmFile)
        {
            Debug.Log("[AvatarVRMExporter] Import VRM Avatar");
            vrmImporter.ImportAvatar(vrmFile, OnLoaded);
        }

        void OnLoaded(GameObject model, List<Renderer> meshList)
        {
            Debug.Log("[AvatarVRMExporter] VRM model loaded");
            vrmAvatarObj = model;

            // Renderers directly under the model root are gathered beneath this new child, while
            // nested renderers keep their own parents.
            var animRoot = new GameObject("Model").transform;
            animRoot.SetParent(vrmAvatarObj.transform);

            var avatarBase = vrmAvatarObj.AddComponent<AvatarBase>();
            avatarBase.SetupReferencesByHumanBodyBones();

            foreach (var render in meshList)
            {
                // Every renderer is registered for culling, including ones that are not
                // re-parented.
                avatarBase.AddCullingTransform(render.transform);
                if(render.transform.parent == vrmAvatarObj.transform)
                {
                    render.transform.SetParent(animRoot);
                }
            }

            if(controlType != AvatarControlType.Static)
            {
                var vrAvatarController = vrmAvatarObj.AddComponent<VRAvatarController>();
                vrAvatarController.EyeTrackingType = EyeTrackingType.OSC;
                vrAvatarController.LipSyncType = LipSyncType.OSC;
                vrAvatarController.FacialExpressionType = FacialExpressionType.Personalized;
                vrAvatarController.CalibrationType = CalibrationType.Personalized;
                // The controller's avatar data searches for the head starting from the loaded
                // model's root.
                vrAvatarController.AvatarData.DetectHead(vrmAvatarObj.transform);
                vrAvatarController.MachineLearningAlgorithmPrefab = Resources.Load<GameObject>("MachineLearningAlgorithm");
                // Assigned after the loop, so the list already holds every renderer transform when
                // it is handed to the controller.
                vrAvatarController.CameraCullingTransforms = avatarBase.CullingTransforms;

                vrAvatarController.IsLocal = true;
                vrAvatarController.OriginHmd = hmdTransfrom;
                vrAvatarController.OriginLeftController = leftControllerTransform;
                vrAvatarController.OriginRightController = rightControllerTransform;
            }
        }

        public bool IsReady
        {
            get
            {
                // True once Start has created the importer.
                return vrmImporter != null;
            }
        }

        public bool IsVRMAvatarExist
        {
            get
            {
                return vrmAvatarObj != null;
            }
        }

        public string OutputPath
        {
            get
            {
                return outputPath;
            }
        }
    }
}
