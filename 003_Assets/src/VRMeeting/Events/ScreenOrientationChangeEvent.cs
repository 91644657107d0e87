/*
 * Event carrying a new ScreenOrientation.
 */
using UnityEngine;

namespace VRMeeting.Events
{
    public class ScreenOrientationChangeEvent
    {
        /// <summary>
        /// The LandscapeLeft initializer is always replaced, since the only constructor assigns
        /// orientation.
        /// </summary>
        public readonly ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public ScreenOrientationChangeEvent(ScreenOrientation orientation)
        {
            this.orientation = orientation;
        }
    }
}
