/*
 * Drives an avatar's head rotation and eye blend shapes from face-tracking input. For the local
 * avatar, UpdateController pulls blendshape weights and face-mesh vertices through the two
 * callbacks and copies each weight that maps to an EyeShape_v2 into eyeWeightings. LateUpdate then
 * builds a head orientation from the stored vertices, smooths it over the last three frames and
 * records it in headLocalRotation. For other avatars, LateUpdate applies whatever
 * headLocalRotation was set through the property. Eye weights go either to mesh blend shapes found
 * by SetupEyeShapeTable or, when none were found, to the VRM blink presets; Initialize must run
 * first, since it fills the dictionaries and finds the head bone.
 */
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using VRM;
using ViveSR.anipal.Eye;

namespace VRAvatar
{
    public class FacialTrackingEyeTrackingController : BaseEyeTrackingController
    {
        /// <summary>
        /// Invoked by UpdateController with the weight dictionary passed by ref, so the callback
        /// may fill it in place or swap in another one; it must be set before UpdateController runs
        /// for a local avatar.
        /// </summary>
        public GetARkitFacialTrackingDataCallback<Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float>> GetARkitFacialTrackingDataCallback { get; set; }
        /// <summary>
        /// Returns the vertex array read by AdjustHeadRotation; a null result skips that frame's
        /// head solve, and the array needs at least 398 entries for the indices used there.
        /// </summary>
        public GetFaceMeshVerticesDataCallback GetFaceMeshVerticesDataCallback { get; set; }
        private VRMBlendShapeProxy blendShapeProxy;
        /// <summary>
        /// One table per skinned mesh with at least one recognised eye blend shape; stays null when
        /// the avatar has no skinned mesh renderers.
        /// </summary>
        private List<EyeShapeTable_v2> eyeShapeTableList;
        private Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float> ARkitBlendshapeWeigtings;
        /// <summary>
        /// Pre-filled with 0 for every EyeShape_v2 value in Initialize, so later indexer reads and
        /// writes always find their key.
        /// </summary>
        private Dictionary<EyeShape_v2, float> eyeWeightings;

        /// <summary>
        /// Up to three clamped Euler angles and their running sum, together giving the moving
        /// average in AdjustHeadRotation.
        /// </summary>
        private Queue<Vector3> headRotQueue = new Queue<Vector3>();
        private Vector3 sumHeadRot = Vector3.zero;

        private Quaternion headLocalRotation;

        /// <summary>
        /// World-space head axes from the last face-mesh solve, kept between frames so OnDrawGizmos
        /// can draw them.
        /// </summary>
        private Vector3 upVector = Vector3.up;
        private Vector3 rightVector = Vector3.right;
        private Vector3 forwardVector = Vector3.forward;
        private Vector3[] faceMeshVertices;

        /// <summary>
        /// Per-axis limits in degrees, applied after the local Euler angles are wrapped into
        /// -180..180.
        /// </summary>
        private const float HeadRotMaxX = 50f;
        private const float HeadRotMinX = -30f;
        private const float HeadRotMaxY = 40f;
        private const float HeadRotMinY = -40f;
        private const float HeadRotMaxZ = 40f;
        private const float HeadRotMinZ = -40f;

        /// <summary>
        /// When true the head looks along the negated forward vector; Awake sets it false.
        /// </summary>
        private bool inverseHeadForward;

        private Transform headBone;

        public Dictionary<EyeShape_v2, float> EyeWeightings
        {
            get => eyeWeightings;
            set => eyeWeightings = value;
        }

        /// <summary>
        /// The getter reports identity until a head bone is found. The setter ignores writes for a
        /// local avatar or when there is no avatar controller, so the locally solved rotation is
        /// never overwritten from outside.
        /// </summary>
        public Quaternion HeadLocalRotation
        {
            get
            {
                if (headBone == null)
                {
                    return Quaternion.identity;
                }
                return headLocalRotation;
            }
            set
            {
                VRAvatarController vrmAvatarController = AvatarController;
                if (vrmAvatarController == null || vrmAvatarController.IsLocal)
                {
                    return;
                }
                headLocalRotation = value;
            }
        }

        private void Awake()
        {
            inverseHeadForward = false;
        }

        /// <summary>
        /// Runs after animation each frame, so the head rotation and blend shape weights written
        /// here replace the animated pose.
        /// </summary>
        private void LateUpdate()
        {
            VRAvatarController vrmAvatarController = AvatarController;
            if (vrmAvatarController != null && vrmAvatarController.IsLocal)
            {
                AdjustHeadRotation();
            }
            else if (headBone != null)
            {
                headBone.localRotation = headLocalRotation;
            }

            // Meshes with recognised eye blend shapes get every eye weight; otherwise only the two
            // VRM blink presets are driven.
            if (IsFullBlendshapeSupport())
            {
                UpdateEyeBlendshapes();
            }
            else
            {
                UpdateVrmProxy();
            }
        }

        private void OnDrawGizmos()
        {
            if (headBone == null)
            {
                return;
            }

            Gizmos.color = Color.green;
            Gizmos.DrawLine(headBone.position, headBone.position + upVector);

            Gizmos.color = Color.red;
            Gizmos.DrawLine(headBone.position, headBone.position + rightVector);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(headBone.position, headBone.position + forwardVector);
        }

        /// <summary>
        /// A table holds one EyeShape_v2 per blend shape of its mesh, so array position i is also
        /// the blend shape index; entries outside 0..Max-1 or absent from eyeWeightings are
        /// skipped.
        /// </summary>
        private void UpdateEyeBlendshapes()
        {
            if (eyeShapeTableList == null)
            {
                return;
            }

            foreach (var eyeShapeTable in eyeShapeTableList)
            {
                for (int i = 0; i < eyeShapeTable.eyeShapes.Length; i++)
                {
                    var eyeShape = eyeShapeTable.eyeShapes[i];
                    if (eyeShape >= 0 && eyeShape <= EyeShape_v2.Max - 1 && eyeWeightings.ContainsKey(eyeShape))
                    {
                        eyeShapeTable.skinnedMeshRenderer.SetBlendShapeWeight(i, eyeWeightings[eyeShape]);

                    }
                }
            }
        }

        /// <summary>
        /// Fallback path: only the left and right blink weights are used, missing ones count as 0.
        /// </summary>
        private void UpdateVrmProxy()
        {
            if (eyeWeightings == null)
            {
                return;
            }

            var eyeLeftBlink = eyeWeightings.ContainsKey(EyeShape_v2.Eye_Left_Blink) ? eyeWeightings[EyeShape_v2.Eye_Left_Blink] : 0f;
            var eyeRightBlink = eyeWeightings.ContainsKey(EyeShape_v2.Eye_Right_Blink) ? eyeWeightings[EyeShape_v2.Eye_Right_Blink] : 0f;

            // HeadRotMaxX supplies the pivot 50 here: the weight is stretched around it by 5/3 and
            // clamped, so 50 stays 50, 80 gives 50 + 30 * 5/3 = 100 and 20 gives 0.
            eyeLeftBlink = Mathf.Clamp(HeadRotMaxX + (eyeLeftBlink - HeadRotMaxX) * 5f / 3f, 0f, 100f);
            eyeRightBlink = Mathf.Clamp(HeadRotMaxX + (eyeRightBlink - HeadRotMaxX) * 5f / 3f, 0f, 100f);

            // The proxy takes 0..1, so the 0..100 weight is scaled by 0.01.
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_L), eyeLeftBlink * 0.01f);
            blendShapeProxy.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_R), eyeRightBlink * 0.01f);
        }

        /// <summary>
        /// Caches the head bone and VRM proxy, creates zeroed weight dictionaries covering every
        /// enum value, then scans the avatar's meshes for eye blend shapes.
        /// </summary>
        public override void Initialize()
        {
            headBone = AvatarController.Animator.GetBoneTransform(HumanBodyBones.Head);

            blendShapeProxy = AvatarController.gameObject.GetComponent<VRMBlendShapeProxy>();

            ARkitBlendshapeWeigtings = new Dictionary<FacialTrackingBlendshapeHandler.BlendshapeDef, float>();
            foreach (FacialTrackingBlendshapeHandler.BlendshapeDef blendshapeDef in Enum.GetValues(typeof(FacialTrackingBlendshapeHandler.BlendshapeDef)))
            {
                ARkitBlendshapeWeigtings.Add(blendshapeDef, 0f);
            }

            eyeWeightings = new Dictionary<EyeShape_v2, float>();
            foreach (EyeShape_v2 eyeShapeType in Enum.GetValues(typeof(EyeShape_v2)))
            {
                eyeWeightings.Add(eyeShapeType, 0f);
            }

            SetupEyeShapeTable();
        }

        /// <summary>
        /// Only the local avatar reads tracking data. Each source shape whose ARKitToEyeShape
        /// mapping is not None overwrites that eye weight; if several map to the same eye shape,
        /// the one enumerated last wins.
        /// </summary>
        public override void UpdateController()
        {
            if (!AvatarController.IsLocal)
            {
                return;
            }

            GetARkitFacialTrackingDataCallback(ref ARkitBlendshapeWeigtings);
            // Stored for AdjustHeadRotation, which consumes it in LateUpdate.
            faceMeshVertices = GetFaceMeshVerticesDataCallback();

            foreach (KeyValuePair<FacialTrackingBlendshapeHandler.BlendshapeDef, float> blendshapeKVP in ARkitBlendshapeWeigtings)
            {
                var blendshape = blendshapeKVP.Key;
                var weight = blendshapeKVP.Value;

                var eyeShape = AvatarBlendshapeUtils.ARKitToEyeShape(blendshape);
                if (eyeShape != EyeShape_v2.None)
                {
                    eyeWeightings[eyeShape] = weight;
                }
            }
        }

        /// <summary>
        /// Zeroes every recognised eye blend shape; values already pushed to the VRM proxy are left
        /// as they are.
        /// </summary>
        public override void Deinitialize()
        {
            RestoreBlendShapeWeight();
        }

        private bool IsFullBlendshapeSupport()
        {
            return eyeShapeTableList != null && eyeShapeTableList.Count > 0;
        }

        /// <summary>
        /// Sets weights to 0, not back to any earlier value, and touches only blend shapes that
        /// mapped to an eye shape.
        /// </summary>
        private void RestoreBlendShapeWeight()
        {
            if (eyeShapeTableList == null)
            {
                return;
            }

            for (int i = 0; i < eyeShapeTableList.Count; i++)
            {
                for (int j = 0; j < eyeShapeTableList[i].eyeShapes.Length; j++)
                {
                    if (eyeShapeTableList[i].eyeShapes[j] != EyeShape_v2.None)
                    {
                        eyeShapeTableList[i].skinnedMeshRenderer.SetBlendShapeWeight(j, 0);
                    }
                }
            }
        }

        /// <summary>
        /// For each skinned mesh under the avatar, maps every blend shape name through
        /// BlendshapeNameToEyeShape, None included, so table index matches blend shape index. A
        /// mesh gets a table only if at least one name matched. Renderers present but none matching
        /// leave an empty list, which, like null, sends LateUpdate down the VRM path.
        /// </summary>
        private void SetupEyeShapeTable()
        {
            var skinnedMeshRendererArray = AvatarController.GetComponentsInChildren<SkinnedMeshRenderer>();
            if (skinnedMeshRendererArray == null || skinnedMeshRendererArray.Length == 0)
            {
                return;
            }

            eyeShapeTableList = new List<EyeShapeTable_v2>();
            foreach (var skinnedMeshRenderer in skinnedMeshRendererArray)
            {
                var mesh = skinnedMeshRenderer.sharedMesh;
                if (mesh == null || mesh.blendShapeCount <= 0)
                {
                    continue;
                }

                var isFound = false;
                var eyeShapes = new List<EyeShape_v2>();
                for (int i = 0; i < mesh.blendShapeCount; i++)
                {
                    var blendShapeName = mesh.GetBlendShapeName(i);
                    var eyeShape = AvatarBlendshapeUtils.BlendshapeNameToEyeShape(blendShapeName);
                    eyeShapes.Add(eyeShape);

                    if (eyeShape != EyeShape_v2.None)
                    {
                        Debug.Log("[FacialTrackingEyeTrackingController::SetupEyeShapeTable] Find eyeShape: " + eyeShape + " blendShapeName: " + mesh.GetBlendShapeName(i));
                        isFound = true;
                    }
                }

                if (isFound)
                {
                    var eyeShapeTable = new EyeShapeTable_v2
                    {
                        skinnedMeshRenderer = skinnedMeshRenderer,
                        eyeShapes = eyeShapes.ToArray()
                    };
                    eyeShapeTableList.Add(eyeShapeTable);
                    Debug.Log("[FacialTrackingEyeTrackingController::SetupEyeShapeTable] Add a new eyeShapeTable into list for skinnedMesh: " + skinnedMeshRenderer.name + " eyeShapeCount: " + eyeShapes.Count);
                }
            }
        }

        /// <summary>
        /// Builds a head frame from fixed face-mesh vertices: right from the difference of two
        /// averaged three-vertex groups, up from two other groups, each with Z negated and then
        /// rotated by this object's rotation into world space.
        /// </summary>
        private void AdjustHeadRotation()
        {
            if (faceMeshVertices == null)
            {
                return;
            }

            var rightEyeLook1 = faceMeshVertices[127];
            var leftEyeLook1 = faceMeshVertices[356];

            var rightEyeLook2 = faceMeshVertices[93];
            var leftEyeLook2 = faceMeshVertices[323];

            var rightEyeLook3 = faceMeshVertices[172];
            var leftEyeLook3 = faceMeshVertices[397];

            var rightPoint = (rightEyeLook1 + rightEyeLook2 + rightEyeLook3) / 3f;
            var leftPoint = (leftEyeLook1 + leftEyeLook2 + leftEyeLook3) / 3f;

            rightVector = (rightPoint - leftPoint).normalized;
            rightVector.z = -rightVector.z;
            rightVector = transform.rotation * rightVector;

            var point1 = faceMeshVertices[10];
            var point2 = faceMeshVertices[151];
            var point3 = faceMeshVertices[9];
            var point4 = faceMeshVertices[8];
            var point5 = faceMeshVertices[168];
            var point6 = faceMeshVertices[6];

            var topPoint = (point1 + point2 + point3) / 3f;
            var bottomPoint = (point4 + point5 + point6) / 3f;

            upVector = (topPoint - bottomPoint).normalized;
            upVector.z = -upVector.z;
            // Up is tilted by -10 degrees about X before the world rotation is applied.
            upVector = Quaternion.Euler(-10f, 0, 0) * upVector;
            upVector = transform.rotation * upVector;

            // Right and up are unit length but not necessarily perpendicular, so the cross product
            // is renormalized; for ideal axes (1,0,0) and (0,1,0) it gives (0,0,1).
            forwardVector = Vector3.Cross(rightVector, upVector).normalized;
            
            if (inverseHeadForward)
            {
                headBone.LookAt(headBone.position - forwardVector, upVector);
            }
            else
            {
                headBone.LookAt(headBone.position + forwardVector, upVector);
            }

            // localEulerAngles come back in 0..360, so each axis is wrapped first: an x of 350
            // becomes -10 and passes the clamp, whereas unwrapped it would clamp to 50.
            var currentLocalEuler = headBone.localEulerAngles;
            currentLocalEuler.x = currentLocalEuler.x > 180f ? currentLocalEuler.x - 360f : (currentLocalEuler.x < -180f ? currentLocalEuler.x + 360f : currentLocalEuler.x);
            currentLocalEuler.y = currentLocalEuler.y > 180f ? currentLocalEuler.y - 360f : (currentLocalEuler.y < -180f ? currentLocalEuler.y + 360f : currentLocalEuler.y);
            currentLocalEuler.z = currentLocalEuler.z > 180f ? currentLocalEuler.z - 360f : (currentLocalEuler.z < -180f ? currentLocalEuler.z + 360f : currentLocalEuler.z);

            currentLocalEuler.x = Mathf.Clamp(currentLocalEuler.x, HeadRotMinX, HeadRotMaxX);
            currentLocalEuler.y = Mathf.Clamp(currentLocalEuler.y, HeadRotMinY, HeadRotMaxY);
            currentLocalEuler.z = Mathf.Clamp(currentLocalEuler.z, HeadRotMinZ, HeadRotMaxZ);

            // The running sum avoids re-adding the queue each frame; clamped values lie within
            // -40..50, so averaging never crosses a wrap. Example: x values 0, 6 and 9 give an
            // applied x of 5.
            headRotQueue.Enqueue(currentLocalEuler);
            sumHeadRot += currentLocalEuler;

            if (headRotQueue.Count > 3)
            {
                var dequeueValue = headRotQueue.Dequeue();
                sumHeadRot -= dequeueValue;
            }

            // The count is at least 1 here because a value was just enqueued.
            var averageHeadRot = sumHeadRot / headRotQueue.Count;
            headBone.localRotation = Quaternion.Euler(averageHeadRot);

            // Saved so the HeadLocalRotation getter reports the smoothed result.
            headLocalRotation = headBone.localRotation;
        }
    }
}
