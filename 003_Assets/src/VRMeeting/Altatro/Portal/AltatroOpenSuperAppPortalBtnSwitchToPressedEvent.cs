namespace VRMeeting.Altatro.Portal
{
    // Asks the portal buttons, but the given one, to leave the pressed state.
    public class AltatroOpenSuperAppPortalBtnSwitchToPressedEvent
    {
        /// <summary>
        /// The one button that keeps the pressed state; receivers compare against it.
        /// </summary>
        public readonly int gameObjectId;

        public AltatroOpenSuperAppPortalBtnSwitchToPressedEvent(int inGameObjectId)
        {
            gameObjectId = inGameObjectId;
        }
    }
}
