/*
 * Carries a Texture and an isRtspMode flag that stays false unless the constructor is given true.
 */
using UnityEngine;

namespace VRMeeting.Events.UI {
    public class UpdateMirroringEvent {

        public readonly Texture texture;
        public readonly bool isRtspMode = false;

        public UpdateMirroringEvent(Texture texture, bool isRtspMode = false) {
            this.texture = texture;
            this.isRtspMode = isRtspMode;
        }
    }
}
