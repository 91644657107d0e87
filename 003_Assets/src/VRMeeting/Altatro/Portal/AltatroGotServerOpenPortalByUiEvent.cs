namespace VRMeeting.Altatro.Portal
{
    // Tells the portal buttons which ui tag the server opened the portal with.
    public class AltatroGotServerOpenPortalByUiEvent
    {
        /// <summary>
        /// Set once by the constructor; may be null or empty, nothing here checks it.
        /// </summary>
        public readonly string OpenedByUi;

        public AltatroGotServerOpenPortalByUiEvent(string inOpenedByUi)
        {
            OpenedByUi = inOpenedByUi;
        }
    }
}
