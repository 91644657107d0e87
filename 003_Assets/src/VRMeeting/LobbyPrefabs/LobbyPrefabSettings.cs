using UnityEngine;

namespace VRMeeting.LobbyPrefabs
{
    /// <summary>
    /// Asset holding the lobby prefabs, loaded by VRMeetingPrefabLoaderPolicy.
    /// </summary>
    public class LobbyPrefabSettings : ScriptableObject
    {
    }
}
