using UnityEngine;
using VRMeeting.Altatro.DynamicSession;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the info ui of dynamic sessions.
    public class VfbShowDynamicSessionInfoUiEvent
    {
        public readonly Vector3 pos;
        public readonly Vector3 rot;
        /// <summary>
        /// The sessions listed in the info ui. roomId, spaceName and customSceneName describe where
        /// they belong.
        /// </summary>
        public readonly DynamicSessionDataArray sessionDatas;
        /// <summary>
        /// These strings are passed through as given. The ui reads them for display and lookup.
        /// </summary>
        public readonly string roomId;
        public readonly string spaceName;
        public readonly string customSceneName;

        public VfbShowDynamicSessionInfoUiEvent(Vector3 inPos, Vector3 inRot, DynamicSessionDataArray inSessionDatas, string inRoomId, string inSpaceName, string inCustomSceneName)
        {
            pos = inPos;
            rot = inRot;
            sessionDatas = inSessionDatas;
            roomId = inRoomId;
            spaceName = inSpaceName;
            customSceneName = inCustomSceneName;
        }
    }
}
