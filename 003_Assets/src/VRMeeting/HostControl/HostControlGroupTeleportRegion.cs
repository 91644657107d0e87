/*
 * Names a group-teleport region and exposes its spots and host spot, all set in the Inspector, and
 * draws them as editor gizmos.
 */
using UnityEngine;

namespace VRMeeting.HostControl
{
    public class HostControlGroupTeleportRegion : MonoBehaviour
    {
        [SerializeField] private string regionName;
        [SerializeField] private HostControlGroupTeleportLocation[] spots;
        [SerializeField] private HostControlGroupTeleportLocation hostSpot;

        public string GetRegionName()
        {
            return regionName;
        }

        /// <summary>
        /// Returns the serialized array itself, so a caller that changes its elements changes this
        /// component's spots.
        /// </summary>
        public HostControlGroupTeleportLocation[] GetSpots()
        {
            return spots;
        }

        public HostControlGroupTeleportLocation GetHostSpot()
        {
            return hostSpot;
        }

        /// <summary>
        /// Draws each spot as a yellow sphere of radius 0.2 with a one-unit line along its forward
        /// axis, then draws the host spot the same way in red. It expects spots, every entry in it
        /// and hostSpot to be assigned.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < spots.Length; i++)
            {
                Gizmos.DrawSphere(spots[i].transform.position, 0.2f);
                Gizmos.DrawLine(spots[i].transform.position, spots[i].transform.position + spots[i].transform.forward);
            }

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(hostSpot.transform.position, 0.2f);
            Gizmos.DrawLine(hostSpot.transform.position, hostSpot.transform.position + hostSpot.transform.forward);
        }
    }
}
