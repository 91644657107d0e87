using System;
using System.Collections.Generic;
using UnityEngine;
using ViveSR.anipal.Eye;

namespace VRAvatar
{
    /// <summary>
    /// Eye tracking (SRanipal): blinks and eye shapes on the meshes named after them, the gaze turns the eye bones
    /// </summary>
    public class SRanipalEyeTrackingV2Controller : BaseEyeTrackingController
    {
        /// <summary>
        /// There is one table per renderer that has any eye shape. eyeShapes[i] belongs to blend
        /// shape i of that mesh.
        /// </summary>
        protected List<EyeShapeTable_v2> eyeShapeTableList = new List<EyeShapeTable_v2>();
        protected Dictionary<EyeShape_v2, float> eyeWeightings = new Dictionary<EyeShape_v2, float>();
        protected Vector3 gazeDirection = Vector3.forward;
        protected Transform leftEye;
        protected Transform rightEye;
        private Quaternion leftEyeRestRotation;
        private Quaternion rightEyeRestRotation;

        public CheckEyeTrackingAvailableCallback IsEyeTrackingAvailableCallback { get; set; }
        public GetEyeTrackingDataCallback<Dictionary<EyeShape_v2, float>, Vector3> GetDataFromDeviceCallback { get; set; }

        public Dictionary<EyeShape_v2, float> EyeWeightings
        {
            get { return eyeWeightings; }
            set { eyeWeightings = value; }
        }

        /// <summary>Gaze in head space (forward is straight ahead)</summary>
        public Vector3 GazeDirection
        {
            get { return gazeDirection; }
            set { gazeDirection = value; }
        }

        public override void Initialize()
        {
            // Every EyeShape_v2 value starts at 0, so lookups find a key before any device data
            // arrives.
            eyeWeightings = new Dictionary<EyeShape_v2, float>();
            foreach (EyeShape_v2 value in Enum.GetValues(typeof(EyeShape_v2)))
            {
                eyeWeightings[value] = 0f;
            }
            Animator animator = AvatarController.GetComponent<Animator>();
            if (animator != null)
            {
                leftEye = animator.GetBoneTransform(HumanBodyBones.LeftEye);
                rightEye = animator.GetBoneTransform(HumanBodyBones.RightEye);
            }
            if (leftEye != null)
            {
                // The rest rotations are taken once here. Gaze is applied on top of them, and
                // Deinitialize restores them.
                leftEyeRestRotation = leftEye.localRotation;
            }
            if (rightEye != null)
            {
                rightEyeRestRotation = rightEye.localRotation;
            }
            SetupEyeShapeTable();
        }

        public override void UpdateController()
        {
            // Only the local avatar reads the device, and a missing availability callback counts
            // as available. Otherwise, values come from EyeWeightings and GazeDirection.
            if (AvatarController.IsLocal && GetDataFromDeviceCallback != null
                && (IsEyeTrackingAvailableCallback == null || IsEyeTrackingAvailableCallback()))
            {
                // The callback may replace both the dictionary and the gaze through ref.
                GetDataFromDeviceCallback(ref eyeWeightings, ref gazeDirection);
            }
            ApplyEyeShapes();
            ApplyGaze();
        }

        protected virtual void ApplyEyeShapes()
        {
            foreach (EyeShapeTable_v2 table in eyeShapeTableList)
            {
                for (int i = 0; i < table.eyeShapes.Length; i++)
                {
                    EyeShape_v2 key = table.eyeShapes[i];
                    float weight;
                    // None and Max are bounds, not real shapes, so they are skipped.
                    if (key > EyeShape_v2.None && key < EyeShape_v2.Max && eyeWeightings.TryGetValue(key, out weight))
                    {
                        // Device weights run from 0 to 1 and are scaled to Unity's 0 to 100, so
                        // 0.4 becomes 40.
                        table.skinnedMeshRenderer.SetBlendShapeWeight(i, weight * 100f);
                    }
                }
            }
        }

        protected virtual void ApplyGaze()
        {
            // A zero vector has no direction, so the eyes keep their last rotation.
            if (gazeDirection == Vector3.zero)
            {
                return;
            }
            // A gaze of (0,0,1) gives the identity rotation, which leaves the eyes at rest.
            Quaternion gaze = Quaternion.FromToRotation(Vector3.forward, gazeDirection.normalized);
            if (leftEye != null)
            {
                // Gaze is applied in the eye's rest frame, after the rest rotation.
                leftEye.localRotation = leftEyeRestRotation * gaze;
            }
            if (rightEye != null)
            {
                rightEye.localRotation = rightEyeRestRotation * gaze;
            }
        }

        public override void Deinitialize()
        {
            foreach (EyeShapeTable_v2 table in eyeShapeTableList)
            {
                for (int i = 0; i < table.eyeShapes.Length; i++)
                {
                    // Only the mapped shapes are reset. Other blend shapes keep their weights.
                    if (table.eyeShapes[i] != EyeShape_v2.None)
                    {
                        table.skinnedMeshRenderer.SetBlendShapeWeight(i, 0f);
                    }
                }
            }
            // With the list empty, ApplyEyeShapes does nothing until Initialize rebuilds it.
            eyeShapeTableList.Clear();
            if (leftEye != null)
            {
                leftEye.localRotation = leftEyeRestRotation;
            }
            if (rightEye != null)
            {
                rightEye.localRotation = rightEyeRestRotation;
            }
        }

        protected void SetupEyeShapeTable()
        {
            eyeShapeTableList = new List<EyeShapeTable_v2>();
            foreach (SkinnedMeshRenderer renderer in AvatarController.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                Mesh mesh = renderer.sharedMesh;
                if (mesh == null || mesh.blendShapeCount <= 0)
                {
                    continue;
                }
                bool isFound = false;
                // There is one slot per blend shape, holding None where the name does not map to
                // an eye shape.
                EyeShape_v2[] shapes = new EyeShape_v2[mesh.blendShapeCount];
                for (int i = 0; i < mesh.blendShapeCount; i++)
                {
                    shapes[i] = AvatarBlendshapeUtils.BlendshapeNameToEyeShape(mesh.GetBlendShapeName(i));
                    isFound |= shapes[i] != EyeShape_v2.None;
                }
                if (isFound)
                {
                    eyeShapeTableList.Add(new EyeShapeTable_v2 { skinnedMeshRenderer = renderer, eyeShapes = shapes });
                }
            }
        }
    }
}
