/*
 * Tracks, per user id, which voice effects are active and at what volume, and reduces that set to
 * one playback volume for that user's voice. SetVoiceEffectEnable updates the user's list through
 * UpdateCurrentVoiceEffect, which returns the active effect with the lowest enum value. It then
 * passes that effect's volume, or DefaultVolume when none is active, to
 * VRMeetingVoiceChatManager.instance.SetOthersVoiceChatVolume.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting
{
    public class VRAvatarVoiceEffectManager : MonoBehaviour
    {
        private static VRAvatarVoiceEffectManager _instance;
        public static VRAvatarVoiceEffectManager instance
        {
            get
            {
                // Unity's overloaded bool check also treats a destroyed component as missing, so a
                // destroyed instance is looked up again.
                if (!_instance)
                {
                    // Find the singleton
                    _instance = FindObjectOfType(typeof(VRAvatarVoiceEffectManager)) as VRAvatarVoiceEffectManager;
                    // With no component in the scene, one is created on a new GameObject that is
                    // kept across scene loads.
                    if (!_instance)
                    {
                        Debug.LogError("There need to be one active "
                                       + "VRAvatarVoiceEffectManager script on a GameObject in your scene.");
                        // Create a GameObject to insert component
                        GameObject obj = new GameObject("VRAvatarVoiceEffectManager");
                        _instance = obj.AddComponent<VRAvatarVoiceEffectManager>();
                        DontDestroyOnLoad(obj);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Declaration order sets priority: a lower value wins in UpdateCurrentVoiceEffect, and Max
        /// serves as a start value above every real effect.
        /// </summary>
        public enum VoiceEffectType
        {
            None = -1,
            PrivateTalk,
            SafeZone,
            Tutorial,
            Meditation,
            Others,
            Max
        }

        [System.Serializable]
        public class VoiceEffectData
        {
            public VoiceEffectType voiceEffectType;
            public float volume;

            public VoiceEffectData(VoiceEffectType voiceEffectType, float volume)
            {
                this.voiceEffectType = voiceEffectType;
                this.volume = volume;
            }
        }

        public const float DefaultVolume = 1;

        /// <summary>
        /// Each list holds at most one entry per effect type, because enabling skips a type that is
        /// already present.
        /// </summary>
        [SerializeField] private Dictionary<string, List<VoiceEffectData>> avatarVoiceEffectTable = new Dictionary<string, List<VoiceEffectData>>();

        void Awake()
        {
            // The component that wakes last replaces any reference found or created earlier.
            _instance = this;
        }

        public void SetVoiceEffectEnable(string userId, VoiceEffectType voiceEffectType, float volume, bool isEnable)
        {
            Debug.Log(
                $"[VRMeetingVoiceChatManager::SetVoiceEffectEnable] userId: {userId} voiceEffectType: {voiceEffectType} volume: {volume} isEnable: {isEnable}");
            VoiceEffectData currentVoiceEffectData = UpdateCurrentVoiceEffect(userId, voiceEffectType, volume, isEnable);
            VoiceEffectType currentVoiceEffectType = currentVoiceEffectData != null ? currentVoiceEffectData.voiceEffectType : VoiceEffectType.None;
            // With no active effect the user's voice goes back to DefaultVolume, which is 1.
            float currentVolume = currentVoiceEffectData != null ? currentVoiceEffectData.volume : DefaultVolume;
            Debug.Log(
                $"[VRMeetingVoiceChatManager::SetVoiceEffectEnable] currentVoiceEffectData voiceEffectType: {currentVoiceEffectType} volume: {currentVolume}");
            VRMeetingVoiceChatManager.instance.SetOthersVoiceChatVolume(userId, currentVolume);
        }

        private VoiceEffectData UpdateCurrentVoiceEffect(string userId, VoiceEffectType voiceEffectType, float volume,
            bool isEnable)
        {
            List<VoiceEffectData> voiceEffectDataList;
            if (avatarVoiceEffectTable.ContainsKey(userId))
            {
                voiceEffectDataList = avatarVoiceEffectTable[userId];
            }
            else
            {
                voiceEffectDataList = new List<VoiceEffectData>();
                avatarVoiceEffectTable.Add(userId, voiceEffectDataList);
            }

            if (isEnable)
            {
                bool isVoiceEffectAdded = false;
                foreach (var voiceEffectData in voiceEffectDataList)
                {
                    if (voiceEffectData.voiceEffectType == voiceEffectType)
                    {
                        isVoiceEffectAdded = true;
                        break;
                    }
                }

                // Enabling a type that is already listed keeps its first volume; the new volume is
                // ignored.
                if (!isVoiceEffectAdded)
                {
                    var voiceEffectData = new VoiceEffectData(voiceEffectType, volume);
                    voiceEffectDataList.Add(voiceEffectData);
                }
            }
            else
            {
                foreach (var voiceEffectData in voiceEffectDataList)
                {
                    if (voiceEffectData.voiceEffectType == voiceEffectType)
                    {
                        // The break is needed: after Remove, continuing the foreach over the
                        // changed list would throw.
                        voiceEffectDataList.Remove(voiceEffectData);
                        break;
                    }
                }
            }

            // An empty list yields null, but the user's empty list stays in the table.
            if (voiceEffectDataList.Count <= 0)
            {
                return null;
            }

            // Example: with [Meditation 0.3, SafeZone 0.5], SafeZone (1) is below Max and is
            // taken; Meditation (3) is not below 1, so volume 0.5 is returned.
            var currentVoiceEffect = new VoiceEffectData(VoiceEffectType.Max, 0);
            foreach (var voiceEffect in voiceEffectDataList)
            {
                if (voiceEffect.voiceEffectType < currentVoiceEffect.voiceEffectType)
                {
                    currentVoiceEffect = voiceEffect;
                }
            }

            return currentVoiceEffect;
        }
    }
}
