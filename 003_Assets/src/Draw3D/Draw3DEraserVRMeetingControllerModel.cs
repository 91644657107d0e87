using UnityEngine;

namespace Draw3D
{
    /// <summary> The eraser on the controller model: lines within eraseRadius of its tip are erased. </summary>
    public class Draw3DEraserVRMeetingControllerModel : Draw3DToolVRMeetingControllerModel
    {
        /// <summary>
        /// Default reach is 0.03; a larger value erases lines farther from the tip.
        /// </summary>
        public float eraseRadius = 0.03f;
    }
}
