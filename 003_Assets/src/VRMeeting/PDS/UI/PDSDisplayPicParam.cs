using System;

namespace VRMeeting.PDS.UI
{
    /// <summary>
    /// How a picture shows in its window: the offset (x, y) and zoom (scaleX, scaleY) of the image;
    /// kept as the window's extra data.
    /// </summary>
    [Serializable]
    public class PDSDisplayPicParam
    {
        /// <summary>
        /// Plain public fields, so a [Serializable] serializer stores all four; the constructor
        /// sets every one.
        /// </summary>
        public float x;
        public float y;
        public float scaleX;
        public float scaleY;

        public PDSDisplayPicParam(float inX, float inY, float inScaleX, float inScaleY)
        {
            x = inX;
            y = inY;
            scaleX = inScaleX;
            scaleY = inScaleY;
        }
    }
}
