using UnityEngine;

namespace VRMeeting.ObjectInteraction
{
    /// <summary>
    /// A basketball was picked up by the player.
    /// </summary>
    public class PickBasketballEvent
    {
        /// <summary>
        /// The ball that was picked; the release event carries no ball.
        /// </summary>
        public readonly GameObject pickedBasketball;

        public PickBasketballEvent(GameObject pickedBasketball)
        {
            this.pickedBasketball = pickedBasketball;
        }
    }
}
