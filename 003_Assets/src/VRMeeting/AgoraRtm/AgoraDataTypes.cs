using Newtonsoft.Json;
using UnityEngine;

namespace VRMeeting.AgoraRtm
{
    /// <summary>
    /// Owner status enum.
    /// </summary>
    public enum OwnerStatus
    {
        /// <summary>
        /// Both enums here start at one, so a default zero value names no member.
        /// </summary>
        Online = 1,
        Busy,
        DoNotDisturb,
        Offline,
        Unknown
    }

    /// <summary>
    /// Deny response.
    /// </summary>
    public enum DenyResponse
    {
        Refused = 1,
        ReachMaxUsers,
        Failure,
        OwnerIsLeft
    }
}
