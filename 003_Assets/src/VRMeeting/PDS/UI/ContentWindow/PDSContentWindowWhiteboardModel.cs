/*
 * Wraps a WhiteboardDataPackage for a whiteboard content window. It exposes a fixed content type,
 * the package serialized with JsonUtility as generic data, and the package's scale. When the
 * package is null, these return an empty string and 1. The cast, uncast and publish methods write
 * straight into the package, so they need a non-null package.
 */
using UnityEngine;
using VRMeeting.Whiteboard;
using VRMeeting.TimeUtils;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowWhiteboardModel
    {
        private const string contentType = "whiteboard";
        private WhiteboardDataPackage whiteboardData = null;

        public string ContentType
        {
            get { return contentType; }
        }

        public string GenericData
        {
            get
            {
                if (whiteboardData != null)
                {
                    // The whole package is serialized by JsonUtility on every read.
                    return JsonUtility.ToJson(whiteboardData);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public float InitialScale
        {
            get
            {
                if (whiteboardData != null)
                {
                    return whiteboardData.scale;
                }
                else
                {
                    return 1f;
                }
            }
        }

        public PDSContentWindowWhiteboardModel(WhiteboardDataPackage whiteboardData)
        {
            this.whiteboardData = whiteboardData;
        }

        public void SetCastToBigScreen(int index)
        {
            whiteboardData.castScreenIndex = index;
        }

        public void SetUnCastToBigScreen()
        {
            // -1 marks the whiteboard as not cast to any big screen.
            whiteboardData.castScreenIndex = -1;
        }

        public void OnPublished()
        {
            // Records the current timestamp from TimeUtility as the publish time.
            whiteboardData.publishedTime = TimeUtility.GetCurTimeStamp();
        }
    }
}
