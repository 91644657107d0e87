using UnityEngine;

namespace VRMeeting.DebugFunctions
{
    // Debug device living while the new lobby is shown, for checking the hand made avatars.
    public class DebugHandMadeAvatarDevice : MonoBehaviour
    {
    }
}
