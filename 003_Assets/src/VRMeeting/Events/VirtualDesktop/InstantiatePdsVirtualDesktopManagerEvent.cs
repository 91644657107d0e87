/*
 * Message with no fields; receivers can act only on its type.
 */
using UnityEngine;

namespace VRMeeting.Events.VirtualDesktop{
    public class InstantiatePdsVirtualDesktopManagerEvent{
        public InstantiatePdsVirtualDesktopManagerEvent(){
        }
    }
}
