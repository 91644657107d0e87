/*
 * Declares four sync-menu open messages: two fieldless wedge messages, one naming an option menu
 * by string and one naming the hand for the whole menu.
 */
namespace VRMeeting.Events.SyncMenu
{
    #region Classes

    public class PDSOpenLeftWedgeEvent
    {
        #region Constructors

        public PDSOpenLeftWedgeEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes

    #region Classes

    public class PDSOpenOptionMenuEvent
    {
        #region Members

        /// <summary>
        /// Any string is accepted; the static names below are plain, reassignable fields shared by
        /// all instances, and this list has a live caption name but no whiteboard pen name, unlike
        /// the close message.
        /// </summary>
        public readonly string targetOptionMenuName;
        public static string CameraOptionMenuName = "Camera Option Menu";
        public static string CommentOptionMenuName = "Comment Option Menu";
        public static string EmojiOptionMenuName = "Emoji Option Menu";
        public static string DrawingPenOptionMenuName = "Drawing Pen Option Menu";
        public static string LaserPenOptionMenuName = "Laser Pen Option Menu";
        public static string LiveCaptionOptionMenuName = "Live Caption Option Menu";

        #endregion // Members

        #region Constructors

        public PDSOpenOptionMenuEvent(string targetOptionMenuName)
        {
            this.targetOptionMenuName = targetOptionMenuName;
        }

        #endregion // Constructors 
    }

    #endregion // Classes

    #region Classes

    public class PDSOpenRightWedgeEvent
    {
        #region Constructors

        public PDSOpenRightWedgeEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes

    #region Classes

    public class PDSOpenSyncMenuEvent
    {
        #region Members

        /// <summary>
        /// The hand is a CommonComponent value set once; no check is made on which hand is given.
        /// </summary>
        public readonly CommonComponent.Hand handId;

        #endregion // Members

        #region Constructors

        public PDSOpenSyncMenuEvent(CommonComponent.Hand handId)
        {
            this.handId = handId;
        }

        #endregion // Constructors 
    }

    #endregion // Classes
}
