using System;
using System.Collections.Generic;
using UnityEngine;
using ViveSR.anipal.Lip;

namespace VRAvatar
{
    /// <summary>
    /// Lip tracking (SRanipal): the tracked lip shapes drive the blend shapes of the meshes named after them
    /// </summary>
    public class SRanipalLipSyncV2Controller : BaseLipSyncController
    {
        /// <summary>
        /// One table per skinned mesh that has at least one blend shape named after a lip shape.
        /// lipShapes[i] is the lip shape for blend shape i of that mesh, or None when the name maps
        /// to no lip shape.
        /// </summary>
        protected List<LipShapeTable_v2> lipShapeTableList = new List<LipShapeTable_v2>();
        protected Dictionary<LipShape_v2, float> lipWeightings = new Dictionary<LipShape_v2, float>();

        public CheckLipTrackingAvailableCallback IsLipTrackingAvailableCallback { get; set; }
        public GetLipTrackingDataCallback<Dictionary<LipShape_v2, float>> GetDataFromDeviceCallback { get; set; }

        public Dictionary<LipShape_v2, float> LipWeightings
        {
            get { return lipWeightings; }
            set { lipWeightings = value; }
        }

        public override void Initialize()
        {
            // Every LipShape_v2 value, None and Max included, starts at 0. ApplyWeightings
            // therefore finds a key for each shape before the device has filled anything.
            lipWeightings = new Dictionary<LipShape_v2, float>();
            foreach (LipShape_v2 value in Enum.GetValues(typeof(LipShape_v2)))
            {
                lipWeightings[value] = 0f;
            }
            SetupLipShapeTable();
        }

        public override void UpdateController()
        {
            // Only the local avatar reads the device. With no availability callback set, the
            // device is read whenever a data callback exists. Other avatars keep whatever was last
            // assigned through LipWeightings.
            if (AvatarController.IsLocal && GetDataFromDeviceCallback != null
                && (IsLipTrackingAvailableCallback == null || IsLipTrackingAvailableCallback()))
            {
                // Passed by ref, so the callback may fill this dictionary or replace it.
                GetDataFromDeviceCallback(ref lipWeightings);
            }
            ApplyWeightings();
        }

        protected virtual void ApplyWeightings()
        {
            if (lipWeightings == null)
            {
                return;
            }
            foreach (LipShapeTable_v2 table in lipShapeTableList)
            {
                for (int i = 0; i < table.lipShapes.Length; i++)
                {
                    LipShape_v2 key = table.lipShapes[i];
                    float weight;
                    // None, Max and values outside that range are skipped. Weights are scaled to
                    // the 0–100 range of SetBlendShapeWeight, so 0.35 becomes 35.
                    if (key > LipShape_v2.None && key < LipShape_v2.Max && lipWeightings.TryGetValue(key, out weight))
                    {
                        table.skinnedMeshRenderer.SetBlendShapeWeight(i, weight * 100f);
                    }
                }
            }
        }

        public override void SetIsMute(bool isMute)
        {
            // lip tracking follows the face, not the voice
        }

        public override void Deinitialize()
        {
            foreach (LipShapeTable_v2 table in lipShapeTableList)
            {
                for (int i = 0; i < table.lipShapes.Length; i++)
                {
                    // Only the blend shapes this controller drives are reset; the mesh's other
                    // blend shapes keep their weights.
                    if (table.lipShapes[i] != LipShape_v2.None)
                    {
                        table.skinnedMeshRenderer.SetBlendShapeWeight(i, 0f);
                    }
                }
            }
            lipShapeTableList.Clear();
        }

        protected void SetupLipShapeTable()
        {
            lipShapeTableList = new List<LipShapeTable_v2>();
            foreach (SkinnedMeshRenderer renderer in AvatarController.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                Mesh mesh = renderer.sharedMesh;
                if (mesh == null || mesh.blendShapeCount <= 0)
                {
                    continue;
                }
                bool isFound = false;
                LipShape_v2[] shapes = new LipShape_v2[mesh.blendShapeCount];
                for (int i = 0; i < mesh.blendShapeCount; i++)
                {
                    shapes[i] = AvatarBlendshapeUtils.BlendshapeNameToLipShape(mesh.GetBlendShapeName(i));
                    // A mesh is kept only if at least one of its blend shape names maps to a lip
                    // shape.
                    isFound |= shapes[i] != LipShape_v2.None;
                }
                if (isFound)
                {
                    lipShapeTableList.Add(new LipShapeTable_v2 { skinnedMeshRenderer = renderer, lipShapes = shapes });
                }
            }
        }
    }
}
