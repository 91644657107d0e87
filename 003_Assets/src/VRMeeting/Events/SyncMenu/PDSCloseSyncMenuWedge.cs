/*
 * Declares six sync-menu close messages: four have no fields, one names an option menu by string
 * and one names a panel by enum value. Each constructor only stores its argument, if it takes one.
 */
namespace VRMeeting.Events.SyncMenu
{
    #region Classes

    public class PDSCloseLeftWedgeEvent
    {
        #region Constructors

        public PDSCloseLeftWedgeEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes

    #region Classes

    public class PDSCloseOptionMenuEvent
    {
        #region Members

        /// <summary>
        /// The constructor accepts any string; the static names below are ready-made values a
        /// caller may pass, and nothing here checks against them.
        /// </summary>
        public readonly string targetOptionMenuName;
        /// <summary>
        /// These statics are plain fields, not const or readonly, so they are shared by all
        /// instances and can be reassigned at runtime; this list has a whiteboard pen name but no
        /// live caption name, unlike the open message.
        /// </summary>
        public static string CameraOptionMenuName = "Camera Option Menu"; 
        public static string CommentOptionMenuName = "Comment Option Menu";
        public static string EmojiOptionMenuName = "Emoji Option Menu";
        public static string DrawingPenOptionMenuName = "Drawing Pen Option Menu";
        public static string LaserPenOptionMenuName = "Laser Pen Option Menu";
        public static string WhiteboardPenOptionMenuName = "Whiteboard Pen Option Menu"; 

        #endregion // Members

        #region Constructors

        public PDSCloseOptionMenuEvent(string targetOptionMenuName)
        {
            this.targetOptionMenuName = targetOptionMenuName;
        }

        #endregion // Constructors 
    }

    public class PDSClosePanelEvent
    {
        /// <summary>
        /// FileBrowser through HostControlPanel are numbered 0 to 4 explicitly; Whiteboard has no
        /// value written, so it takes the next one, 5.
        /// </summary>
        public enum PanelType
        {
            FileBrowser = 0,
            WebBrowser = 1,
            DesktopViewer = 2,
            Notes = 3,
            HostControlPanel = 4,
            Whiteboard,
        }

        #region Members

        public readonly PanelType panelType;

        #endregion // Members

        #region Constructors

        public PDSClosePanelEvent(PanelType panelType)
        {
            this.panelType = panelType;
        }

        #endregion // Constructors 
    }

    #endregion // Classes

    #region Classes

    public class PDSCloseRightWedgeEvent
    {
        #region Constructors

        public PDSCloseRightWedgeEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes

    #region Classes

    public class PDSCloseSyncMenuByAppMenuBtnEvent
    {
        #region Constructors

        public PDSCloseSyncMenuByAppMenuBtnEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes

    #region Classes

    public class PDSCloseSyncMenuEvent
    {
        #region Constructors

        public PDSCloseSyncMenuEvent() { }

        #endregion // Constructors 
    }

    #endregion // Classes
}
