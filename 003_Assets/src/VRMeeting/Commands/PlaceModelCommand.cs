using System;
using CommonComponent;

namespace VRMeeting.Commands
{
    /// <summary> Places the model being carried. </summary>
    public class PlaceModelCommand : Command
    {
        public event Action<Hand> OnPressDown;

        /// <summary>
        /// Only press down is overridden. Subscribers get the hand that pressed, so they can place
        /// the model relative to that hand.
        /// </summary>
        public override void ExecutePressDown(Hand handId)
        {
            OnPressDown?.Invoke(handId);
        }
    }
}
