/*
 * A MenuView subclass with no members of its own, so it behaves exactly as MenuView does.
 */
using UnityEngine;

namespace VRMeeting {
    namespace Menu
    {
        public class TeleportPanelMenuView : MenuView
        {

        }
    }
}
