/*
 * Content kinds a viewer can cast, callback kinds, and a delegate that supplies presenter ids as
 * strings.
 */
namespace VRMeeting.NoneVR.UICanvas
{
    public enum ContentItemType
    {
        None = 0,

        Picture,
        Movie,
        PowerPoint,
        Pdf,
        Web,
        DesktopView,
        WhiteBoard,

        Size,
    }
    public enum ContentItemCallbackEnum
    {
        General,
        Open360
    }

    public delegate string[] ViewerCastingPresenterIds();

}
