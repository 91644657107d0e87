using UnityEngine;

namespace VRMeeting.ObjectInteraction
{
    /// <summary>
    /// A basketball went back to its place on the shelf.
    /// </summary>
    public class RespawnBasketballEvent
    {
        /// <summary>
        /// Set by Respawn after the ball's pose and velocities are reset.
        /// </summary>
        public readonly GameObject respawnedBasketball;

        public RespawnBasketballEvent(GameObject respawnedBasketball)
        {
            this.respawnedBasketball = respawnedBasketball;
        }
    }
}
