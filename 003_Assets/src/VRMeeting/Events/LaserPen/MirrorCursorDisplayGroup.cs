using UnityEngine;

namespace VRMeeting.Events.LaserPen
{
    // Put on a surface that mirrors a laser pen cursor (big screen, web view); tells which mirror group the surface is in.
    public class MirrorCursorDisplayGroup : MonoBehaviour
    {
        public enum DisplayGroupTag
        {
            BigScreen,
            WebView
        }

        /// <summary>
        /// Defaults to BigScreen, so a surface left unset joins the big screen group.
        /// </summary>
        public DisplayGroupTag displayGroup = DisplayGroupTag.BigScreen;
    }
}
