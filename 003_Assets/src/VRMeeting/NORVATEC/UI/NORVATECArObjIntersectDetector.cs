/*
 * Tracks which scene-perception plane colliders overlap this object's trigger and uses them to
 * place UI. OnTriggerEnter adds colliders whose ScenePlaneObject label is in targetLabels,
 * OnTriggerExit removes them, and OnDisable empties the set.
 * CalcUiTransformAlignWithArScenePlaneObjects picks the tracked collider whose bounds lie nearest
 * the UI transform. It returns a surface point, a facing normal and the plane label so a caller
 * can snap UI onto that plane.
 */
using System.Collections.Generic;
using UnityEngine;

using VRMeeting.AR.ScenePerception;

namespace VRMeeting.NORVATEC.UI
{
    public class NORVATECArObjIntersectDetector : MonoBehaviour
    {
        [SerializeField]
        private PlaneLabel[] targetLabels;

        /// <summary>
        /// Keyed by GameObject instance ID, so each plane GameObject is stored at most once.
        /// </summary>
        private Dictionary<long, Collider> intersectedArSceneColliders = new Dictionary<long, Collider>();

        private void OnTriggerEnter(Collider inOther)
        {
            if (null != inOther)
            {
                ScenePlaneObject tmpPlaneObj = inOther.GetComponent<ScenePlaneObject>();
                if (null != tmpPlaneObj)
                {
                    long tmpId = inOther.gameObject.GetInstanceID();
                    // A repeated enter for an already tracked object is ignored, and the label
                    // filter is only checked on first entry.
                    if (!intersectedArSceneColliders.ContainsKey(tmpId))
                    {
                        if (IsInTargetLabels(tmpPlaneObj.ObjectPlaneLabel))
                        {
                            intersectedArSceneColliders.Add(tmpId, inOther);
                            Debug.Log("[NORVATECArObjIntersectDetector][OnTriggerEnter] Add plane obj : " + tmpId);
                        }
                    }
                }        
            }
        }

        private void OnTriggerExit(Collider inOther)
        {
            if (null != inOther)
            {
                long tmpId = inOther.gameObject.GetInstanceID();
                if (intersectedArSceneColliders.ContainsKey(tmpId))
                {
                    intersectedArSceneColliders.Remove(tmpId);
                    Debug.Log("[NORVATECArObjIntersectDetector][OnTriggerEnter] Remove plane obj : " + tmpId);
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy, so later trigger events change what the
        /// caller holds.
        /// </summary>
        public Dictionary<long, Collider> GetIntersectedArSceneColliders()
        {
            return intersectedArSceneColliders;
        }

        private bool IsInTargetLabels(PlaneLabel inLabel)
        {
            // With no labels configured, every plane is rejected and the detector never tracks
            // anything.
            if (null == targetLabels)
            {
                return false;
            }
            for (int i = 0; i < targetLabels.Length; ++i)
            {
                if (targetLabels[i] == inLabel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clearing on disable means a re-enabled detector starts empty and refills only through
        /// new trigger enters.
        /// </summary>
        private void OnDisable()
        {
            intersectedArSceneColliders.Clear();
        }

        public bool CalcUiTransformAlignWithArScenePlaneObjects(Vector3 inUserPos, Transform inUiTrans, out Vector3 outClosestPoint, out Vector3 outPlaneNormal, out PlaneLabel outPlaneLabel)
        {
            // Every out value gets a neutral default on failure: zero vectors and
            // PlaneLabel.Unknown.
            if (intersectedArSceneColliders.Count < 1)
            {
                outClosestPoint = Vector3.zero;
                outPlaneNormal = Vector3.zero;
                outPlaneLabel = PlaneLabel.Unknown;
                return false;
            }

            // Only colliders whose bounds lie within 10000 units can be picked. If none qualify,
            // the ID stays 0 and the lookup below returns false.
            float tmpClosestPointDist = 10000f;
            long tmpClosestPointId = 0;
            Vector3 tmpClosestPoint = Vector3.zero;
            foreach (KeyValuePair<long, Collider> kvp in intersectedArSceneColliders)
            {
                if (null != kvp.Value)
                {
                    // ClosestPointOnBounds uses the axis-aligned bounds and returns the UI
                    // position itself when it is inside them, which gives a distance of 0. That
                    // inside case is refined further down.
                    Vector3 tmpObjClosestPtToUiPos = kvp.Value.ClosestPointOnBounds(inUiTrans.position);
                    float tmpDist = Vector3.Magnitude(inUiTrans.position - tmpObjClosestPtToUiPos);
                    if (tmpDist < tmpClosestPointDist)
                    {
                        tmpClosestPointDist = tmpDist;
                        tmpClosestPointId = kvp.Key;
                        tmpClosestPoint = tmpObjClosestPtToUiPos;
                    }
                }
            }

            if (!intersectedArSceneColliders.ContainsKey(tmpClosestPointId) || null == intersectedArSceneColliders[tmpClosestPointId])
            {
                outClosestPoint = Vector3.zero;
                outPlaneNormal = Vector3.zero;
                outPlaneLabel = PlaneLabel.Unknown;
                return false;
            }

            // This is the fallback normal when the collider has no ScenePlaneObject. Otherwise it
            // is replaced by the plane's negated forward axis.
            Vector3 tmpPlaneNormal = intersectedArSceneColliders[tmpClosestPointId].transform.forward;
            outPlaneLabel = PlaneLabel.Unknown;
            ScenePlaneObject tmpPlaneObj = intersectedArSceneColliders[tmpClosestPointId].gameObject.GetComponent<ScenePlaneObject>();
            if (null != tmpPlaneObj)
            {
                outPlaneLabel = tmpPlaneObj.ObjectPlaneLabel;
                switch (tmpPlaneObj.ObjectPlaneLabel)
                {
                    case PlaneLabel.Floor:
                    case PlaneLabel.Desk:
                    tmpPlaneNormal = - tmpPlaneObj.transform.forward;
                    break;

                    default:
                    tmpPlaneNormal = - tmpPlaneObj.transform.forward;
                    break;
                }
            }
            Debug.Log("[NORVATECArObjIntersectDetector][CalcUiTransformAlignWithArScenePlaneObjects] closest go id : " + tmpClosestPointId + ", point : " + tmpClosestPoint);

            // Ref : https://answers.unity.com/questions/873163/point-is-inside-any-collider.html
            Collider tmpTargetArObjCollider = intersectedArSceneColliders[tmpClosestPointId];
            // Inside the bounds, the closest point equals the UI position, so a real surface point
            // is found by raycasting instead.
            if (tmpTargetArObjCollider.bounds.Contains(inUiTrans.position))
            {                
                RaycastHit tmpRcHit = new RaycastHit();
                // The ray starts outside the plane, offset along the normal by 1 plus the bounds
                // depth. It points back along -normal, and only this collider is tested.
                Ray tmpRcRay = new Ray(inUiTrans.position + tmpPlaneNormal * (1f + tmpTargetArObjCollider.bounds.size.z), -tmpPlaneNormal);
                if (tmpTargetArObjCollider.Raycast(tmpRcRay, out tmpRcHit, tmpTargetArObjCollider.bounds.size.z * 10f))
                {
                    // If the ray misses, the earlier bounds point is kept.
                    tmpClosestPoint = tmpRcHit.point;
                    Debug.Log("[NORVATECArObjIntersectDetector][CalcUiTransformAlignWithArScenePlaneObjects] UI position inside the collider, re-calc to tempClosestPoint : " + tmpClosestPoint);
                }
            }

            outClosestPoint = tmpClosestPoint;
            outPlaneNormal = tmpPlaneNormal;
            return true;
        }
    }
}
