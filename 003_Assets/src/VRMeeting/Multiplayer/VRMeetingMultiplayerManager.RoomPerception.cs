using UnityEngine;
using VRMeeting.AR.ScenePerception;

namespace VRMeeting.Multiplayer
{
    // Sharing the planes of the real room of a mixed reality user with the other players
    // (the request for them and their show/hide state are in the room features).
    public partial class VRMeetingMultiplayerManager
    {
        /// <summary>
        /// Sends the root pose and every plane's pose. Each pose is split into parallel arrays with
        /// one float per component, so index i of every array describes the same plane.
        /// </summary>
        public void SendRoomPerceptionObjectMessage(Transform inRoomRootTransform, ScenePlane[] inRoomObjects)
        {
            // A null root or a null array sends nothing. An empty array still sends a message with
            // zero planes.
            if (null == inRoomRootTransform || null == inRoomObjects)
            {
                Debug.LogWarning("[VRMeetingMultiplayerManager][SendRoomPerceptionObjectMessage] No room objects");
                return;
            }

            VRMeetingMultiplayerRoomPerceptionObjectMessage message = new VRMeetingMultiplayerRoomPerceptionObjectMessage(GetLocalPlayerId(), GetSendMessageSerialNum());
            Vector3 rootPos = inRoomRootTransform.position;
            Quaternion rootRot = inRoomRootTransform.rotation;
            message.rootPosX = rootPos.x;
            message.rootPosY = rootPos.y;
            message.rootPosZ = rootPos.z;
            message.rootRotX = rootRot.x;
            message.rootRotY = rootRot.y;
            message.rootRotZ = rootRot.z;
            message.rootRotW = rootRot.w;

            int count = inRoomObjects.Length;
            message.planeLabels = new int[count];
            message.posXs = new float[count];
            message.posYs = new float[count];
            message.posZs = new float[count];
            message.rotXs = new float[count];
            message.rotYs = new float[count];
            message.rotZs = new float[count];
            message.rotWs = new float[count];
            for (int i = 0; i < count; ++i)
            {
                // The label is sent as an int and cast back to PlaneLabel on receipt, so both ends
                // need the same enum values.
                message.planeLabels[i] = (int)inRoomObjects[i].planeLabel;
                message.posXs[i] = inRoomObjects[i].pose.position.x;
                message.posYs[i] = inRoomObjects[i].pose.position.y;
                message.posZs[i] = inRoomObjects[i].pose.position.z;
                message.rotXs[i] = inRoomObjects[i].pose.rotation.x;
                message.rotYs[i] = inRoomObjects[i].pose.rotation.y;
                message.rotZs[i] = inRoomObjects[i].pose.rotation.z;
                message.rotWs[i] = inRoomObjects[i].pose.rotation.w;
            }
            SendVRMeetingMessage(VRMeetingMultiplayerMessageId.VRMeetingMultiplayerMessageRoomPerceptionObject, message);
        }

        // Rebuilds the planes of another player's room from his message and hands them on.
        private void OnRoomPerceptionObjectMessage(VRMeetingMultiplayerRoomPerceptionObjectMessage m)
        {
            // Missing labels give zero planes. The position and rotation arrays are read by the
            // label count, so they must be at least that long.
            int count = null == m.planeLabels ? 0 : m.planeLabels.Length;
            ScenePlane[] planes = new ScenePlane[count];
            for (int i = 0; i < count; ++i)
            {
                planes[i].planeLabel = (PlaneLabel)m.planeLabels[i];
                planes[i].pose.position = new Vector3(m.posXs[i], m.posYs[i], m.posZs[i]);
                planes[i].pose.rotation = new Quaternion(m.rotXs[i], m.rotYs[i], m.rotZs[i], m.rotWs[i]);
            }
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.AR.OtherPlayerShareRoomObjectEvent(m.senderPlayerId, planes,
                new Vector3(m.rootPosX, m.rootPosY, m.rootPosZ), new Quaternion(m.rootRotX, m.rootRotY, m.rootRotZ, m.rootRotW)));
        }
    }
}
