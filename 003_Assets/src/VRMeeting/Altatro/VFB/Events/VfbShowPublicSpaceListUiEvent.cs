using UnityEngine;

namespace VRMeeting.Altatro.VFB.Events
{
    // Asks to show the public space list ui.
    public class VfbShowPublicSpaceListUiEvent
    {
        /// <summary>
        /// The ui that opened the list. The detail ui passes it back on Back, so the list keeps the
        /// same origin.
        /// </summary>
        public readonly PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI openFromUi;
        public readonly Vector3 position;
        public readonly Vector3 rotation;

        public VfbShowPublicSpaceListUiEvent(PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inOpenFromUi, Vector3 inPosition, Vector3 inRotation)
        {
            openFromUi = inOpenFromUi;
            position = inPosition;
            rotation = inRotation;
        }
    }
}
