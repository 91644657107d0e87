namespace VRMeeting.Menu
{
    /// <summary>
    /// View of the simplified Chinese (Pinyin) keyboard.
    /// </summary>
    public class CHSKeyboardView : MultiLanguageKeyboardBaseView
    {
    }
}
