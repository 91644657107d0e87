/*
 * Asks GroupTeleportSummonDevice to summon the listed users. targetPosition, when given, centers
 * the spot grid, and subregion limits spots only when a position is set too. Without a position,
 * the summoner's head is the center.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.RoomSubregion;

namespace VRMeeting.GroupTeleportSummon
{
    public class RequestToSummonUserEvent
    {
        public readonly List<string> targetUserList;

        public readonly Vector3? targetPosition;

        public readonly ISubregion subregion;

        public RequestToSummonUserEvent(List<string> targetUserList, Vector3? targetPosition=null, ISubregion subregion=null)
        {
            this.targetUserList = targetUserList;
            this.targetPosition = targetPosition;
            this.subregion = subregion;
        }
    }
}
