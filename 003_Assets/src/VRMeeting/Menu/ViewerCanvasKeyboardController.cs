namespace VRMeeting.Menu
{
    /// <summary>
    /// Keyboard drawn on the viewer canvas (used on special occasions in viewer mode).
    /// </summary>
    public class ViewerCanvasKeyboardController : MultiLanguageKeyboardBaseController
    {
        public void OnCaplocksBtnClicked()
        {
            // Caps lock only toggles upper and lower case through the base keyboard.
            OnUpperLowerSwitchEnter();
        }
    }
}
