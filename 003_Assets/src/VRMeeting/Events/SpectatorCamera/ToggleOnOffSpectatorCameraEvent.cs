/*
 * Fieldless message; its Members region is empty, so the type alone signals the toggle.
 */
namespace VRMeeting.Events.SpectatorCamera
{
    #region Classes

    public class ToggleOnOffSpectatorCameraEvent
    {
        #region Members

        #endregion

        #region Constructors

        public ToggleOnOffSpectatorCameraEvent() { }

        #endregion
    }

    #endregion
}
