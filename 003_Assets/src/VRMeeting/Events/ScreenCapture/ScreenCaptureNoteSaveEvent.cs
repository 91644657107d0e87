using UnityEngine;

namespace VRMeeting.Events.ScreenCapture
{
    public class ScreenCaptureNoteSaveEvent
    {
        /// <summary>
        /// PNG-encoded bytes, kept by reference; the array is not copied.
        /// </summary>
        public readonly byte[] pngData;
        /// <summary>
        /// Only the height is passed; the width is not sent alongside it.
        /// </summary>
        public readonly int pngHeight;
        public readonly bool showContentWindow;
        public readonly Vector3 imageNotePosition;
        public readonly Quaternion imageNoteRotation;

        public ScreenCaptureNoteSaveEvent(byte[] inPngData, int inPngHeight, bool inShowContentWindow, Vector3 inImageNotePosition, Quaternion inImageNoteRotation)
        {
            pngData = inPngData;
            pngHeight = inPngHeight;
            showContentWindow = inShowContentWindow;
            imageNotePosition = inImageNotePosition;
            imageNoteRotation = inImageNoteRotation;
        }
    }
}
