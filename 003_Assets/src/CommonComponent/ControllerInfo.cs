using UnityEngine;
using CommonComponent.HandTracking;

namespace CommonComponent
{
    /// <summary> What one controller (or tracked hand) is doing with an object this frame. </summary>
    public class ControllerInfo
    {
        public IControllerManager controlManager;
        public IHandTrackingHandManager handManager;
        public Control controlWay = Control.RAYCAST;
        /// <summary>
        /// Nullable because a hit exists only for a raycast; it stays null until set.
        /// </summary>
        public RaycastHit? raycastHit;
        public Collider collider;
    }
}
