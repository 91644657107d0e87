/*
 * Groups one file's data with an optional texture and a flag for 360 display, so all three travel
 * together as one object.
 */
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSPicDataPackage
    {
        public FileOpUiEvents.SingleFileData fileData;
        public Texture2D texture2d;
        public bool openIn360Mode;

        /// <summary>
        /// The texture defaults to null and 360 mode to false, so callers may pass only the file
        /// data.
        /// </summary>
        public PDSPicDataPackage(FileOpUiEvents.SingleFileData inFileData, Texture2D inTex = null, bool inOpenIn360Mode = false)
        {
            fileData = inFileData;
            texture2d = inTex;
            openIn360Mode = inOpenIn360Mode;
        }
    }
}
