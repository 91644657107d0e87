using UnityEngine;

namespace CommonComponent.HandTracking
{
    /// <summary> The beam model of a hand laser pointer; its arc starts this far from the hand. </summary>
    public class Beam : MonoBehaviour
    {
        /// <summary>
        /// Distance from the hand to where the arc begins; zero starts it at the hand.
        /// </summary>
        public float startOffset = 0.0f;
    }
}
