using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// A 3D button (or check box) of the login and legal menus: shows one state object per button state and its text.
    /// </summary>
    public class CustomVRButton : IVRButton
    {
        [SerializeField] private GameObject normalStateObj = null;
        [SerializeField] private GameObject hoveredStateObj = null;
        [SerializeField] private GameObject pressedStateObj = null;
        [SerializeField] private GameObject disabledStateObj = null;
        [SerializeField] private Collider btnCollider = null;

        public bool IsEnable
        {
            get { return isEnable; }
        }

        public void SetButtonText(string text)
        {
            if (null != buttonText)
            {
                buttonText.text = text;
            }
        }

        /// <summary>
        /// With the collider off, rays can no longer hover or press the button; text color and
        /// state object follow the same flag.
        /// </summary>
        public void SetEnableBtn(bool enable)
        {
            isEnable = enable;
            if (null != btnCollider)
            {
                btnCollider.enabled = enable;
            }
            ChangeTextColor(enable ? normalTextColor : disabledTextColor);
            ChangeButtonAppearance(enable ? ButtonState.Normal : ButtonState.Disabled);
        }

        /// <summary>
        /// Afterwards at most one state object is active; unassigned ones are skipped.
        /// </summary>
        protected override void ChangeButtonAppearance(ButtonState buttonState)
        {
            SetActive(normalStateObj, buttonState == ButtonState.Normal);
            SetActive(hoveredStateObj, buttonState == ButtonState.Hovered);
            SetActive(pressedStateObj, buttonState == ButtonState.Pressed);
            SetActive(disabledStateObj, buttonState == ButtonState.Disabled);
        }

        /// <summary>
        /// Accepts a null object and calls SetActive only when the state really changes.
        /// </summary>
        private static void SetActive(GameObject obj, bool active)
        {
            if (null != obj && obj.activeSelf != active)
            {
                obj.SetActive(active);
            }
        }
    }
}
