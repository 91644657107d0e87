/*
 * Event carrying an annotation guid and six private floats for position and rotation. Each one is
 * read through its own get-only property, PosX to RotZ, so the values are fixed once constructed.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    public class VRMeetingMultiplayerUpdateAnnotationTransformEvent : VRMeetingMultiplayerBaseEvent {
        readonly string annoGuid;
        readonly float posX;
        readonly float posY;
        readonly float posZ;
        readonly float rotX;
        readonly float rotY;
        readonly float rotZ;

        public string AnnotationGuid {
            get => annoGuid;
        }

        public float PosX {
            get => posX;
        }

        public float PosY {
            get => posY;
        }

        public float PosZ {
            get => posZ;
        }

        public float RotX {
            get => rotX;
        }

        public float RotY {
            get => rotY;
        }

        public float RotZ {
            get => rotZ;
        }

        /// <summary>
        /// The six floats fill posX, posY, posZ, then rotX, rotY, rotZ in argument order. Because
        /// all are float, passing them in a different order still compiles and stores the wrong
        /// axes.
        /// </summary>
        public VRMeetingMultiplayerUpdateAnnotationTransformEvent(string senderPlayerId, string inAnnoGuid, float inPosX, float inPosY, float inPosZ,
            float inRotX, float inRotY, float inRotZ) : base(senderPlayerId) {
            annoGuid = inAnnoGuid;
            posX = inPosX;
            posY = inPosY;
            posZ = inPosZ;
            rotX = inRotX;
            rotY = inRotY;
            rotZ = inRotZ;
        }
    }
}
