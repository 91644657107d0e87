namespace VRMeeting.SyncMenu.Panel
{
    public class PDSHostControlPanelButtonMenuView : PDSIPanelButtonMenuView
    {
        private bool disabled = false;

        // The host control panel button is turned off (cannot be opened).
        public bool Disabled
        {
            get { return disabled; }
            set
            {
                disabled = value;
                // Disabling also turns off the hit target through SetPanelEnabled, so the button
                // cannot be pressed.
                SetPanelEnabled(!value);
            }
        }
    }
}
