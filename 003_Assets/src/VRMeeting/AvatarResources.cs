// The avatar resources the app loads by path, as the project's Resources folders hold them, in their plainest form:
// the default avatar (a VRM of a bare humanoid skeleton with a face), the elbow estimator's prefab, the VRM export settings, the
// assistant's room database, the avatar emotion profile and the board that stands in for an avatar not drawn in full.
using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Builds these assets in code and registers them under the paths they are loaded by, instead
    /// of reading them from files.
    /// </summary>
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

        // The face's expressions: each VRM clip and the blend shape it moves.
        private static readonly (VRM.BlendShapePreset preset, string shape)[] FaceExpressions =
        {
            (VRM.BlendShapePreset.Neutral, "FacialExpression.Neutral"),
            (VRM.BlendShapePreset.Joy, "FacialExpression.Smile"),
            (VRM.BlendShapePreset.Sorrow, "FacialExpression.Sad"),
            (VRM.BlendShapePreset.Angry, "FacialExpression.Anger"),
        };

        public static void Register()
        {
            // The VRM is built and exported when Register runs, not when the path is loaded.
            Resources.Register("DefaultAvatars/DefaultAvatarVrm", new TextAsset(HumanoidVrm("DefaultAvatar")));
            Resources.Register("MachineLearningAlgorithm", PrefabTemplates.Get("MachineLearningAlgorithm",
                "VRAvatar.MachineLearning.PoseNormalizer", "VRAvatar.MachineLearning.MachineLearningRunner"));
            Resources.Register("VRM/AvatarVRMExportSettings", ScriptableObject.CreateInstance<VRAvatar.VRMAvatar.AvatarVRMExportSettings>());
            Resources.Register("AssistantRoomDatas/RoomDatabase", ScriptableObject.CreateInstance<VRMeeting.Assistant.RoomDatabase>());
            // the profile a recognized emotion is shown with on an avatar's face: over 2 s it rises to the emotion and goes back
            var emotionProfile = ScriptableObject.CreateInstance<AvatarEmotion.AvatarEmotionProfile>();
            // JsonUtility fills only the fields it finds by name. A misspelt key is ignored
            // without error, and that field keeps its default.
            JsonUtility.FromJsonOverwrite("{\"performingCurve\":{},\"performingTime\":2,\"performingStrengths\":"
                + "{\"anger\":1,\"disgust\":1,\"fear\":1,\"joy\":1,\"sadness\":1,\"neutral\":1}}", emotionProfile);
            // Three keys, at 0 at both ends and at full strength at the midpoint, so the
            // expression ends back at neutral.
            emotionProfile.PerformingCurve.AddKey(0f, 0f);
            emotionProfile.PerformingCurve.AddKey(0.5f, 1f);
            emotionProfile.PerformingCurve.AddKey(1f, 0f);
            // This is the only path written with a backslash; keep it character for character.
            Resources.Register("AvatarEmotion\\DefaultAvatarProfile", emotionProfile);
            // its full body image and silhouette, each on a quad that shows a blank material
            GameObject dummyBoard = PrefabTemplates.Get("AvatarPrefabs.DummyBoard", "DummyBoardHandler",
                "fullBodyImage/UnityEngine.MeshRenderer", "fullBodyImage/DummyFullBodyImage", "silhouette/UnityEngine.MeshRenderer", "silhouette/DummySilhouette");
            // Passing true includes inactive children, so both quads get a material even while
            // hidden. Each quad gets its own Material instance.
            foreach (Renderer face in dummyBoard.GetComponentsInChildren<Renderer>(true)) face.sharedMaterial = new Material(Shader.Find("Standard"));
            Resources.Register("AvatarPrefabs/DummyBoard", dummyBoard);
        }

        // A VRM file of a bare humanoid skeleton and its face, as UniVRM exports it.
        public static byte[] HumanoidVrm(string name)
        {
            var root = new GameObject(name);
            var bones = new System.Collections.Generic.Dictionary<HumanBodyBones, Transform>();
            bones[HumanBodyBones.Hips] = new GameObject("Hips").transform;
            bones[HumanBodyBones.Hips].SetParent(root.transform, false);
            // Hips sits 0.95 m above the root, and every other bone is placed relative to its
            // parent from here.
            bones[HumanBodyBones.Hips].localPosition = new Vector3(0f, 0.95f, 0f);
            // Bones are created in array order, and each one looks up its parent in bones, so a
            // parent must appear in Skeleton before its children. Worked heights: the head is at
            // 0.95 + 0.1 + 0.15 + 0.25 + 0.1 = 1.55 m and the feet at 0.95 - 0.05 - 0.42 - 0.42 =
            // 0.06 m.
            foreach (var (bone, parent, x, y) in Skeleton)
            {
                bones[bone] = new GameObject(bone.ToString()).transform;
                bones[bone].SetParent(bones[parent], false);
                bones[bone].localPosition = new Vector3(x, y, 0f);
            }
            root.AddComponent<Animator>().avatar = new UnityEngine.Avatar();
            // the face: a mesh (no geometry) with the expression blend shapes the app's avatars hold, moved by the VRM's clips
            var face = new GameObject("Face").AddComponent<SkinnedMeshRenderer>();
            // Placed under Head, so its path from the root is the RelativePath the clips bind to.
            // Renaming or moving any bone on that chain breaks every binding.
            face.transform.SetParent(bones[HumanBodyBones.Head], false);
            face.sharedMesh = new Mesh { name = "Face" };
            var clips = root.AddComponent<VRM.VRMBlendShapeProxy>().BlendShapeAvatar = ScriptableObject.CreateInstance<VRM.BlendShapeAvatar>();
            foreach (var (preset, shape) in FaceExpressions)
            {
                // Frames with null deltas move no vertices. 100 is the frame's full weight, which
                // the clip bindings below also use.
                face.sharedMesh.AddBlendShapeFrame(shape, 100f, null, null, null);
                var clip = ScriptableObject.CreateInstance<VRM.BlendShapeClip>();
                clip.Preset = preset;
                // The index is that of the shape just added, so shapes and clips stay paired in
                // FaceExpressions order.
                clip.Values = new[] { new VRM.BlendShapeBinding { RelativePath = "Hips/Spine/Chest/Neck/Head/Face", Index = face.sharedMesh.blendShapeCount - 1, Weight = 100f } };
                clips.Clips.Add(clip);
            }
            // Only the GLB bytes outlive this method; the scene objects are destroyed right after
            // export.
            byte[] vrm = VRM.VRMExporter.Export(new UniGLTF.GltfExportSettings(), root, new VRMShaders.RuntimeTextureSerializer()).ToGlbBytes();
            UnityEngine.Object.DestroyImmediate(root);
            return vrm;
        }
    }
}
