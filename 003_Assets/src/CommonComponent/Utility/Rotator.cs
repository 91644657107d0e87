using UnityEngine;

namespace CommonComponent.Utility
{
    // Spins its object around an axis every frame (scene decoration).
    public class Rotator : MonoBehaviour
    {
        /// <summary>
        /// Degrees per second about each axis. The default turns once around Y every 12 s.
        /// </summary>
        public Vector3 rotationSpeed = new Vector3(0f, 30f, 0f);
        public Space space = Space.Self;

        private void Update()
        {
            // Scaled by deltaTime, so the speed does not depend on the frame rate.
            transform.Rotate(rotationSpeed * Time.deltaTime, space);
        }
    }
}
