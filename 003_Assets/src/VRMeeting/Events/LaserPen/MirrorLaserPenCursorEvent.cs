/*
 * Describes one laser pen hit to be mirrored as a cursor: whether it hit, the hit GameObject and
 * its texcoord, plus who produced it. Every field is public and mutable, so any holder of the
 * event can change it in place.
 */
using UnityEngine;

namespace VRMeeting.Events.LaserPen
{
    public class MirrorLaserPenCursorEvent
    {
        public bool isHit;
        public GameObject hitTarget;
        public Vector2 texcoord;
        public int laserPenInstanceId;
        public string userName;
        public MirrorCursorDisplayGroup.DisplayGroupTag mirrorCursorGroup;

        /// <summary>
        /// Omitted arguments give an instance id of -1, an empty userName and the BigScreen display
        /// group. For example, new MirrorLaserPenCursorEvent(false, null, Vector2.zero) ends up
        /// with exactly those three values.
        /// </summary>
        public MirrorLaserPenCursorEvent(bool isHit, GameObject hitTarget, Vector2 texcoord, int laserPenInstanceId = -1, string userName = "", MirrorCursorDisplayGroup.DisplayGroupTag mirrorCursorGroup = MirrorCursorDisplayGroup.DisplayGroupTag.BigScreen)
        {
            this.isHit = isHit;
            this.hitTarget = hitTarget;
            this.texcoord = texcoord;
            this.laserPenInstanceId = laserPenInstanceId;
            this.userName = userName;
            this.mirrorCursorGroup = mirrorCursorGroup;
        }
    }
}
