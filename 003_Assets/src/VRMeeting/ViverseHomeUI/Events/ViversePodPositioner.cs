using UnityEngine;

namespace VRMeeting.ViverseHomeUI.Events
{
    // Marks a place of the home scene where a pod stands.
    public class ViversePodPositioner : MonoBehaviour
    {
    }
}
