/*
 * Holds one set of display values for a PDF: a page index plus a move and a scale on each of the X
 * and Y axes, all set by the constructor, which copies its five arguments in order.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.PDS.UI.ContentWindow;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Data;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSDisplayPdfParam
    {
        public int pageIndex;
        public float moveX;
        public float moveY;
        public float scaleX;
        public float scaleY;

        public PDSDisplayPdfParam(int inPageIndex, float inMoveX, float inMoveY, float inScaleX, float inScaleY)
        {
            pageIndex = inPageIndex;
            moveX = inMoveX;
            moveY = inMoveY;
            scaleX = inScaleX;
            scaleY = inScaleY;
        }
    }
}
