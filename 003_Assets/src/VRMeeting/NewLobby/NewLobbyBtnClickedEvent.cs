namespace VRMeeting.NewLobby
{
    // A button of the new lobby was clicked; currentBtnStatus is the button's state before the click (true: it was on).
    public class NewLobbyBtnClickedEvent
    {
        public readonly NewLobbyLandingBtnType btnType;
        public readonly bool currentBtnStatus;

        /// <summary>
        /// When currentBtnStatus is left out it is false, which means the button counts as off
        /// before the click.
        /// </summary>
        public NewLobbyBtnClickedEvent(NewLobbyLandingBtnType btnType, bool currentBtnStatus = false)
        {
            this.btnType = btnType;
            this.currentBtnStatus = currentBtnStatus;
        }
    }
}
