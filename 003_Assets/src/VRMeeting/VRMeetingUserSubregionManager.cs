/*
 * Tracks which subregion the local user and each other user are in, and answers voice and
 * cast-screen questions from that data. Bus events update the local region and a dictionary that
 * maps each other user's id to a region id; a user is removed from it when they leave the room.
 * Other code supplies the spatial voice region list, the cast screen region list, the per-region
 * voice settings and a default AudioSource through the setters. The query methods compare region
 * ids as strings against these stores. Reset clears the tracked positions but leaves the
 * configured lists in place.
 */
using System;
using System.Collections.Generic;

using Photon.Pun;
using Photon.Realtime;
using SocketIO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BRARIBEX.UnityPlugin.Vive;
using Tellemex;
using ViverseVREventSystem;
using TMPro;
using ViverseVR.Domain;
using Newtonsoft.Json;
using Grpc.Core;
using Inworld;
using UniRx;

namespace VRMeeting
{
    public class VRMeetingUserSubregionManager : MonoBehaviour
    {
        // Spatial voice settings for each subregion
        List<SpatialVoiceRegionSetting> spatialVoiceRegionsSettings = new List<SpatialVoiceRegionSetting>();
        // Spatial voice regions list
        List<string> spatialVoiceRegions = new List<string>();
        // Cast screen regions list
        List<string> castScreenRegions = new List<string>();

        // Contain user regions of other user the local player in 
        Dictionary<string, string> otherUserSubregion = new Dictionary<string, string>();

        // For distance-based spatial voice if local or other players are outside spatial voice region to hear.
        AudioSource defaultVoiceAudioSourceSetting;

        // Self Subregion Id
        private string currentSelfRegion;

        /// <summary>
        /// Null until the first EnterSubregionEvent arrives and string.Empty after Reset.
        /// </summary>
        public string CurrentSelfRegion => currentSelfRegion;

        private static VRMeetingUserSubregionManager _instance;

        public static VRMeetingUserSubregionManager instance
        {
            get
            {
                if (_instance == null)
                {
                    // The lookup works the same way as the other singleton: it searches the scene
                    // only when the cache is null or destroyed, and returns null after logging an
                    // error if no instance is found.
                    _instance = FindObjectOfType(typeof(VRMeetingUserSubregionManager)) as VRMeetingUserSubregionManager;
                    if (_instance == null)
                    {
                        Debug.LogError("There need to be one active VRMeetingUserSubregionManager script on a GameObject in your scene.");
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Region tracking happens only while the component is enabled; events that arrive while it
        /// is disabled are missed and are not replayed.
        /// </summary>
        void OnEnable()
        {
            // For listening other user entering subregion
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.RoomSubregion.EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.RoomSubregion.OtherPlayerEnterSubregionEvent>(OnOtherPlayerEnterSubregion);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.RoomSubregion.EnterSubregionEvent>(OnLocalPlayerEnterSubregion);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.RoomSubregion.OtherPlayerEnterSubregionEvent>(OnOtherPlayerEnterSubregion);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        }

        private void OnLocalPlayerEnterSubregion(VRMeeting.Events.RoomSubregion.EnterSubregionEvent theEvent)
        {
            Debug.Log("[VRMeetingUserSubregionManager][OnLocalPlayerEnterSubregion] Local user entered region: " + theEvent.regionId);
            // Overwrites the previous region and keeps no history.
            currentSelfRegion = theEvent.regionId;
        }

        private void OnOtherPlayerEnterSubregion(VRMeeting.Events.RoomSubregion.OtherPlayerEnterSubregionEvent theEvent)
        {
            Debug.Log("[VRMeetingUserSubregionManager][OnOtherPlayerEnterSubregion] Other user: " + theEvent.userId + " entered region: " + theEvent.regionId);

            // This is an upsert, so the latest region wins. Example: user "u1" entering "A" and
            // then "B" leaves only u1 → B.
            if (otherUserSubregion.ContainsKey(theEvent.userId))
            {
                otherUserSubregion[theEvent.userId] = theEvent.regionId;
            }
            else
            {
                otherUserSubregion.Add(theEvent.userId, theEvent.regionId);
            }
        }

        private void OnOtherPlayerLeftRoom(VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent eventArg)
        {
            // Clean up subregion
            if (otherUserSubregion.ContainsKey(eventArg.user.Profile.Id))
            {
                // Users who never reported a region are not in the map, so for them nothing
                // happens here.
                otherUserSubregion.Remove(eventArg.user.Profile.Id);
            }
        }

        /// <summary>
        /// Only the tracked regions are cleared. The region lists, the voice settings and the
        /// default AudioSource stay as configured.
        /// </summary>
        public void Reset()
        {
            Debug.Log("[VRMeetingUserSubregionManager][Reset]");
            otherUserSubregion.Clear();
            currentSelfRegion = string.Empty;
        }

        // Setup spatial voice regions
        public void SetSpatialVoiceRegion(List<string> regions)
        {
            // Stores the caller's list reference rather than a copy, so later changes to that list
            // show up here. IsSpatialVoiceRegion calls Contains on it, so it must not be null.
            spatialVoiceRegions = regions;
        }

        // Setup cast screen regions
        public void SetCastScreenRegion(List<string> regions)
        {
            // Also stored by reference, and the cast-screen queries call Contains on it, so a null
            // list would make them throw.
            castScreenRegions = regions;
        }

        // Setup spatial voice region settings
        public void SetSpatialVoiceRegionSettings(List<SpatialVoiceRegionSetting> regionSettings)
        {
            // A null list is allowed here: GetSpatialVoiceRegionSetting checks for it and returns
            // the default.
            spatialVoiceRegionsSettings = regionSettings;
        }

        public void SetDefaultVoiceAudioSourceSetting(AudioSource audioSource)
        {
            defaultVoiceAudioSourceSetting = audioSource;
        }

        /// <summary>
        /// Example: if the local user is in "A" and the other user is mapped to "B", this returns
        /// false. If both are in "A", or the other user has no entry, it returns true.
        /// </summary>
        public bool IsLocalUserSameSubregionWithOtherUser(string otherUserId)
        {
            if (!otherUserSubregion.ContainsKey(otherUserId))
            {
                // A user with no reported region counts as sharing the local region.
                return true;
            }

            if (currentSelfRegion != otherUserSubregion[otherUserId])
            {
                return false;
            }

            return true;
        }

        public List<string> GetOtherUsersByRegion(string regionId)
        {
            // A fresh list is built on each call. It is empty when nobody matches, never includes
            // the local user, and follows the dictionary's enumeration order.
            List<string> otherUserIds = new List<string>();

            foreach (KeyValuePair<string, string> otherUser in otherUserSubregion)
            {
                if (otherUser.Value == regionId)
                {
                    otherUserIds.Add(otherUser.Key);
                }
            }

            return otherUserIds;
        }

        public string GetOtherUserSubregionId(string userId)
        {
            if (otherUserSubregion.ContainsKey(userId))
            {
                return otherUserSubregion[userId];
            }

            // A missing user returns string.Empty instead of throwing, so callers need to handle
            // an empty id.
            Debug.LogError("[VRMeetingUserSubregionManager][GetOtherUserSubregionId] User " + userId + " subregion not found.");
            return string.Empty;
        }

        public bool IsLocalUserInCastScreenRegion()
        {
            // Uses the local region as last set, so this is false while that region is not in the
            // cast screen list.
            return castScreenRegions.Contains(CurrentSelfRegion);
        }

        public bool IsSpatialVoiceRegion(string regionId)
        {
            return spatialVoiceRegions.Contains(regionId);
        }

        public bool IsCastScreenRegion(string regionId)
        {
            return castScreenRegions.Contains(regionId);
        }

        public AudioSource GetSpatialVoiceRegionSetting(string regionId)
        {
            // The default is returned even when SetDefaultVoiceAudioSourceSetting was never
            // called, in which case the result is null.
            if (spatialVoiceRegionsSettings == null)
            {
                Debug.Log("[VRMeetingUserSubregionManager][GetSpatialVoiceRegionSetting] Spatial voice regions settings is null. Return default setting.");
                return defaultVoiceAudioSourceSetting;
            }

            // A linear scan where the first entry with a matching regionId wins, so later
            // duplicates for the same region are ignored.
            foreach (SpatialVoiceRegionSetting regionSetting in spatialVoiceRegionsSettings)
            {
                if (regionSetting.regionId == regionId)
                {
                    Debug.Log("[VRMeetingUserSubregionManager][GetSpatialVoiceRegionSetting] Found spatial voice region setting.");
                    return regionSetting.voiceAudioSourceSetting;
                }
            }

            Debug.Log("[VRMeetingUserSubregionManager][GetSpatialVoiceRegionSetting] Spatial voice region setting not found. Return default setting.");
            return defaultVoiceAudioSourceSetting;
        }
    }
}
