/*
 * Holds Spots, a map from string keys to integer values, with no logic of its own.
 */
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.GroupTeleport
{
    public class GroupTeleportSpecifySpotData
    {
        public Dictionary<string, int> Spots;
    }
}
