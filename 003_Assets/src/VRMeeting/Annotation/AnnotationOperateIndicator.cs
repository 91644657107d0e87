/*
 * Moves an indicator to a remote user's left or right controller pose each frame and draws a laser
 * line from it toward annotation menus. AttachedUserId must be set before anything moves; until
 * then Update returns early. Update takes the matching controller's pose from the multiplayer
 * avatar manager, applies offsetPosition along the controller's own axes, then calls
 * UpdateLaserRay. UpdateLaserRay casts forward against the "UI" layer and ends the line at the
 * first hit belonging to an annotation menu. Awake caches the transform and puts the line in world
 * space, so the world positions written into it line up.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.Tool.Annotation;

namespace VRMeeting.Annotation
{
    public class AnnotationOperateIndicator : MonoBehaviour
    {
        [SerializeField]
        private Hand hand;
        [SerializeField]
        private Vector3 offsetPosition;
        [SerializeField]
        private GameObject startPointEffect;
        [SerializeField]
        private GameObject endPointEffect;
        [SerializeField]
        private LineRenderer laserLine;

        private Transform cachedTransform;

        public string AttachedUserId;

        /// <summary>
        /// Filled by GetOtherPlayerPose every frame; only the controller that matches hand is used,
        /// and the rig and head data are ignored here.
        /// </summary>
        private TransformData rigData, hmdData, leftControllerData, rightControllerData;

        public Hand HandId
        {
            get
            {
                return this.hand;
            }
        }

        private void Awake()
        {
            this.cachedTransform = this.transform;
            this.laserLine.useWorldSpace = true;
        }

        private void Update()
        {
            // An empty id means no user has been assigned, so neither the pose nor the laser is
            // updated.
            if (string.IsNullOrEmpty(AttachedUserId))
            {
                return;
            }

            // If the lookup fails, the indicator keeps its last pose, but the laser is still
            // redrawn from it below.
            if (VRMeetingMultiplayerAvatarManager.instance.GetOtherPlayerPose(AttachedUserId, out rigData, out hmdData, out leftControllerData, out rightControllerData))
            {
                if(hand == Hand.LEFT &&
                    null != leftControllerData)
                {
                    // The hand check also requires that controller's data to be non-null; if it is
                    // null the pose is left unchanged.
                    this.cachedTransform.position = leftControllerData.position;
                    this.cachedTransform.rotation = leftControllerData.rotation;

                    // offset the position
                    this.cachedTransform.position += this.transform.TransformDirection(offsetPosition);
                }
                else if(hand == Hand.RIGHT &&
                    null != rightControllerData)
                {
                    this.cachedTransform.position = rightControllerData.position;
                    this.cachedTransform.rotation = rightControllerData.rotation;

                    // offset the position
                    this.cachedTransform.position += this.cachedTransform.TransformDirection(offsetPosition);
                }
            }

            UpdateLaserRay();
        }

        private string[] draggableUiLayerName = { "UI" };
        /// <summary>
        /// Reused buffer of five hits; hits beyond five are not reported to the loop below.
        /// </summary>
        private RaycastHit[] hitResults = new RaycastHit[5];

        private void UpdateLaserRay()
        {
            const float c_MaxDistance = 1000.0f;
            Ray r = new Ray(this.transform.position, this.transform.forward);

            PDSNewAnnotationMenuController hittedAnnotation = null;
            int resultNum = 0;

            int hits = Physics.RaycastNonAlloc(r, hitResults, c_MaxDistance, LayerMask.GetMask(draggableUiLayerName));
            if (hits > 0)
            {
                // Keeps the loop index inside the buffer.
                if (hits > hitResults.Length)
                    hits = hitResults.Length;

                for (int i = 0; i < hits; ++i)
                {
                    // GetComponentInParent also checks the collider's ancestors, so a hit on any
                    // child of an annotation menu counts; the first such hit in buffer order is
                    // used.
                    hittedAnnotation = hitResults[i].collider.gameObject.GetComponentInParent<PDSNewAnnotationMenuController>();
                    if (hittedAnnotation != null)
                    {
                        resultNum = i;
                        break;
                    }
                }
            }

            // The start effect and the first line point always follow the indicator.
            startPointEffect.transform.position = this.transform.position;
            this.laserLine.SetPosition(0, this.transform.position);

            // When no annotation is hit, the end effect and the second line point keep their
            // previous positions.
            if (hittedAnnotation != null)
            {
                endPointEffect.transform.position = hitResults[resultNum].point;
                this.laserLine.SetPosition(1, hitResults[resultNum].point);
            }
        }
    }
}
