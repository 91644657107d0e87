/*
 * Rotates the current interaction object while the reference button is held, turning controller
 * motion into an angle about an axis. EnterState builds a plane through the object that faces the
 * headset camera and records the first point where the controller meets it. Each UpdateState
 * treats the new and previous hit points as arms from the object's centre and rotates by the angle
 * between them. Releasing the button or losing the object fires the matching callback instead of
 * rotating.
 */
using CommonComponent;
using UnityEngine;

namespace ModelInteraction
{
    public class GeneralRotateHandler : GeneralModelInteractionBase
    {

        Vector3 previousArmVector;
        Vector3 currentArmVector;
        /// <summary>
        /// Hit points closer than this to the object's centre are skipped for the frame. The
        /// previous point and arm stay unchanged, so the next valid frame measures from them.
        /// </summary>
        private float minArmLength = 0.1f;

        public override void EnterState()
        {
            currentInteractionObject = interactionGameObject;

            if (currentInteractionObject == null)
            {
                if (OnInteractionObjectNullCallback != null) OnInteractionObjectNullCallback();
                return;
            }

            CreateInteractionPlane();
            CreateReferenceAxis();

            // This assignment is replaced at once by the plane hit point on the next line.
            previousPos = currentInteractionObject.transform.position;
            previousPos = GetIntersectPoint();
            previousArmVector = previousPos - planePos;

            if (onStartInteractionCallback != null) onStartInteractionCallback(currentInteractionObject);
        }

        public override void ExitState()
        {
            if (onStopInteractionCallback != null) onStopInteractionCallback(currentInteractionObject);
        }

        public override void UpdateState()
        {
            if (currentInteractionObject == null)
            {
                if (OnInteractionObjectNullCallback != null) OnInteractionObjectNullCallback();
                return;
            }

            if (VRSystem.instance.Input.GetPress(referenceButton, referenceHand))
            {
                currentPos = GetIntersectPoint();
                currentArmVector = currentPos - planePos;
                if (currentArmVector.magnitude < minArmLength)
                {
                    return;
                }


                Vector3 lineVector = currentPos - previousPos;
                Vector3 rotateAxis = referenceAxis;
                Vector3 controllerVector = referenceController.TrackedPosition - currentPos;

                // The sign of this triple product tells which way the point moved around the
                // centre as seen from the controller. Vector3.Angle only returns 0 to 180, so the
                // sign must be applied separately.
                float dirVal = Vector3.Dot(Vector3.Cross(currentArmVector, lineVector), controllerVector);

                float angle = Vector3.Angle(currentArmVector, previousArmVector);
                if (dirVal < 0) angle *= -1;

                // For the all-axis handle, the axis lies in the plane and is perpendicular to the
                // drag direction, so the object rolls the way the point moved.
                if (interactionAxis == GeneralInteractionAxis.All)
                {
                    rotateAxis = Vector3.Cross(lineVector, interactionPlane.normal);
                }

                // A second sign flip applies when the rotation axis points away from the
                // controller.
                if (Vector3.Dot(controllerVector, rotateAxis) < 0) angle *= -1;

                currentInteractionObject.transform.Rotate(rotateAxis, angle, Space.World);

                previousPos = currentPos;
                previousArmVector = currentArmVector;
            }
            else
            {
                if (OnButtonReleaseCallback != null) OnButtonReleaseCallback();
                return;
            }
        }

        protected override void CreateInteractionPlane()
        {
            // The plane passes through the object, with its normal pointing toward the headset
            // camera.
            planePos = currentInteractionObject.transform.position;
            Vector3 holderToHead = Vector3.zero;

            holderToHead = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - planePos;

            interactionPlane.SetNormalAndPosition(holderToHead, planePos);
        }
    }
}
