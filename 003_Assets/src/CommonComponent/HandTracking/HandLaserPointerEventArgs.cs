using UnityEngine;

namespace CommonComponent.HandTracking
{
    /// <summary>
    /// Raised with the hand, its distance to the target, and the target transform.
    /// </summary>
    public delegate void HandLaserPointerEventHandler(object sender, HandLaserPointerEventArgs e);

    /// <summary> What a hand laser pointer points at. </summary>
    public class HandLaserPointerEventArgs
    {
        public Hand handId;
        public float distance;
        public Transform target;
    }
}
