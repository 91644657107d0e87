using UnityEngine;
using VRMeeting.Altatro.VFB.UI;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the create session ui.
    public class VfbShowCreateSessionUiEvent
    {
        /// <summary>
        /// The placement of the ui. pos and rot are always given together by the sender.
        /// </summary>
        public readonly Vector3 pos;
        public readonly Vector3 rot;
        public readonly VfbDynamicSessionUiModel data;
        /// <summary>
        /// True when the ui is shown again after a create or update did not succeed.
        /// </summary>
        public readonly bool isCreateOrUpdateFailedBack;

        public VfbShowCreateSessionUiEvent(Vector3 inPos, Vector3 inRot, VfbDynamicSessionUiModel inData, bool inIsCreateOrUpdateFailedBack)
        {
            pos = inPos;
            rot = inRot;
            data = inData;
            isCreateOrUpdateFailedBack = inIsCreateOrUpdateFailedBack;
        }
    }
}
