/*
 * Carries where a laser pen option menu is to spawn: the hand using the tool, plus a position,
 * rotation and scale. Vector3 and Quaternion are structs, so the event holds its own copies of
 * those values.
 */
using UnityEngine;

namespace VRMeeting.Events.LaserPen
{
    public class CreateLaserPenOptionMenuEvent
    {
        public readonly CommonComponent.Hand toolHand;
        public readonly Vector3 spawnPosition;
        public readonly Quaternion spawnRotation;
        public readonly Vector3 spawnScale;

        public CreateLaserPenOptionMenuEvent(CommonComponent.Hand toolHand, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale)
        {
            this.toolHand = toolHand;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.spawnScale = spawnScale;
        }
    }
}
