/*
 * Carries a Transform in a public field that is writable, not readonly.
 */
using UnityEngine;

namespace VRMeeting.Events.UI
{
    public class RetrieveMainMenuEvent
    {
        public Transform mainMenuTrans;

        public RetrieveMainMenuEvent(Transform inTrans)
        {
            mainMenuTrans = inTrans;
        }
    }
}
