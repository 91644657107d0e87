/*
 * Enums for the viewer tutorial: panel layouts, panel actions, arrow anchor positions, sections
 * and lessons. Lesson numbers are tied to the section order.
 */
namespace VRMeeting.NoneVR.Tutorial
{
    public enum ViewerVfbTutorialPanelEnum
    {
        General,
        General_TopAnchor
    }

    //skip button
    public enum ViewerVfbTutorialPanelActionEnum
    {
        /// <summary>
        /// Because None is -1, Confirm takes 0 and Skip takes 1.
        /// </summary>
        None = -1,

        Confirm,
        Skip
    }

    public enum ViewerPanelArrowAnchor
    {
        None,
        Down_Right_Max,
        Down_Center,
        Down_Left_R1,
        Down_Left_Max,
        Up_Center,
        Up_Center_R1,
        Up_Center_R2,
        Up_Center_L2,
    }

    public enum ViewerVfbTutorialSectionEnum
    {
        Welcome,
        AvatarControl,
        Menu,
        Map,
        Calendar,
        Tools,
        Complete,

        /// <summary>
        /// Size is 7, one past Complete, which is the count of sections.
        /// </summary>
        Size
    }

    public enum ViewerVfbTutorialLesson
    {
        None,

        /// <summary>
        /// Each section's first lesson is (section index + 1) × 100 + 1, for example Menu at index
        /// 2 giving 301, and later lessons count up from there, so Menu_TextChat is 311 and
        /// AvatarControl_TapAndHolde is 206.
        /// </summary>
        Welcome_Start = 101,

        AvatarControl_WASD = 201,
        AvatarControl_DoubleLeftClick,
        AvatarControl_RightClick,
        AvatarControl_Joystick,
        AvatarControl_TapTeleport,
        AvatarControl_TapAndHolde,

        Menu_Start = 301,
        Menu_UserProfile,
        Menu_Participants,
        Menu_Map,
        Menu_Calendar,
        Menu_Microphone,
        Menu_React,
        Menu_Tools,
        Menu_Leave,
        Menu_Perspective,
        Menu_TextChat,

        Map_Start = 401,
        Map_MapView,
        Map_GridView,

        Calendar_Start = 501,
        Calendar_SessionView,
        Calendar_JoinSession,
        Calendar_CreateSession,

        Tools_Start = 601,

        Complete_Start = 701,   
    }

}
