/*
 * Shared base for dragging a model along one of its own local axes with a controller pointer.
 * CreateReferenceAxis picks the world direction of the chosen local axis, and
 * CreateInteractionPlane builds a plane through the object's position that contains that axis and
 * faces the headset as squarely as possible. GetIntersectPoint then casts the pointer holder's
 * forward ray onto that plane each time it is called. Callers set InteractionAxis and
 * ReferenceController before building the plane, and keep previousPos current, because it is the
 * fallback whenever no hit can be found.
 */
using UnityEngine;
using CommonComponent;
using System;

namespace ModelInteraction
{
    public abstract class GeneralModelInteractionBase : ModelInteractionBase
    {
        protected GeneralInteractionAxis interactionAxis;
        protected ButtonId referenceButton;
        protected IControllerManager referenceController;
        protected Plane interactionPlane;
        protected Vector3 planePos;
        protected Vector3 referenceAxis;
        /// <summary>
        /// Last known hit point; GetIntersectPoint returns it when the pointer is missing or the
        /// ray misses the plane.
        /// </summary>
        protected Vector3 previousPos;
        protected Vector3 currentPos;
        protected Action onButtonReleaseCallback;
        protected Hand referenceHand;

        public Action OnButtonReleaseCallback { get => onButtonReleaseCallback; set => onButtonReleaseCallback = value; }
        public GeneralInteractionAxis InteractionAxis { get => interactionAxis; set => interactionAxis = value; }
        public ButtonId ReferenceButton { get => referenceButton; set => referenceButton = value; }
        public Hand ReferenceHand { get => referenceHand; set => referenceHand = value; }
        public IControllerManager ReferenceController { get => referenceController; set => referenceController = value; }

        /// <summary>
        /// The plane passes through the object's current position; unknown axis values fall through
        /// to Y, matching CreateReferenceAxis.
        /// </summary>
        protected virtual void CreateInteractionPlane()
        {
            planePos = currentInteractionObject.transform.position;
            Vector3 planeNormal = Vector3.zero;
            switch (interactionAxis)
            {
                case GeneralInteractionAxis.Z:
                    planeNormal = GetPlaneNormal(currentInteractionObject.transform.forward, currentInteractionObject.transform.up, currentInteractionObject.transform.right);
                    break;
                case GeneralInteractionAxis.X:
                    planeNormal = GetPlaneNormal(currentInteractionObject.transform.right, currentInteractionObject.transform.up, currentInteractionObject.transform.forward);
                    break;
                case GeneralInteractionAxis.Y:
                default:
                    planeNormal = GetPlaneNormal(currentInteractionObject.transform.up, currentInteractionObject.transform.right, currentInteractionObject.transform.forward);
                    break;
            }
            // interactionPlane is a mutable struct field, so this call updates the stored plane in
            // place.
            interactionPlane.SetNormalAndPosition(planeNormal, planePos);
        }

        protected virtual void CreateReferenceAxis()
        {
            switch (interactionAxis)
            {
                case GeneralInteractionAxis.Z:
                    referenceAxis = currentInteractionObject.transform.forward;
                    break;
                case GeneralInteractionAxis.X:
                    referenceAxis = currentInteractionObject.transform.right;
                    break;
                case GeneralInteractionAxis.Y:
                default:
                    referenceAxis = currentInteractionObject.transform.up;
                    break;
            }
        }

        /// <summary>
        /// Each candidate crossed with mainAxis gives a normal perpendicular to that axis, so the
        /// chosen plane always contains the axis. A normal pointing away from the headset is
        /// flipped, and the candidate closest in angle to the object-to-headset direction wins. For
        /// example, with Y as mainAxis and the headset straight in front of the object, up×right is
        /// back (180°, flipped to forward, 0°) and up×forward is right (90°), so the result is
        /// forward. With no candidates the result stays zero; on a tie the earlier candidate is
        /// kept.
        /// </summary>
        protected Vector3 GetPlaneNormal(Vector3 mainAxis, params Vector3[] vectors)
        {
            Vector3 planeNormal = Vector3.zero;
            Vector3 normal = Vector3.zero;
            Vector3 refVec = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - currentInteractionObject.transform.position;
            float plusAngle = 0.0f;
            float minusAngle = 0.0f;
            float compareAngle = 0.0f;
            float smallestAngle = 360.0f;
            for (int i = 0; i < vectors.Length; ++i)
            {
                normal = Vector3.Cross(mainAxis, vectors[i]);
                plusAngle = Vector3.Angle(normal, refVec);
                minusAngle = 180.0f - plusAngle;
                // The folded angle always lies between 0 and 90 degrees, measuring alignment
                // regardless of sign.
                if (plusAngle <= minusAngle)
                {
                    compareAngle = plusAngle;
                }
                else
                {
                    compareAngle = minusAngle;
                    normal *= -1.0f;
                }
                if (compareAngle<smallestAngle)
                {
                    smallestAngle = compareAngle;
                    planeNormal = normal;
                }
            }
            return planeNormal;
        }

        protected Vector3 GetIntersectPoint()
        {
            // Without a controller, pointer or holder there is no ray to cast, so the last point
            // is reused.
            if (referenceController == null || referenceController.Pointer == null || referenceController.Pointer.holder == null)
            {
                return previousPos;
            }
            Ray ray = new Ray(referenceController.Pointer.holder.transform.position, referenceController.Pointer.holder.transform.forward);
            float distToPlane;
            // Raycast fails when the ray runs parallel to the plane or points away from it; in
            // that case the last point is kept rather than jumping.
            if (interactionPlane.Raycast(ray, out distToPlane))
            {
                return ray.GetPoint(distToPlane);
            }
            return previousPos;
        }
    }
}
