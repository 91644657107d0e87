using UnityEngine;

namespace VRMeeting
{
    // Clock card placed in a meeting room; the non-VR spawn point faces it when the room has no spawn anchors.
    public class ClockCard : MonoBehaviour
    {
    }
}
