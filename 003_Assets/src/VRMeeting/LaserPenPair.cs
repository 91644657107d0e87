using UnityEngine;

namespace VRMeeting
{
    /// <summary> The left and right laser pens of one user, with the root objects that carry them. </summary>
    public class LaserPenPair
    {
        /// <summary>
        /// Any of these may be null, for example before a side is created or after Clear.
        /// </summary>
        public LaserPen leftLaserPen;
        public LaserPen rightLaserPen;
        public Transform leftLaserPenRoot;
        public Transform rightLaserPenRoot;

        /// <summary> Forgets the pens; the pen objects themselves are kept by their owner. </summary>
        public void Clear()
        {
            leftLaserPen = null;
            rightLaserPen = null;
            leftLaserPenRoot = null;
            rightLaserPenRoot = null;
        }
    }
}
