using System;
using UnityEngine;
using CommonComponent;

namespace ModelInteraction
{
    public class SixDofRotateAndScaleHandler : IState
    {
        private IControllerManager referenceControllerLeft;
        private IControllerManager referenceControllerRight;
        private ButtonId referenceButton;
        private Vector3 previousHandVector;
        private Vector3 currentHandVector;
        private bool leftButtonPress;
        private bool rightButtonPress;
        public Action OnButtonReleaseCallback;

        public ButtonId ReferenceButton { get => referenceButton; set => referenceButton = value; }
        public IControllerManager ReferenceControllerLeft { get => referenceControllerLeft; set => referenceControllerLeft = value; }
        public IControllerManager ReferenceControllerRight { get => referenceControllerRight; set => referenceControllerRight = value; }

        public override void EnterState()
        {
            previousHandVector = referenceControllerLeft.TrackedPosition - referenceControllerRight.TrackedPosition;
        }

        public override void ExitState()
        {
        }

        public override void UpdateState()
        {
            leftButtonPress = VRSystem.instance.Input.GetPress(referenceButton, Hand.LEFT);
            rightButtonPress = VRSystem.instance.Input.GetPress(referenceButton, Hand.RIGHT);
            if (leftButtonPress == true && rightButtonPress == true)
            {
                UpdateRotation();
            }
            else if (leftButtonPress == false && rightButtonPress == false)
            {
                if (OnButtonReleaseCallback != null)
                {
                    OnButtonReleaseCallback();
                }
            }
        }

        private void UpdateRotation()
        {
            currentHandVector = referenceControllerLeft.TrackedPosition - referenceControllerRight.TrackedPosition;
            this.transform.localScale *= currentHandVector.magnitude / previousHandVector.magnitude;
            Vector3 rotateAxis = Vector3.Cross(previousHandVector, currentHandVector);
            float rotateAngle = Vector3.Angle(currentHandVector, previousHandVector);
            this.transform.Rotate(rotateAxis, rotateAngle, Space.World);
            previousHandVector = currentHandVector;
        }

    }
}
