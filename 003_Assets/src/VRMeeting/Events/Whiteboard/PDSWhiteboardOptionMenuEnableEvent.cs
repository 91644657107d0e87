/*
 * Message enabling or disabling the whiteboard option menu, optionally with a spawn pose;
 * setSpawnLocation tells which constructor built the message.
 */
using UnityEngine;

namespace VRMeeting.Events.Whiteboard{
    public class PDSWhiteboardOptionMenuEnableEvent{
        public readonly bool isEnable;

        public readonly bool setSpawnLocation;

        public readonly Vector3 spawnPosition;

        public readonly Quaternion spawnRotation;

        public readonly Vector3 spawnScale;

        /// <summary>
        /// Leaves the spawn fields at their defaults, zero vectors and an all-zero Quaternion (not
        /// identity), so readers should check setSpawnLocation before using them.
        /// </summary>
        public PDSWhiteboardOptionMenuEnableEvent(bool isEnable){
            this.isEnable = isEnable;
            this.setSpawnLocation = false;
        }

        /// <summary>
        /// Sets setSpawnLocation to true and stores the given position, rotation and scale
        /// unchanged.
        /// </summary>
        public PDSWhiteboardOptionMenuEnableEvent(bool isEnable, Vector3 spawnPosition, Quaternion spawnRotation, Vector3 spawnScale){
            this.isEnable = isEnable;
            this.setSpawnLocation = true;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.spawnScale = spawnScale;
        }
    }
}
