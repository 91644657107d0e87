using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// A 3D button drawn by a mesh: each state (normal, hovered, pressed, disabled) puts its material on the button's renderer.
    /// </summary>
    public class VRButton3D : VRButton
    {
        [SerializeField] protected Renderer buttonRenderer;
        [SerializeField] protected Material normalMaterial;
        [SerializeField] protected Material hoveredMaterial;
        [SerializeField] protected Material pressedMaterial;
        [SerializeField] protected Material disabledMaterial;

        protected override void ChangeButtonAppearance(ButtonState buttonState)
        {
            base.ChangeButtonAppearance(buttonState);
            if (buttonRenderer == null)
            {
                return;
            }

            Material mat = normalMaterial;
            switch (buttonState)
            {
                case ButtonState.Hovered:
                    mat = hoveredMaterial;
                    break;
                case ButtonState.Pressed:
                    mat = pressedMaterial;
                    break;
                case ButtonState.Disabled:
                    mat = disabledMaterial;
                    break;
            }

            if (mat != null)
            {
                buttonRenderer.sharedMaterial = mat;
            }
        }
    }
}
