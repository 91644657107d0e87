namespace VRMeeting.NoneVR.Tutorial
{
    /// <summary>
    /// The lessons of each viewer tutorial section, in order. The first lesson of a list is the section's start page;
    /// the others are counted in the "n / total" hint of the panel.
    /// </summary>
    public static class ViewerVfbTutorialUtils
    {
        /// <summary>
        /// A one-entry list is just the start page and has no counted lessons.
        /// </summary>
        public static readonly ViewerVfbTutorialLesson[] TutorialWelcomeLessons =
        {
            ViewerVfbTutorialLesson.Welcome_Start,
        };

        /// <summary>
        /// For example, this list gives a hint total of 10, because Menu_Start is not counted. The
        /// guest list below gives 8.
        /// </summary>
        public static readonly ViewerVfbTutorialLesson[] TutorialMenuOrgMemberLessons =
        {
            ViewerVfbTutorialLesson.Menu_Start,
            ViewerVfbTutorialLesson.Menu_UserProfile,
            ViewerVfbTutorialLesson.Menu_Perspective,
            ViewerVfbTutorialLesson.Menu_Participants,
            ViewerVfbTutorialLesson.Menu_TextChat,
            ViewerVfbTutorialLesson.Menu_Map,
            ViewerVfbTutorialLesson.Menu_Calendar,
            ViewerVfbTutorialLesson.Menu_Microphone,
            ViewerVfbTutorialLesson.Menu_React,
            ViewerVfbTutorialLesson.Menu_Tools,
            ViewerVfbTutorialLesson.Menu_Leave,
        };

        // Registered guests are not members of the organization: no participants list and no calendar.
        public static readonly ViewerVfbTutorialLesson[] TutorialMenuRegisteredGuestLessons =
        {
            ViewerVfbTutorialLesson.Menu_Start,
            ViewerVfbTutorialLesson.Menu_UserProfile,
            ViewerVfbTutorialLesson.Menu_Perspective,
            ViewerVfbTutorialLesson.Menu_TextChat,
            ViewerVfbTutorialLesson.Menu_Map,
            ViewerVfbTutorialLesson.Menu_Microphone,
            ViewerVfbTutorialLesson.Menu_React,
            ViewerVfbTutorialLesson.Menu_Tools,
            ViewerVfbTutorialLesson.Menu_Leave,
        };

        /// <summary>
        /// Gives a hint total of 2: Map_MapView and Map_GridView.
        /// </summary>
        public static readonly ViewerVfbTutorialLesson[] TutorialMapLessons =
        {
            ViewerVfbTutorialLesson.Map_Start,
            ViewerVfbTutorialLesson.Map_MapView,
            ViewerVfbTutorialLesson.Map_GridView,
        };

        public static readonly ViewerVfbTutorialLesson[] TutorialCalendarLessons =
        {
            ViewerVfbTutorialLesson.Calendar_Start,
            ViewerVfbTutorialLesson.Calendar_SessionView,
            ViewerVfbTutorialLesson.Calendar_JoinSession,
            ViewerVfbTutorialLesson.Calendar_CreateSession,
        };

        public static readonly ViewerVfbTutorialLesson[] TutorialToolsLessons =
        {
            ViewerVfbTutorialLesson.Tools_Start,
        };

        public static readonly ViewerVfbTutorialLesson[] TutorialCompleteLessons =
        {
            ViewerVfbTutorialLesson.Complete_Start,
        };

        public static bool IsAvatarControlLesson(ViewerVfbTutorialLesson lesson)
        {
            // Relies on the lesson enum order. Every lesson declared from AvatarControl_WASD up
            // to, but not including, Menu_Start counts as avatar control, including any new one
            // inserted in that range.
            return lesson >= ViewerVfbTutorialLesson.AvatarControl_WASD && lesson < ViewerVfbTutorialLesson.Menu_Start;
        }
    }
}
