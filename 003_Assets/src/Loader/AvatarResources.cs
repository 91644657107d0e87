// The avatar resources the app loads by path, as the project's Resources folders hold them, in their plainest form:
// the default avatar (a VRM of a bare humanoid skeleton), the elbow estimator's prefab, the VRM export settings, the
// assistant's room database and the board that stands in for an avatar not drawn in full.
using System;
using UnityEngine;

namespace VRMeeting
{
    public static class AvatarResources
    {
        // The humanoid skeleton: each bone under its parent, at its offset from it (metres, a 1.7 m figure).
        private static readonly (HumanBodyBones bone, HumanBodyBones parent, float x, float y)[] Skeleton =
        {
            (HumanBodyBones.Spine, HumanBodyBones.Hips, 0f, 0.1f),
            (HumanBodyBones.Chest, HumanBodyBones.Spine, 0f, 0.15f),
            (HumanBodyBones.Neck, HumanBodyBones.Chest, 0f, 0.25f),
            (HumanBodyBones.Head, HumanBodyBones.Neck, 0f, 0.1f),
            (HumanBodyBones.LeftShoulder, HumanBodyBones.Chest, -0.05f, 0.2f),
            (HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftShoulder, -0.1f, 0f),
            (HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftUpperArm, -0.28f, 0f),
            (HumanBodyBones.LeftHand, HumanBodyBones.LeftLowerArm, -0.25f, 0f),
            (HumanBodyBones.RightShoulder, HumanBodyBones.Chest, 0.05f, 0.2f),
            (HumanBodyBones.RightUpperArm, HumanBodyBones.RightShoulder, 0.1f, 0f),
            (HumanBodyBones.RightLowerArm, HumanBodyBones.RightUpperArm, 0.28f, 0f),
            (HumanBodyBones.RightHand, HumanBodyBones.RightLowerArm, 0.25f, 0f),
            (HumanBodyBones.LeftUpperLeg, HumanBodyBones.Hips, -0.1f, -0.05f),
            (HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftUpperLeg, 0f, -0.42f),
            (HumanBodyBones.LeftFoot, HumanBodyBones.LeftLowerLeg, 0f, -0.42f),
            (HumanBodyBones.RightUpperLeg, HumanBodyBones.Hips, 0.1f, -0.05f),
            (HumanBodyBones.RightLowerLeg, HumanBodyBones.RightUpperLeg, 0f, -0.42f),
            (HumanBodyBones.RightFoot, HumanBodyBones.RightLowerLeg, 0f, -0.42f),
        };

        public static void Register()
        {
            Resources.Register("DefaultAvatars/DefaultAvatarVrm", new TextAsset(HumanoidVrm("DefaultAvatar")));
            Resources.Register("MachineLearningAlgorithm", PrefabTemplates.Get("MachineLearningAlgorithm",
                "VRAvatar.MachineLearning.PoseNormalizer", "VRAvatar.MachineLearning.MachineLearningRunner"));
            Resources.Register("VRM/AvatarVRMExportSettings", ScriptableObject.CreateInstance<VRAvatar.VRMAvatar.AvatarVRMExportSettings>());
            Resources.Register("AssistantRoomDatas/RoomDatabase", ScriptableObject.CreateInstance<VRMeeting.Assistant.RoomDatabase>());
            // its full body image and silhouette, each on a quad that shows a blank material
            GameObject dummyBoard = PrefabTemplates.Get("AvatarPrefabs.DummyBoard", "DummyBoardHandler",
                "fullBodyImage/UnityEngine.MeshRenderer", "fullBodyImage/DummyFullBodyImage", "silhouette/UnityEngine.MeshRenderer", "silhouette/DummySilhouette");
            foreach (Renderer face in dummyBoard.GetComponentsInChildren<Renderer>(true)) face.sharedMaterial = new Material(Shader.Find("Standard"));
            Resources.Register("AvatarPrefabs/DummyBoard", dummyBoard);
        }

        // A VRM file of a bare humanoid skeleton (no meshes), as UniVRM exports it.
        public static byte[] HumanoidVrm(string name)
        {
            var root = new GameObject(name);
            var bones = new System.Collections.Generic.Dictionary<HumanBodyBones, Transform>();
            bones[HumanBodyBones.Hips] = new GameObject("Hips").transform;
            bones[HumanBodyBones.Hips].SetParent(root.transform, false);
            bones[HumanBodyBones.Hips].localPosition = new Vector3(0f, 0.95f, 0f);
            foreach (var (bone, parent, x, y) in Skeleton)
            {
                bones[bone] = new GameObject(bone.ToString()).transform;
                bones[bone].SetParent(bones[parent], false);
                bones[bone].localPosition = new Vector3(x, y, 0f);
            }
            root.AddComponent<Animator>().avatar = new UnityEngine.Avatar();
            byte[] vrm = VRM.VRMExporter.Export(new UniGLTF.GltfExportSettings(), root, new VRMShaders.RuntimeTextureSerializer()).ToGlbBytes();
            UnityEngine.Object.DestroyImmediate(root);
            return vrm;
        }
    }
}
