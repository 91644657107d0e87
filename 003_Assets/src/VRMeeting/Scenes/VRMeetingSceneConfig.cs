using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Scenes
{
    // Names of the scenes of one platform: the fixed scenes and the room scenes, each room scene under its key
    // (the customScene key of the room; an empty key means the default room scene).
    [CreateAssetMenu(fileName = "VRMeetingSceneConfig", menuName = "VRMeeting/Scene Config")]
    public class VRMeetingSceneConfig : ScriptableObject
    {
        /// <summary>
        /// Keys are compared exactly, so case and spaces matter.
        /// </summary>
        [Serializable]
        public class RoomSceneEntry
        {
            public string key;
            public string sceneName;
        }

        [SerializeField]
        private string initSceneName = "InitializationScene";
        [SerializeField]
        private string userLoginSceneName = "UserLoginScene";
        [SerializeField]
        private string logoSceneName = "LogoScene";
        [SerializeField]
        private string vfbLobbySceneName = "LobbyScene";
        [SerializeField]
        private string defaultRoomSceneName = "RoomScene";
        [SerializeField]
        private List<RoomSceneEntry> roomScenes = new List<RoomSceneEntry>();

        public string InitSceneName { get { return initSceneName; } }
        public string UserLoginSceneName { get { return userLoginSceneName; } }
        public string LogoSceneName { get { return logoSceneName; } }
        public string VfbLobbySceneName { get { return vfbLobbySceneName; } }

        /// <summary>
        /// A null or empty key returns the default scene without a warning. An unknown key, or a
        /// matching entry with no scene name, falls back with a warning. With duplicate keys the
        /// first usable entry wins.
        /// </summary>
        public string RoomSceneName(string roomSceneKey)
        {
            if (!string.IsNullOrEmpty(roomSceneKey) && roomScenes != null)
            {
                foreach (RoomSceneEntry entry in roomScenes)
                {
                    if (entry != null && entry.key == roomSceneKey && !string.IsNullOrEmpty(entry.sceneName))
                    {
                        return entry.sceneName;
                    }
                }

                Debug.LogWarning("[VRMeetingSceneConfig::RoomSceneName] No room scene for key " + roomSceneKey + ", use " + defaultRoomSceneName);
            }

            return defaultRoomSceneName;
        }

        /// <summary>
        /// This is the reverse lookup; the first entry with the scene name wins. The default room
        /// scene gives an empty key unless it is also listed.
        /// </summary>
        public string RoomSceneKey(string sceneName)
        {
            if (!string.IsNullOrEmpty(sceneName) && roomScenes != null)
            {
                foreach (RoomSceneEntry entry in roomScenes)
                {
                    if (entry != null && entry.sceneName == sceneName)
                    {
                        return entry.key;
                    }
                }
            }

            return string.Empty;
        }
    }
}
