/*
 * Empty component that marks a teleport spot by its transform.
 */
using UnityEngine;

namespace VRMeeting.HostControl
{
    public class HostControlGroupTeleportLocation : MonoBehaviour
    {
    }
}
