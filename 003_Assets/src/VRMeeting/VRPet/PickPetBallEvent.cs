namespace VRMeeting.VRPet
{
    // The user picked up the ball of the pet
    public class PickPetBallEvent
    {
        /// <summary>
        /// Carries no data. Raising it is the whole message.
        /// </summary>
        public PickPetBallEvent()
        {
        }
    }
}
