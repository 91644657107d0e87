/*
 * IVRButton variant whose only visual feedback is text color. ChangeButtonAppearance is emptied,
 * and a forced-pressed flag turns requests for the normal color into the pressed color.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu.InteractionMenu
{
    public class InteractTextButton : IVRButton
    {

        private bool bForcePressed = false;

        public bool IsForcePressed
        {
            get
            {
                return bForcePressed;
            }
        }

        protected override void Start()
        {
            base.Start();
        }

        private void OnDisable()
        {
            ChangeButtonAppearance(ButtonState.Normal);
        }

        protected override void ChangeTextColor(Color newColor)
        {          

            // Example: a hover exit asks for normalTextColor while forced pressed, so
            // pressedTextColor stays; other colors pass through unchanged.
            if (bForcePressed && (newColor == normalTextColor))
            {
                newColor = pressedTextColor;
            }

            base.ChangeTextColor(newColor);
        }

        

        public void ForceBtnStateToPressed(bool bForce)
        {
            bForcePressed = bForce;
            // On release the flag is cleared first, so normalTextColor is not rewritten.
            ChangeTextColor(bForce ? pressedTextColor : normalTextColor);
        }

        protected override void ChangeButtonAppearance(ButtonState buttonState)
        {
            //Disable color change in IVRButton.ChangeButtonAppearance            
        }

    }
}
