/*
 * Feeds tracked facial data into an avatar's mouth blend shapes. Initialize sets every enum value
 * in two weight dictionaries to zero, then scans the avatar's skinned meshes for blend shapes
 * whose names map to lip shapes. On the local avatar, UpdateController pulls weights through
 * GetARkitFacialTrackingDataCallback and converts them into lipWeightings. LateUpdate writes
 * lipWeightings onto the scanned meshes one blend shape at a time, or onto the VRM proxy's A and U
 * presets when no mesh matched. Deinitialize zeroes the mapped mesh blend shapes.
 */
using System;
using System.Collections.Generic;
using ViveSR.anipal.Lip;
using UnityEngine;
using VRM;

namespace VRAvatar
{
    public class FacialTrackingLipSyncController : BaseLipSyncController
    {
        private VRMBlendShapeProxy blendShapeProxy;
        /// <summary>
        /// Holds one entry per renderer with at least one mapped blend shape. It stays null until
        /// SetupLipShapeTable finds renderers, and whether it is empty decides which LateUpdate
        /// path runs.
        /// </summary>
        private List<LipShapeTable_v2> lipShapeTableList;
        private Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float> ARkitBlendshapeWeigtings;
        /// <summary>
        /// Keyed by lip shape and read every LateUpdate; it is filled from tracking data on the
        /// local avatar, or set from outside through LipWeightings.
        /// </summary>
        private Dictionary<LipShape_v2, float> lipWeightings;

        public GetARkitFacialTrackingDataCallback<Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float>>
            GetARkitFacialTrackingDataCallback { get; set; }

        public Dictionary<LipShape_v2, float> LipWeightings
        {
            get => lipWeightings;
            set => lipWeightings = value;
        }

        /// <summary>
        /// Runs after Unity's Update pass each frame, so it writes whatever weights
        /// UpdateController or the LipWeightings setter left.
        /// </summary>
        void LateUpdate()
        {
            if (IsFullBlendshapeSupport())
            {
                UpdateLipBlendshapes();
            }
            else
            {
                UpdateVrmProxy();
            }
        }

        private void UpdateLipBlendshapes()
        {
            if (lipShapeTableList != null)
            {
                foreach (var lipShapeTable in lipShapeTableList)
                {
                    // lipShapes is parallel to the mesh's blend shapes, so i is both the table
                    // slot and the blend shape index: for [None, Jaw_Open, None] only index 1 is
                    // written.
                    for (int i = 0; i < lipShapeTable.lipShapes.Length; i++)
                    {
                        LipShape_v2 key = lipShapeTable.lipShapes[i];
                        // The range check drops None and Max, so unmapped blend shapes keep
                        // whatever weight they had.
                        if (key < LipShape_v2.Max && key > LipShape_v2.None && lipWeightings.ContainsKey(key))
                        {
                            lipShapeTable.skinnedMeshRenderer.SetBlendShapeWeight(i, lipWeightings[key]);
                        }
                    }
                }
            }
        }

        void UpdateVrmProxy()
        {
            if (lipWeightings == null)
            {
                return;
            }

            // A missing key counts as zero instead of throwing.
            var jawOpen = lipWeightings.ContainsKey(LipShape_v2.Jaw_Open) ? lipWeightings[LipShape_v2.Jaw_Open] : 0;
            var pout = lipWeightings.ContainsKey(LipShape_v2.Mouth_Pout) ? lipWeightings[LipShape_v2.Mouth_Pout] : 0;
            // Weights are scaled by 0.01 for the proxy, so a Jaw_Open weight of 40 sets preset A
            // to 0.4.
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.A), jawOpen * 0.01f);
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.U), pout * 0.01f);
        }

        public override void Initialize()
        {
            blendShapeProxy = AvatarController.gameObject.GetComponent<VRMBlendShapeProxy>();

            // Every BlendshapeDef starts at zero, so the callback gets a filled dictionary to
            // write into.
            ARkitBlendshapeWeigtings = new Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float>();
            foreach (FacialTrackingBlendshapeHandler.BlendshapeDef blendshapeDef in Enum
                         .GetValues(typeof(FacialTrackingBlendshapeHandler.BlendshapeDef)))
            {
                ARkitBlendshapeWeigtings.Add(blendshapeDef, 0.0f);
            }

            // Every LipShape_v2 value, None included, starts at zero, so the indexer writes in
            // UpdateController and the ContainsKey checks in LateUpdate find existing keys.
            lipWeightings = new Dictionary<LipShape_v2, float>();
            foreach (LipShape_v2 value in Enum.GetValues(typeof(LipShape_v2)))
            {
                lipWeightings.Add(value, 0.0f);
            }
            
            SetupLipShapeTable();
        }

        public override void UpdateController()
        {
            // Remote avatars skip tracking; their lipWeightings change only through the
            // LipWeightings setter.
            if (!AvatarController.IsLocal)
            {
                return;
            }
            // The dictionary is passed by ref, so the callback may update entries in place or
            // replace the dictionary.
            GetARkitFacialTrackingDataCallback.Invoke(ref ARkitBlendshapeWeigtings);

            // update lip weightings
            foreach (var pair in ARkitBlendshapeWeigtings)
            {
                var blendShapeDef = pair.Key;
                var weight = pair.Value;
                var lipShape = AvatarBlendshapeUtils.ARKitToLipShape(blendShapeDef);
                // BlendshapeDefs with no lip counterpart are skipped; if two map to the same lip
                // shape, the one enumerated last wins.
                if (lipShape != LipShape_v2.None)
                {
                    lipWeightings[lipShape] = weight;
                }
            }
        }

        public override void SetIsMute(bool isMute)
        {
            // not implement
        }

        public override void Deinitialize()
        {
            RestoreBlendShapeWeight();
        }

        private bool IsFullBlendshapeSupport()
        {
            return lipShapeTableList != null && lipShapeTableList.Count > 0;
        }

        private void RestoreBlendShapeWeight()
        {
            for (int i = 0; i < lipShapeTableList.Count; i++)
            {
                for (int j = 0; j < lipShapeTableList[i].lipShapes.Length; j++)
                {
                    // Only blend shapes mapped to a lip shape are reset, matching what
                    // UpdateLipBlendshapes writes.
                    if (lipShapeTableList[i].lipShapes[j] != LipShape_v2.None)
                    {
                        lipShapeTableList[i].skinnedMeshRenderer.SetBlendShapeWeight(j, 0);
                    }
                }
            }
        }

        private void SetupLipShapeTable()
        {
            SkinnedMeshRenderer[] skinnedMeshRendererList = AvatarController.GetComponentsInChildren<SkinnedMeshRenderer>();
            // With no renderers the list stays null and LateUpdate uses the VRM proxy.
            if (skinnedMeshRendererList == null || skinnedMeshRendererList.Length == 0)
            {
                return;
            }

            lipShapeTableList = new List<LipShapeTable_v2>();
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRendererList)
            {
                var skinnedMesh = skinnedMeshRenderer.sharedMesh;
                // Meshes without blend shapes get no table.
                if (skinnedMesh == null || skinnedMesh.blendShapeCount <= 0)
                {
                    continue;
                }

                bool isLipShapeFind = false;
                List<LipShape_v2> lipShapes = new List<LipShape_v2>();
                for (int i = 0; i < skinnedMesh.blendShapeCount; i++)
                {
                    LipShape_v2 value = AvatarBlendshapeUtils.BlendshapeNameToLipShape(skinnedMesh.GetBlendShapeName(i));
                    // None is added too, keeping lipShapes index-aligned with the mesh's blend
                    // shapes.
                    lipShapes.Add(value);
                    if (value != LipShape_v2.None)
                    {
                        Debug.Log("[FacialTrackingLipSyncController::SetupLipShapeTable] Find lipShape: " + value.ToString() + " blendShapeName: " + skinnedMesh.GetBlendShapeName(i));
                        isLipShapeFind = true;
                    }
                }

                // Renderers with no mapped name are dropped; if none remain, the list is empty and
                // the proxy path runs.
                if (isLipShapeFind)
                {
                    LipShapeTable_v2 lipShapeTable = new LipShapeTable_v2();
                    lipShapeTable.skinnedMeshRenderer = skinnedMeshRenderer;
                    lipShapeTable.lipShapes = lipShapes.ToArray();
                    lipShapeTableList.Add(lipShapeTable);

                    Debug.Log("[FacialTrackingLipSyncController::SetupLipShapeTable] Add a new lipShapeTable into list for skinnedMesh: " + skinnedMeshRenderer.name + " lipShapeCount: " + lipShapes.Count);
                }
            }
        }
    }
}
