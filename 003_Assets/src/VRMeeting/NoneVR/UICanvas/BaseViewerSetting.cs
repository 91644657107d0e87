/*
 * Viewer setting categories, and common setting UI actions in which None is 0.
 */
namespace VRMeeting.NoneVR.UICanvas
{
    public enum ViewerSettingCategory
    {
        Privacy,
        General,
        Language,
        Audio,
        Help
    }

    public enum ViewerSettingCommonUI
    {
        None,

        Reset,
        DoubleCheck
    }
}
