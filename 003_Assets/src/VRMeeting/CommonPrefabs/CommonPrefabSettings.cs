using UnityEngine;

namespace VRMeeting.CommonPrefabs
{
    /// <summary>
    /// Asset holding the common prefabs, loaded by VRMeetingPrefabLoaderPolicy.
    /// </summary>
    public class CommonPrefabSettings : ScriptableObject
    {
    }
}
