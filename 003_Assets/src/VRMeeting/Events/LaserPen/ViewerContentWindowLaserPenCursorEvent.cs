/*
 * Describes a laser pen cursor on a viewer content window: the hit flag, the hit target's
 * Transform, the cursor GameObject, its color and the pen's owner. All fields are public and
 * writable after construction.
 */
using UnityEngine;

namespace VRMeeting.Events.LaserPen
{
    public class ViewerContentWindowLaserPenCursorEvent
    {
        public bool isHit;
        public Transform hitTargetTrans;
        public GameObject cursorObject;
        public LaserPenColor cursorColor;
        public int laserPenInstanceId;
        public string userName;

        /// <summary>
        /// Omitted arguments give an instance id of -1, an empty userName and LaserPenColor.Orange.
        /// So new ViewerContentWindowLaserPenCursorEvent(true, t, c) carries those defaults
        /// alongside t and c.
        /// </summary>
        public ViewerContentWindowLaserPenCursorEvent(bool isHit, Transform hitTargetTrans, GameObject cursorObject, int laserPenInstanceId = -1, string userName = "", LaserPenColor cursorColor = LaserPenColor.Orange)
        {
            this.isHit = isHit;
            this.hitTargetTrans = hitTargetTrans;
            this.cursorObject = cursorObject;
            this.laserPenInstanceId = laserPenInstanceId;
            this.userName = userName;
            this.cursorColor = cursorColor;
        }
    }
}
