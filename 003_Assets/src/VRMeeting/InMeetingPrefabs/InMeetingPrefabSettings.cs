using UnityEngine;

namespace VRMeeting.InMeetingPrefabs
{
    /// <summary>
    /// Asset holding the in-meeting prefabs, loaded by VRMeetingPrefabLoaderPolicy.
    /// </summary>
    public class InMeetingPrefabSettings : ScriptableObject
    {
    }
}
