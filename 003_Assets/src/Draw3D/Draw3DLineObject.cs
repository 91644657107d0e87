using UnityEngine;

namespace Draw3D
{
    /// <summary> On the game object that shows a line: leads from the object (e.g. hit by the eraser) to its line. </summary>
    public class Draw3DLineObject : MonoBehaviour
    {
        /// <summary>
        /// The eraser skips this object while line is null.
        /// </summary>
        public Draw3DLine line;
    }
}
