using UnityEngine;

namespace VRMeeting.PositionValidation
{
    // Room device that carries the position validation of the local user.
    public class PositionValidationDevice : MonoBehaviour
    {
    }
}
