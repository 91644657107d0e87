/*
 * A MonoBehaviour with no members; attached, it adds no behaviour.
 */
using UnityEngine;

namespace VRMeeting.BasketballHoop
{
    public class BasketballHoopCollisionHandler : MonoBehaviour
    {
        
    }
}
