using CommonComponent;
using UnityEngine;

namespace ModelInteraction
{
    public class GeneralScaleHandler : GeneralModelInteractionBase
    {
        private float maximumScalePerStep = 0.1f;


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

            previousPos = currentInteractionObject.transform.position;
            previousPos = GetIntersectPoint();

            if (onStartInteractionCallback != null) onStartInteractionCallback(currentInteractionObject);
        }

        public override void ExitState()
        {
            maximumScalePerStep = 0.1f;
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

                float orientation = Vector3.Dot((currentPos - previousPos), referenceAxis);
                Vector3 posDiff = Vector3.Project(currentPos - previousPos, referenceAxis);
                float posDiffMagnitude = posDiff.magnitude;

                posDiffMagnitude *= scaleFactor;
                if (posDiffMagnitude > maximumScalePerStep * scaleFactor)
                {
                    posDiffMagnitude = maximumScalePerStep * scaleFactor;
                }


                if (orientation < 0) posDiffMagnitude *= -1;

                UpdateScale(posDiffMagnitude);

                previousPos = currentPos;
            }
            else
            {
                if (OnButtonReleaseCallback != null) OnButtonReleaseCallback();
                return;
            }
        }

        private void UpdateScale(float deltaVal)
        {
            Vector3 newScale = currentInteractionObject.transform.localScale + Vector3.one * deltaVal;
            if (deltaVal < 0 && (newScale.x <= 0 || newScale.y <= 0 || newScale.z <= 0)) return;
            currentInteractionObject.transform.localScale = newScale;
        }

        protected override void CreateInteractionPlane()
        {
            planePos = currentInteractionObject.transform.position;
            Vector3 holderToHead = Vector3.zero;

            switch (interactionAxis)
            {
                case GeneralInteractionAxis.Z:
                    holderToHead = GetPlaneNormal(currentInteractionObject.transform.forward, new[] { currentInteractionObject.transform.up, currentInteractionObject.transform.right });
                    break;

                case GeneralInteractionAxis.X:
                    holderToHead = GetPlaneNormal(currentInteractionObject.transform.right, new[] { currentInteractionObject.transform.up, currentInteractionObject.transform.forward });
                    break;

                case GeneralInteractionAxis.Y:
                    holderToHead = GetPlaneNormal(currentInteractionObject.transform.up, new[] { currentInteractionObject.transform.right, currentInteractionObject.transform.forward });
                    break;

                case GeneralInteractionAxis.All:
                    holderToHead = VRSystem.instance.HmdManager.CameraHeadObj.transform.position - currentInteractionObject.transform.position;
                    break;
            }

            interactionPlane.SetNormalAndPosition(holderToHead, planePos);
        }

        protected override void CreateReferenceAxis()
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
                    referenceAxis = currentInteractionObject.transform.up;
                    break;

                case GeneralInteractionAxis.All:
                    referenceAxis = VRSystem.instance.HmdManager.CameraHeadObj.transform.up;
                    break;
            }
        }
    }

}
