/*
 * Carries an enable flag and, optionally, a spawn position, rotation and scale; setSpawnLocation
 * records which constructor was used.
 */
using UnityEngine;

namespace VRMeeting.Events.Draw3D {

    public class PDSDraw3DOptionMenuEnableEvent {
        public readonly bool isEnable;
        public readonly bool setSpawnLocation;
        public readonly UnityEngine.Vector3 spawnPosition;
        public readonly Quaternion spawnRotation;
        public readonly UnityEngine.Vector3 spawnScale;

        /// <summary>
        /// Leaves the three spawn fields at their struct defaults, so readers must check
        /// setSpawnLocation before using them; the default Quaternion is all zeros, not identity.
        /// </summary>
        public PDSDraw3DOptionMenuEnableEvent(bool isEnable) {
            this.isEnable = isEnable;
            this.setSpawnLocation = false;
        }

        public PDSDraw3DOptionMenuEnableEvent(bool isEnable, UnityEngine.Vector3 spawnPosition, Quaternion spawnRotation, UnityEngine.Vector3 spawnScale) {
            this.isEnable = isEnable;
            this.setSpawnLocation = true;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.spawnScale = spawnScale;
        }
    }
}
