/*
 * Shows clocks for the local player and for remote players who allow location sharing, grouping
 * players with the same UTC offset onto one text card that lists their distinct place names. On
 * first enable it creates the container card, records the local player's place and offset,
 * subscribes to clock, player-left and settings events, and then broadcasts a request and its own
 * response. Incoming responses go through SpawnSubCard and removals through DespawnSubCard. Both
 * edit clockCardInfos, which Update reads each frame to place every card at the slot matching its
 * index and to refresh its time and names. Emptied text objects are deactivated and pooled for
 * reuse. Pausing the app sends a removal for the local user, and resuming sends its response
 * again.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting;
using VRMeeting.Events.Clock;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.PDS;
using VRMeeting.Multiplayer;

public class CampusClockCard : MonoBehaviour
{
    #region ClockCardInfoClass
    /// <summary>
    /// Pairs a player id with the place name to show. When the same player reports a new name, the
    /// name on this object is overwritten.
    /// </summary>
    class PlayerInfo
    {
        public string playerId;
        public string countryName;

        public PlayerInfo(string playerId, string countryName)
        {
            this.playerId = playerId;
            this.countryName = countryName;
        }
    }

    /// <summary>
    /// One displayed text card and the players who share its utcOffset. Longitude and latitude are
    /// filled only on selfClockCardInfo, which sends them on resume.
    /// </summary>
    class ClockCardInfo
    {
        public List<PlayerInfo> playerInfos = new List<PlayerInfo>();
        public GameObject clockCardText;
        public TextMeshPro timeText;
        public TextMeshPro countryNameText;
        public int utcOffset;
        public float longitude;
        public float latitude;

        /// <summary>
        /// Linear search by exact id match; returns the first match, or null.
        /// </summary>
        public PlayerInfo FindPlayerInfo(string playerId)
        {
            for (int i = 0; i < playerInfos.Count; ++i)
            {
                var playerInfo = playerInfos[i];
                if (playerInfos[i].playerId == playerId)
                {
                    return playerInfo;
                }
            }

            return null;
        }
    }
    #endregion

    /// <summary>
    /// Slot poses for the cards: the card at index i in clockCardInfos copies slot i's local
    /// position and rotation each Update. Cards with an index past the array keep their spawn pose.
    /// </summary>
    [SerializeField]
    private Transform[] timeTextTransform;

    public GameObject clockCardPrefab;
    public GameObject clockCardTextPrefab;

    private bool isInit;
    private GameObject clockCard;
    /// <summary>
    /// Not itself in clockCardInfos. Its first PlayerInfo object is passed to SpawnSubCard and
    /// stored by reference, so renaming it in OnEnable also changes the name on the displayed card.
    /// </summary>
    private ClockCardInfo selfClockCardInfo = new ClockCardInfo();
    private List<ClockCardInfo> clockCardInfos = new List<ClockCardInfo>();
    /// <summary>
    /// Deactivated text objects from emptied cards; they are taken from index 0 before a new one is
    /// instantiated.
    /// </summary>
    private List<GameObject> recycledClockCardTexts = new List<GameObject>();
    /// <summary>
    /// Scratch set cleared for each card in Update so that repeated names are listed once; the
    /// stored values are unused.
    /// </summary>
    private Dictionary<string, int> countryNameRepeatChecker = new Dictionary<string, int>();
    private string tmpString;

    /// <summary>
    /// Returns the profile id only when every link of the chain is non-null and the id is
    /// non-empty. Otherwise each call returns a new GUID, so ids read at different times will not
    /// match.
    /// </summary>
    public static string UserID
    {
        get
        {
            if (VRMeetingDataManager.instance != null
                && VRMeetingDataManager.instance.UsersData != null
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null
                && !String.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                return VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }

            return System.Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// Puts the player on the card for utcOffset. It moves the player when their offset changed, or
    /// builds a card when no match exists. -999 is the offset OnEnable assigns before IP data
    /// arrives, so no card is made from it.
    /// </summary>
    private void SpawnSubCard(PlayerInfo playerInfo, int utcOffset)
    {
        if (playerInfo == null)
        {
            Debug.LogError("[CampusClockCard::SpawnSubCard] ClockCard spawned error. playerInfo is null.");
            return;
        }

        if(utcOffset == -999)
        {
            Debug.LogError("[CampusClockCard::SpawnSubCard] ClockCard spawned error. playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
            return;
        }

        Debug.Log("[CampusClockCard::SpawnSubCard] ClockCard for playerId: " + playerInfo.playerId + ", countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);

        // The card already holding this player takes precedence. Only when there is none is a card
        // with the same offset looked up, so the result may have a different offset.
        ClockCardInfo clockCardInfo = FindSubCard(playerInfo.playerId, utcOffset);

        if (clockCardInfo != null)
        {
            PlayerInfo myPlayerInfo = clockCardInfo.FindPlayerInfo(playerInfo.playerId);
            if (myPlayerInfo != null)
            {
                myPlayerInfo.countryName = playerInfo.countryName;

                // Example: a player on a +8 card now reports +9. If a +9 card exists the player
                // moves onto it; otherwise they are despawned and a new +9 card is built below.
                if (clockCardInfo.utcOffset != utcOffset)
                {
                    // A null id makes FindSubCard skip the player search and match on offset
                    // alone.
                    var clockCardInfoWithSameUtcOffset = FindSubCard(null, utcOffset);
                    if (clockCardInfoWithSameUtcOffset != null)
                    {
                        clockCardInfo.playerInfos.Remove(myPlayerInfo);
                        clockCardInfoWithSameUtcOffset.playerInfos.Add(myPlayerInfo);

                        Debug.Log("[CampusClockCard::SpawnSubCard] ClockCard info: Find an existed clock card with the same utcOffset. playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
                        return;
                    }
                    else
                    {
                        DespawnSubCard(myPlayerInfo.playerId);
                        // Keeps the existing PlayerInfo object, now holding the new name, for the
                        // card built below.
                        playerInfo = myPlayerInfo;
                    }
                }
                else
                {
                    Debug.Log("[CampusClockCard::SpawnSubCard] ClockCard info: utcOffset is not changed. playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
                    return;
                }
            }
            else
            {
                // A new player whose offset matches an existing card just joins it; Update shows
                // their name on the next frame.
                clockCardInfo.playerInfos.Add(playerInfo);

                Debug.Log("[CampusClockCard::SpawnSubCard] ClockCard info: Haven't the same playerId (i.e. a new player has the same utcOffset). playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
                return;
            }
        }

        // With no prefab assigned, nothing is created and the player is not tracked.
        if (clockCardTextPrefab != null)
        {
            GameObject subCard;

            if(recycledClockCardTexts.Count != 0)
            {
                subCard = recycledClockCardTexts[0];
                subCard.SetActive(true);
                recycledClockCardTexts.RemoveAt(0);
            }else
            {
                subCard = Instantiate(clockCardTextPrefab);
            }

            // clockCard exists only if clockCardPrefab was set in OnEnable.
            subCard.transform.parent = clockCard.transform;
            CampusClockCardText subCardScript = subCard.GetComponent<CampusClockCardText>();
            // Resets the local pose; Update then moves the card to the slot for its index.
            subCardScript.transform.localPosition = Vector3.zero;
            subCardScript.transform.localRotation = Quaternion.identity;
            subCardScript.transform.localScale = Vector3.one;

            ClockCardInfo newinfo = new ClockCardInfo();
            newinfo.playerInfos.Add(playerInfo);
            newinfo.clockCardText = subCard;
            newinfo.timeText = subCardScript.time;
            newinfo.countryNameText = subCardScript.countryName;
            newinfo.utcOffset = utcOffset;
            clockCardInfos.Add(newinfo);
        }        
    }

    /// <summary>
    /// Removes the player from their card. When the card is left with no players, it leaves the
    /// list and its object is deactivated and pooled, so later cards shift to earlier slots. An
    /// unknown or empty id changes nothing.
    /// </summary>
    private void DespawnSubCard(string playerId)
    {        
        ClockCardInfo clockCardInfo = FindSubCard(playerId);
        if(clockCardInfo != null)
        {
            var playerInfo = clockCardInfo.FindPlayerInfo(playerId);
            if(playerInfo != null)
            {
                clockCardInfo.playerInfos.Remove(playerInfo);
            }

            if(clockCardInfo.playerInfos.Count <= 0)
            {
                clockCardInfos.Remove(clockCardInfo);

                GameObject subCard = clockCardInfo.clockCardText;
                subCard.SetActive(false);
                recycledClockCardTexts.Add(subCard);
            }
        }
    }

    /// <summary>
    /// Returns the first card containing the id; a null or empty id returns null without searching.
    /// </summary>
    private ClockCardInfo FindSubCard(string playerId)
    {
        if(string.IsNullOrEmpty(playerId))
        {
            return null;
        }

        for (int i = 0; i < clockCardInfos.Count; ++i)
        {
            var clockCardInfo = clockCardInfos[i];

            if(clockCardInfo.FindPlayerInfo(playerId) != null)
            {
                return clockCardInfo;
            }
        }

        return null;
    }

    private ClockCardInfo FindSubCard(string playerId, int utcOffset)
    {
        var clockCardInfo = FindSubCard(playerId);
        if (clockCardInfo == null)
        {
            for (int i = 0; i < clockCardInfos.Count; ++i)
            {
                var searchResult = clockCardInfos[i];
                if (searchResult.utcOffset == utcOffset)
                {
                    clockCardInfo = searchResult;
                    break;
                }
            }
        }

        return clockCardInfo;
    }

    /// <summary>
    /// Setup guarded by isInit runs once; the steps after it run on every enable.
    /// </summary>
    void OnEnable()
    {
        if(!isInit)
        {
            if (clockCardPrefab != null)
            {
                clockCard = Instantiate(clockCardPrefab);
                clockCard.transform.position = this.transform.position;
                clockCard.transform.rotation = this.transform.rotation;
            }

            TimeZone localTimeZone = TimeZone.CurrentTimeZone;
            // Until IP data is ready, the local place name is the uppercased standard time zone
            // name.
            PlayerInfo selfInfo = new PlayerInfo(UserID, localTimeZone.StandardName.ToUpper());
            selfClockCardInfo.playerInfos.Add(selfInfo);
            selfClockCardInfo.utcOffset = -999;

            EventBus.StartListeningEvent<RespondClockCardEvent>(OnClockCardRespondComing);
            EventBus.StartListeningEvent<RemoveClockCardEvent>(OnClockCardRemoveComing);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLocationSettingsChanged);
            isInit = true;
        }

        // Once IP data is initialised, the city, offset and coordinates replace the defaults.
        if (VRMeetingDataManager.instance.IPData != null && VRMeetingDataManager.instance.IPData.IsInited)
        {
            selfClockCardInfo.playerInfos[0].countryName = VRMeetingDataManager.instance.IPData.CityName.ToUpper();
            selfClockCardInfo.utcOffset = VRMeetingDataManager.instance.IPData.UtcOffset;
            selfClockCardInfo.longitude = VRMeetingDataManager.instance.IPData.Longitude;
            selfClockCardInfo.latitude = VRMeetingDataManager.instance.IPData.Latitude;
        }

        LocationSettingOption currentOption = PDSSettingsUtils.GetLocation();
        // The local player's own card appears only when the location option is Allow.
        bool showClockInfo = IsShowClockInfo(currentOption);
        if (showClockInfo)
        {
            SpawnSubCard(selfClockCardInfo.playerInfos[0], selfClockCardInfo.utcOffset);
        }

        if(VRMeetingMultiplayerManager.instance != null)
        {
            // The request asks other players to send their clocks. The response carries
            // showClockInfo so that receivers either show or remove the local card.
            VRMeetingMultiplayerManager.instance.SendClockCardRequestMessage();
            VRMeetingMultiplayerManager.instance.SendClockCardRespondMessage(selfClockCardInfo.playerInfos[0].countryName, selfClockCardInfo.utcOffset, showClockInfo);
        }

        if (VRMeetingAppLifeCycleManager.instance != null)
        {
            // Registered on every enable and unregistered in OnDisable, whereas the event
            // listeners are added once and removed only in OnDestroy.
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ClockCard, OnPause);
        }
    }

    void OnDisable()
    {
        this.StopAllCoroutines();

        if (VRMeetingAppLifeCycleManager.instance != null)
        {
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ClockCard, OnPause);
        }
    }

    void OnDestroy()
    {
        EventBus.StopListeningEvent<RespondClockCardEvent>(OnClockCardRespondComing);
        EventBus.StopListeningEvent<RemoveClockCardEvent>(OnClockCardRemoveComing);
        EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
        EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLocationSettingsChanged);
    }

    /// <summary>
    /// Only location setting changes matter, and they toggle only the local player's card.
    /// </summary>
    void OnLocationSettingsChanged(PDSSettingsChangedEvent theEvent)
    {
        if (theEvent.settingItemId == SettingsItemId.Location)
        {
            LocationSettingOption currentOption = PDSSettingsUtils.GetLocation();
            if (IsShowClockInfo(currentOption))
            {
                SpawnSubCard(selfClockCardInfo.playerInfos[0], selfClockCardInfo.utcOffset);
            }
            else
            {
                DespawnSubCard(selfClockCardInfo.playerInfos[0].playerId);
            }
        }
    }

    /// <summary>
    /// For each card: apply its slot pose, recompute the time in its zone, and rebuild its name
    /// list.
    /// </summary>
    void Update()
    {      
        for(int i = 0; i < clockCardInfos.Count; ++i)
        {
            var clockCardInfo = clockCardInfos[i];

            Transform clockCardRoot = clockCardInfo.clockCardText.transform;

            if (i < timeTextTransform.Length && timeTextTransform[i] != null)
            {
                clockCardRoot.localPosition = timeTextTransform[i].localPosition;
                clockCardRoot.localRotation = timeTextTransform[i].localRotation;
            }

            TimeZone localTimeZone = TimeZone.CurrentTimeZone;
            // utcOffset is in whole hours. Now is shifted by the card offset minus the local
            // offset, e.g. local UTC+1 at 10:00 and a +9 card adds 8 hours and reads 06:00 PM.
            // Text is only assigned when it differs.
            tmpString = localTimeZone.ToLocalTime(DateTime.Now.AddHours(clockCardInfo.utcOffset - localTimeZone.GetUtcOffset(DateTime.Now).TotalHours)).ToString("hh:mm tt");
            if (!String.Equals(clockCardInfo.timeText.text, tmpString))
            {
                clockCardInfo.timeText.text = tmpString;
            }

            // Joins the names in player order, keeping only the first of each, e.g. A, B, A gives
            // "A\nB".
            tmpString = string.Empty;
            countryNameRepeatChecker.Clear();
            for (int j = 0; j < clockCardInfo.playerInfos.Count; ++j)
            {
                string playerCountryName = clockCardInfo.playerInfos[j].countryName;
                if(!countryNameRepeatChecker.ContainsKey(playerCountryName))
                {
                    if (j != 0)
                    { tmpString += "\n"; }
                    countryNameRepeatChecker.Add(playerCountryName, 0);
                    tmpString += playerCountryName;
                }
            }

            if (!String.Equals(clockCardInfo.countryNameText.text, tmpString))
            {
                clockCardInfo.countryNameText.text = tmpString;
            }
        }
    }

    /// <summary>
    /// Remote responses are ignored until local IP data is initialised. A showing response spawns
    /// or moves the player's card, and a hiding one removes the player.
    /// </summary>
    private void OnClockCardRespondComing(RespondClockCardEvent evt)
    {
        Debug.Log("[CampusClockCard::OnClockCardRespondComing] Player id: " + evt.playerId + ", country: " + evt.countryName + ", utc offset: " + evt.utcOffset + ", show time info: " + evt.showTimeInfo);
        if (VRMeetingDataManager.instance.IPData.IsInited)
        {
            if (evt.showTimeInfo)
            {
                Debug.Log("[CampusClockCard::OnClockCardRespondComing] SpawnSubCard for remote player id: " + evt.playerId);
                SpawnSubCard(new PlayerInfo(evt.playerId, evt.countryName), evt.utcOffset);
            }
            else
            {
                DespawnSubCard(evt.playerId);
            }
        }
    }

    private void OnClockCardRemoveComing(RemoveClockCardEvent evt)
    {
        DespawnSubCard(evt.playerId);
    }

    private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent evt)
    {
        DespawnSubCard(evt.user.Profile.Id);
    }

    /// <summary>
    /// Only Allow returns true; Unknown, Never and any other value hide the clock.
    /// </summary>
    private bool IsShowClockInfo(LocationSettingOption currentOption)
    {
        switch (currentOption)
        {
            case LocationSettingOption.Allow:
                return true;
            case LocationSettingOption.Unknown:
            case LocationSettingOption.Never:
            default:
                break;
        }

        return false;
    }

    /// <summary>
    /// On resume, when IP data is ready, the local response is sent again, including a world map
    /// version with coordinates. On pause, a removal is sent under UserID.
    /// </summary>
    private void OnPause(bool pauseState)
    {
        if (pauseState == false)
        {
            if (VRMeetingMultiplayerManager.instance != null && VRMeetingDataManager.instance.IPData.IsInited)
            {
                LocationSettingOption currentOption = PDSSettingsUtils.GetLocation();
                bool showClockInfo = IsShowClockInfo(currentOption);
                VRMeetingMultiplayerManager.instance.SendClockCardRespondMessage(selfClockCardInfo.playerInfos[0].countryName, selfClockCardInfo.utcOffset, showClockInfo);
                VRMeetingMultiplayerManager.instance.SendWorldMapClockCardRespondMessage(selfClockCardInfo.playerInfos[0].countryName, selfClockCardInfo.utcOffset, selfClockCardInfo.longitude, selfClockCardInfo.latitude, showClockInfo);
            }
        }
        else
        {
            if(VRMeetingMultiplayerManager.instance != null)
            {
                VRMeetingMultiplayerManager.instance.SendClockCardRemoveMessage(UserID);
            }
        }
    }
}
