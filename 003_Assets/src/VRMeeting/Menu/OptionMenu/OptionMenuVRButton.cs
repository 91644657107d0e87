/*
 * Extends the 3D VR button so that disabling it returns it to its unhovered look, and adds an
 * optional marker object that can be switched on to show selection.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu.OptionMenu
{
    public class OptionMenuVRButton : VRButton3D
    {
        [SerializeField]
        private GameObject selectedObject;

        private void OnDisable()
        {
            // Undoes any hover effect by restoring oriLocalPos and oriLocalScale, so a button
            // disabled mid-hover comes back at rest. The Custom case passes the right hand and an
            // empty InputInfo.
            StopAnimation();
            switch (hoverBehavior)
            {
                case IVRWidget.HoverBehavior.MoveForward:
                    transform.localPosition = oriLocalPos;
                    break;
                case IVRWidget.HoverBehavior.ScaleUp:
                    transform.localScale = oriLocalScale;
                    break;
                case IVRWidget.HoverBehavior.MoveForwardAndScaleUp:
                    transform.localScale = oriLocalScale;
                    transform.localPosition = oriLocalPos;
                    break;
                case IVRWidget.HoverBehavior.Custom:
                    CustomHoverExit(Hand.RIGHT, new InputInfo());
                    break;
            }
            ChangeTextColor(normalTextColor);
            ChangeButtonAppearance(IVRButton.ButtonState.Normal);
        }

        public void SetSelected(bool selected)
        {
            // Without a marker assigned, selection has no visible effect.
            if (selectedObject != null)
                selectedObject.SetActive(selected);
        }
    }
}
