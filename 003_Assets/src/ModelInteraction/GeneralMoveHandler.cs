using UnityEngine;
using CommonComponent;

namespace ModelInteraction
{
    public class GeneralMoveHandler : GeneralModelInteractionBase
    {
        private float maximumMoveDistance = 0.1f;
        private float sqrOfMaximumMoveDistance = 0.01f;
        private float freeMovementDistance;

        public override void EnterState()
        {
            currentInteractionObject = interactionGameObject;
            if (currentInteractionObject == null)
            {
                if (onInteractionObjectNullCallback != null)
                {
                    onInteractionObjectNullCallback();
                }
                return;
            }

            if (interactionAxis == GeneralInteractionAxis.All)
            {
                // free mode
                freeMovementDistance = Vector3.Distance(currentInteractionObject.transform.position, referenceController.Pointer.holder.transform.position);
            }
            else
            {
                // restricted mode
                CreateInteractionPlane();
                CreateReferenceAxis();
                previousPos = currentInteractionObject.transform.position;
                previousPos = GetIntersectPoint();
            }
            if (onStartInteractionCallback != null)
            {
                onStartInteractionCallback(currentInteractionObject);
            }
        }

        public override void ExitState()
        {
            if (onStopInteractionCallback != null)
            {
                onStopInteractionCallback(currentInteractionObject);
            }
        }

        public override void UpdateState()
        {
            if (currentInteractionObject == null)
            {
                if (onInteractionObjectNullCallback != null)
                {
                    onInteractionObjectNullCallback();
                }
                return;
            }

            if (VRSystem.instance.Input.GetPress(referenceButton, referenceHand))
            {
                if (interactionAxis == GeneralInteractionAxis.All)
                {
                    UpdatePositionByDistance();
                }
                else
                {
                    UpdatePositionByAxis();
                }
            }
            else
            {
                if (onButtonReleaseCallback != null)
                {
                    onButtonReleaseCallback();
                }
            }
        }

        private void UpdatePositionByDistance()
        {
            currentInteractionObject.transform.position = referenceController.Pointer.holder.transform.position + referenceController.Pointer.holder.transform.forward * freeMovementDistance;
        }

        private void UpdatePositionByAxis()
        {
            // restricted
            currentPos = GetIntersectPoint();
            Vector3 desiredVec = Vector3.Project(currentPos - previousPos, referenceAxis);
            UpdatePosition(desiredVec);
            previousPos = currentPos;
        }

        private void UpdatePosition(Vector3 desiredVec)
        {
            if (desiredVec.sqrMagnitude < sqrOfMaximumMoveDistance)
            {
                currentInteractionObject.transform.position += desiredVec;
            }
            else
            {
                currentInteractionObject.transform.position += desiredVec.normalized * maximumMoveDistance;
            }
        }
    }
}
