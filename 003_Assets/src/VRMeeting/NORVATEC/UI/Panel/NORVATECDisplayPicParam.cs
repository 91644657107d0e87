/*
 * Holds an x, y position and separate x, y scale factors as public floats, all set by the
 * constructor.
 */
using UnityEngine;
using VRMeeting;
 
namespace VRMeeting.NORVATEC.UI.Panel
{
    public class NORVATECDisplayPicParam
    {
        public float x;
        public float y;
        public float scaleX;
        public float scaleY;
        /// <summary>
        /// Values are stored as given, with no checks, so zero or negative scales pass through
        /// unchanged.
        /// </summary>
        public NORVATECDisplayPicParam(float inX, float inY, float inScaleX, float inScaleY)
        {
            x = inX;
            y = inY;
            scaleX = inScaleX;
            scaleY = inScaleY;
        }

    }
}
