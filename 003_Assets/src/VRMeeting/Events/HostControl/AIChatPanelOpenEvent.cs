/*
 * Carries one GameObject reference, readonly after the constructor stores it.
 */
using UnityEngine;

namespace VRMeeting.Events.HostControl
{
    public class AIChatPanelOpenEvent
    {
        public readonly GameObject go;

        public AIChatPanelOpenEvent(GameObject go)
        {
            this.go = go;
        }
    }
}
