namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the traditional Chinese (Zhuyin) keyboard.
    /// </summary>
    public class CHTKeyboardView : MultiLanguageKeyboardBaseView
    {
    }
}
