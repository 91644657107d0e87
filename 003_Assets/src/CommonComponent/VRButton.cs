using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// A 3D UI button with one object for each look (normal, hovered, pressed, disabled); the look of the
    /// current state is shown, the others hidden.
    /// </summary>
    public class VRButton : IVRButton
    {
        /// <summary>
        /// Any of these objects can be left empty. Only the assigned ones are switched.
        /// </summary>
        [SerializeField] protected GameObject normalStateObj;
        [SerializeField] protected GameObject hoveredStateObj;
        [SerializeField] protected GameObject pressedStateObj;
        [SerializeField] protected GameObject disabledStateObj;
        /// <summary>
        /// This collider is turned off while the button is disabled, so ray and trigger hits no
        /// longer reach it.
        /// </summary>
        [SerializeField] protected Collider buttonCollider;

        /// <summary>
        /// Changed only through ChangeButtonAppearance, so it always names the look shown.
        /// </summary>
        protected ButtonState currentState = ButtonState.Normal;

        public ButtonState CurrentState
        {
            get { return currentState; }
        }

        public bool IsEnable
        {
            get { return isEnable; }
        }

        /// <summary>
        /// base.Start runs first, then the look is taken from the inherited isEnable.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            ChangeButtonAppearance(isEnable ? ButtonState.Normal : ButtonState.Disabled);
        }

        /// <summary> Enables or disables the button: a disabled button shows its disabled look and takes no input. </summary>
        public virtual void SetBtnEnable(bool enable)
        {
            // The flag, the collider, the text colour and the look change together, so a disabled
            // button looks disabled and can no longer be hit.
            isEnable = enable;
            if (buttonCollider != null)
            {
                buttonCollider.enabled = enable;
            }
            ChangeTextColor(enable ? normalTextColor : disabledTextColor);
            ChangeButtonAppearance(enable ? ButtonState.Normal : ButtonState.Disabled);
        }

        protected override void ChangeButtonAppearance(ButtonState buttonState)
        {
            // The state is stored even when the object for that look is missing.
            currentState = buttonState;
            SetActive(normalStateObj, buttonState == ButtonState.Normal);
            SetActive(hoveredStateObj, buttonState == ButtonState.Hovered);
            SetActive(pressedStateObj, buttonState == ButtonState.Pressed);
            SetActive(disabledStateObj, buttonState == ButtonState.Disabled);
        }

        private static void SetActive(GameObject obj, bool value)
        {
            // An object already in the wanted state is left alone, so repeated calls do not toggle
            // it again. Exactly one assigned look stays active.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
