/*
 * Each frame, publishes where the left and right hands point as the global shader vectors
 * _TargetPosL and _TargetPosR. Controller objects, their LaserPointerControl and the hand-tracking
 * ObjectSelector components are looked up lazily. Each lookup is retried every frame until found,
 * so those systems may start after this component. For each side, a laser pointer, when found,
 * takes precedence over the hand-tracking hit point.
 */
using UnityEngine;
using CommonComponent;
using CommonComponent.HandTracking;

namespace VRMeeting.Gizmo3D
{
    public class ControllerShaderManager : MonoBehaviour
    {
        private GameObject leftHand;
        private GameObject rightHand;

        private LaserPointerControl leftLaserPointerControl;
        private LaserPointerControl rightLaserPointerControl;

        private ObjectSelector leftHandObjectSelector;
        private ObjectSelector rightHandObjectSelector;

        /// <summary>
        /// Last published point per hand. It keeps its previous value, starting at the origin,
        /// while neither source is found, so shaders see a stale or zero position.
        /// </summary>
        private Vector3 leftHandPos = Vector3.zero;
        private Vector3 rightHandPos = Vector3.zero;
        // Update is called once per frame
        void Update()
        {
            if (null != VRSystem.instance && null != VRSystem.instance.LeftControllerManager)
            {
                // Fetched again whenever the cached object is missing or destroyed, since Unity's
                // null comparison treats destroyed objects as null.
                if (null == this.leftHand)
                {
                    this.leftHand = VRSystem.instance.LeftControllerManager.ControllerObj;
                }
                if (null == this.leftLaserPointerControl && null != this.leftHand)
                {
                    this.leftLaserPointerControl = this.leftHand.GetComponentInChildren<LaserPointerControl>();
                }
            }

            if (null != HandTrackingSystem.instance && null != HandTrackingSystem.instance.LeftHandManager)
            {
                if (null == this.leftHandObjectSelector)
                {
                    this.leftHandObjectSelector = HandTrackingSystem.instance.LeftHandManager.GetComponentInChildren<ObjectSelector>();
                }
            }

            if (null != VRSystem.instance && null != VRSystem.instance.RightControllerManager)
            {
                if (null == this.rightHand)
                {
                    this.rightHand = VRSystem.instance.RightControllerManager.ControllerObj;
                }
                if (null == this.rightLaserPointerControl && null != this.rightHand)
                {
                    this.rightLaserPointerControl = this.rightHand.GetComponentInChildren<LaserPointerControl>();
                }
            }

            if (null != HandTrackingSystem.instance && null != HandTrackingSystem.instance.RightHandManager)
            {
                if (null == this.rightHandObjectSelector)
                {
                    this.rightHandObjectSelector = HandTrackingSystem.instance.RightHandManager.GetComponentInChildren<ObjectSelector>();
                }
            }

            // With both sources found, the controller's PointedPosition is used and the selector's
            // HitPoint is ignored.
            if (null != this.leftLaserPointerControl)
            {
                this.leftHandPos = this.leftLaserPointerControl.PointedPosition;
            }
            else if (null != this.leftHandObjectSelector)
            {
                this.leftHandPos = this.leftHandObjectSelector.HitPoint;
            }

            if (null != this.rightLaserPointerControl)
            {
                this.rightHandPos = this.rightLaserPointerControl.PointedPosition;
            }
            else if (null != this.rightHandObjectSelector)
            {
                this.rightHandPos = this.rightHandObjectSelector.HitPoint;
            }

            // Global properties reach every shader that declares these names, so no per-material
            // assignment is needed.
            Shader.SetGlobalVector("_TargetPosL", this.leftHandPos);
            Shader.SetGlobalVector("_TargetPosR", this.rightHandPos);
        }
    }
}
