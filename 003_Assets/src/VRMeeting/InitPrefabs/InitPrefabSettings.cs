using UnityEngine;

namespace VRMeeting.InitPrefabs
{
    /// <summary>
    /// Asset holding the init prefabs, loaded by VRMeetingPrefabLoaderPolicy.
    /// </summary>
    public class InitPrefabSettings : ScriptableObject
    {
    }
}
