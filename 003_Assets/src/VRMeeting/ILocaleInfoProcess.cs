/*
 * Contract for reading the current language code as a string.
 */
namespace VRMeeting
{
    public interface ILocaleInfoProcess
    {
        string GetLanguageCode();
    }
}
