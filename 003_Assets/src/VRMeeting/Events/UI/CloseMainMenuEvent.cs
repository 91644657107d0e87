/*
 * A fieldless type marked System.Serializable, so its type is the whole message.
 */
using UnityEngine;

namespace VRMeeting.Events.UI
{
    [System.Serializable]
    public class CloseMainMenuEvent
    {
        public CloseMainMenuEvent() { }
    }
}
