using UnityEngine;

namespace VRMeeting.NameCard
{
    // Room device that carries the name card logic of the meeting room.
    public class NameCardDevice : MonoBehaviour
    {
    }
}
