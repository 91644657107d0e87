/*
 * Event carrying an annotation guid and two corner points, upper-left and bottom-right, as four
 * private floats. Each value has a get-only property, so nothing can change it after construction.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerUpdateAnnotationScaleEvent : VRMeetingMultiplayerBaseEvent {
        readonly string annoGuid;
        readonly float upperLeftCornerX;
        readonly float upperLeftCornerY;
        readonly float bottomRightCornerX;
        readonly float bottomRightCornerY;

        public string AnnotationGuid {
            get => annoGuid;
        }

        public float UpperLeftCornerX {
            get => upperLeftCornerX;
        }

        public float UpperLeftCornerY {
            get => upperLeftCornerY;
        }
        
        public float BottomRightCornerX {
            get => bottomRightCornerX;
        }

        public float BottomRightCornerY {
            get => bottomRightCornerY;
        }
        
        /// <summary>
        /// Stores the corners exactly as passed. For example, an upper-left point of (0.2, 0.8) and
        /// a bottom-right point of (0.6, 0.3) are kept as those four numbers. Nothing here requires
        /// the upper-left x to be smaller than the bottom-right x.
        /// </summary>
        public VRMeetingMultiplayerUpdateAnnotationScaleEvent(string senderPlayerId, string inAnnoGuid, float inUpperLeftCornerX, float inUpperLeftCornerY, float inBottomRightCornerX, float inBottomRightCornerY) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            upperLeftCornerX = inUpperLeftCornerX;
            upperLeftCornerY = inUpperLeftCornerY;
            bottomRightCornerX = inBottomRightCornerX;
            bottomRightCornerY = inBottomRightCornerY;
        }
    }
}
