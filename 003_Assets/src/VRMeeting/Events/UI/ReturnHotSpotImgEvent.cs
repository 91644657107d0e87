/*
 * Carries one Texture reference, readonly once the constructor stores it.
 */
using UnityEngine;

namespace VRMeeting.Events.UI {
    public class ReturnHotSpotImgEvent {

        public readonly Texture texture;

        public ReturnHotSpotImgEvent(Texture texture) {
            this.texture = texture;
        }
    }
}
