using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.CustomScene
{
    // Hands the stage / spatial voice regions and their voice audio settings of a custom scene to the subregion manager.
    public class RoomSoundSettingDevice : MonoBehaviour
    {
        public void SetCustomSceneData(CustomSceneRoomSoundSettingData inData, Transform inSettingRoot)
        {
            Debug.Log("[RoomSoundSettingDevice][SetCustomSceneData][Enter]");
            if (null == inData || null == VRMeetingUserSubregionManager.instance)
            {
                Debug.LogWarning("[RoomSoundSettingDevice][SetCustomSceneData][Leave] No data or no subregion manager");
                return;
            }

            var manager = VRMeetingUserSubregionManager.instance;
            // A null definition array becomes an empty list, so the manager always receives a list
            // and earlier regions are replaced by none.
            manager.SetCastScreenRegion(new List<string>(inData.castScreenRegionDefinitions ?? new string[0]));
            manager.SetSpatialVoiceRegion(new List<string>(inData.spatialVoiceRegionDefinitions ?? new string[0]));

            var settings = new List<SpatialVoiceRegionSetting>();
            if (null != inData.spatialVoiceRegionSettings)
            {
                foreach (var pair in inData.spatialVoiceRegionSettings)
                {
                    // A null pair gets a null name, so FindAudioSource returns null and the pair
                    // is skipped before its regionId is read.
                    AudioSource audioSource = FindAudioSource(inSettingRoot, pair == null ? null : pair.voiceAudioSourceSettingTransName);
                    if (null != audioSource)
                    {
                        settings.Add(new SpatialVoiceRegionSetting(pair.regionId, audioSource));
                    }
                }
            }
            // Called even when no setting resolved, which hands the manager an empty list.
            manager.SetSpatialVoiceRegionSettings(settings);

            AudioSource defaultAudioSource = FindAudioSource(inSettingRoot, inData.defaultVoiceAudioSourceSettingTransName);
            // SetDefaultVoiceAudioSourceSetting is only called when the named source is found
            // under the root.
            if (null != defaultAudioSource)
            {
                manager.SetDefaultVoiceAudioSourceSetting(defaultAudioSource);
            }
            Debug.Log("[RoomSoundSettingDevice][SetCustomSceneData][Leave]");
        }

        /// <summary>
        /// Every key becomes a spatial voice region; cast screen regions are not set here, and a
        /// null list sets both region lists to empty.
        /// </summary>
        public void SetCustomSceneDataByVisualScripting(AudioSource inDefaultAudioSource, List<KeyValuePair<string, AudioSource>> inRegionAudioSources)
        {
            if (null == VRMeetingUserSubregionManager.instance)
            {
                Debug.LogWarning("[RoomSoundSettingDevice][SetCustomSceneDataByVisualScripting] No subregion manager");
                return;
            }

            var regions = new List<string>();
            var settings = new List<SpatialVoiceRegionSetting>();
            if (null != inRegionAudioSources)
            {
                foreach (var pair in inRegionAudioSources)
                {
                    regions.Add(pair.Key);
                    // Unlike SetCustomSceneData, an entry is added even when its audio source is
                    // null.
                    settings.Add(new SpatialVoiceRegionSetting(pair.Key, pair.Value));
                }
            }

            var manager = VRMeetingUserSubregionManager.instance;
            manager.SetSpatialVoiceRegion(regions);
            manager.SetSpatialVoiceRegionSettings(settings);
            if (null != inDefaultAudioSource)
            {
                manager.SetDefaultVoiceAudioSourceSetting(inDefaultAudioSource);
            }
        }

        private static AudioSource FindAudioSource(Transform inRoot, string inTransName)
        {
            if (null == inRoot || string.IsNullOrEmpty(inTransName))
            {
                return null;
            }

            // Transform.Find only searches below the given root, by child name or slash-separated
            // path, not the whole scene.
            Transform trans = inRoot.Find(inTransName);
            return null == trans ? null : trans.GetComponent<AudioSource>();
        }
    }
}
