/*
 * Carries a Hand plus a spawn position, rotation and scale for an emoji option menu, all in
 * readonly fields.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.Emoji {

    public class CreateEmojiOptionMenuEvent {
        public readonly Hand handId;
        public readonly bool setSpawnLocation;
        public readonly UnityEngine.Vector3 spawnPosition;
        public readonly Quaternion spawnRotation;
        public readonly UnityEngine.Vector3 spawnScale;

        public CreateEmojiOptionMenuEvent(Hand handId, bool setSpawnLocation, UnityEngine.Vector3 spawnPosition, Quaternion spawnRotation, UnityEngine.Vector3 spawnScale) {
            this.handId = handId;
            // The flag comes from the caller and is not inferred, so the spawn values are stored
            // whatever it says.
            this.setSpawnLocation = setSpawnLocation;
            this.spawnPosition = spawnPosition;
            this.spawnRotation = spawnRotation;
            this.spawnScale = spawnScale;
        }
    }
}
