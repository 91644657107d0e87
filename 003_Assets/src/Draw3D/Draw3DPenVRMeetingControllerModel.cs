using UnityEngine;

namespace Draw3D
{
    /// <summary> The drawing pen on the controller model; its tip shows the pen color. </summary>
    public class Draw3DPenVRMeetingControllerModel : Draw3DToolVRMeetingControllerModel
    {
        [SerializeField]
        private Renderer colorRenderer = null;

        /// <summary>
        /// Kept apart from the renderer so the color holds even without a renderer. The setter
        /// writes to both.
        /// </summary>
        private Color color = Color.white;

        /// <summary> Set while a line is being drawn with the pen. </summary>
        public bool isDrawing;

        public Color penColor
        {
            get { return color; }
            set
            {
                color = value;
                if (colorRenderer != null)
                {
                    // Renderer.material gives this renderer its own copy of the material, so other
                    // pens keep their color.
                    colorRenderer.material.color = value;
                }
            }
        }
    }
}
