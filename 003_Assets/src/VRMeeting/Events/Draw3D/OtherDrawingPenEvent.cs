/*
 * Records one player's pen state, keyed by playerId: the pen and eraser open flags, the pen colour
 * and the active hand.
 */
using CommonComponent;

using UnityEngine;

namespace VRMeeting.Events.Draw3D {

    public class OtherDrawingPenEvent {
        public readonly string playerId;
        public readonly bool isPenOpened;
        public readonly Color penColor;
        public readonly bool isEraserOpened;
        public readonly Hand activedHand;

        public OtherDrawingPenEvent(string senderPlayerId, bool isPenOpened, Color penColor, bool isEraserOpened, int activedHand) {
            this.playerId = senderPlayerId;
            this.isPenOpened = isPenOpened;
            this.penColor = penColor;
            this.isEraserOpened = isEraserOpened;
            // The int is cast straight to Hand, so a value outside Hand's members passes through
            // unchecked.
            this.activedHand = (Hand)activedHand;
        }
    }
}
