/*
 * Shows a world map with clock sub-cards that group players sharing a UTC offset, each with a
 * pooled text object showing time and names and a map mark placed by longitude and latitude.
 * OnEnable builds the map instance once, fills in the local player's entry, subscribes to
 * event-bus events and broadcasts this player's location over the multiplayer manager. Incoming
 * respond, remove and leave events call SpawnSubCard or DespawnSubCard, which keep clockCardInfos
 * and the text pool in step. Update then, every frame, lays out every card by its list index and
 * refreshes time, day or night styling and the de-duplicated name list.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;

public class CampusWorldMapClockCard : MonoBehaviour
{
	/// <summary>
	/// Pairs a player id with the name text shown for that player on a card.
	/// </summary>
	private class PlayerInfo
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
	/// One sub-card on the map; every player in playerInfos is shown under the same utcOffset,
	/// longitude and latitude.
	/// </summary>
	private class ClockCardInfo
	{
		public GameObject clockCardText;

		public GameObject mark;

		public List<PlayerInfo> playerInfos = new List<PlayerInfo>();

		public TextMeshPro hourText;

		public TextMeshPro minText;

		public TextMeshPro countryNameText;

		public GameObject dayBoard;

		public int utcOffset;

		public float longitude;

		public float latitude;

		/// <summary>
		/// Linear search that returns the first entry with a matching id, or null when none
		/// matches.
		/// </summary>
		public PlayerInfo FindPlayerInfo(string playerId)
		{
			for (int i = 0; i < playerInfos.Count; i++)
			{
				PlayerInfo result = playerInfos[i];
				if (playerInfos[i].playerId == playerId)
				{
					return result;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Guards the one-time setup in OnEnable, so re-enabling neither instantiates a second map nor
	/// subscribes the handlers again.
	/// </summary>
	private bool isInit;

	/// <summary>
	/// Slot transforms indexed by a card's position in clockCardInfos; cards past the end of this
	/// array keep the zero position given at spawn.
	/// </summary>
	[SerializeField]
	private Transform[] timeTextTransform;

	/// <summary>
	/// The three pivots feed ComputeLocalLocation: origin supplies x, positive marks longitude 180
	/// and latitude 90, negative marks -180 and -90.
	/// </summary>
	[SerializeField]
	private Transform originPivotTransform;

	[SerializeField]
	private Transform positivePivotTransform;

	[SerializeField]
	private Transform negativePivotTransform;

	public GameObject markPrefab;

	public GameObject clockCardPrefab;

	private GameObject clockCard;

	public GameObject clockCardTextPrefab;

	private string tmpString;

	/// <summary>
	/// Holds only the local player's data and is never drawn itself; utcOffset stays -999 until IP
	/// data is available, which SpawnSubCard rejects.
	/// </summary>
	private ClockCardInfo selfClockCardInfo = new ClockCardInfo();

	private List<ClockCardInfo> clockCardInfos = new List<ClockCardInfo>();

	/// <summary>
	/// Deactivated card texts waiting for reuse; marks are destroyed rather than pooled.
	/// </summary>
	private List<GameObject> recycledClockCardTexts = new List<GameObject>();

	/// <summary>
	/// Scratch set, cleared for each card in Update, used to drop repeated names.
	/// </summary>
	private Dictionary<string, int> countryNameRepeatChecker = new Dictionary<string, int>();

	/// <summary>
	/// Uses the profile id when the whole chain is non-null and the id is non-empty; otherwise each
	/// read returns a new random GUID, so two reads can differ.
	/// </summary>
	public static string UserID => (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null && !string.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Id)) ? VRMeetingDataManager.instance.UsersData.Me.Profile.Id : Guid.NewGuid().ToString();

	private void SpawnSubCard(PlayerInfo playerInfo, int utcOffset, float longitude, float latitude)
	{
		if (playerInfo == null)
		{
			Debug.LogError("ClockCard spawned error. playerId is null");
			return;
		}
		// -999 is the unknown-offset value assigned in OnEnable before IP data is read.
		if (utcOffset == -999)
		{
			Debug.LogError("ClockCard spawned error. playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
			return;
		}
		// The lookup prefers the card already holding this player and only then falls back to any
		// card with the same offset.
		ClockCardInfo clockCardInfo = FindSubCard(playerInfo.playerId, utcOffset);
		if (clockCardInfo != null)
		{
			PlayerInfo existingPlayerInfo = clockCardInfo.FindPlayerInfo(playerInfo.playerId);
			if (existingPlayerInfo != null)
			{
				existingPlayerInfo.countryName = playerInfo.countryName;
				// Example: a player shown on a +3 card now reports +5; if a +5 card exists the
				// entry moves there, otherwise the player is removed and a new +5 card is built
				// below.
				if (clockCardInfo.utcOffset != utcOffset)
				{
					ClockCardInfo sameOffsetCardInfo = FindSubCard(null, utcOffset);
					if (sameOffsetCardInfo != null)
					{
						clockCardInfo.playerInfos.Remove(existingPlayerInfo);
						sameOffsetCardInfo.playerInfos.Add(existingPlayerInfo);
						Debug.Log("ClockCard info: Find an existed clock card with the same utcOffset. playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
						return;
					}
					DespawnSubCard(existingPlayerInfo.playerId);
					// Carries the existing entry, with its updated name, into the new card; the
					// despawn above may have pooled a text that is reused next.
					playerInfo = existingPlayerInfo;
				}
				else
				{
					Debug.Log("ClockCard info: utcOffset is not changed. playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
					return;
				}
			}
			else
			{
				clockCardInfo.playerInfos.Add(playerInfo);
				Debug.Log("ClockCard info: Haven't the same playerId (i.e. a new player has the same utcOffset). playerId: " + playerInfo.playerId + " countryName: " + playerInfo.countryName + " utcOffset: " + utcOffset);
				return;
			}
		}
		// Without a text prefab nothing is created, even after the despawn above.
		if (!(clockCardTextPrefab != null))
		{
			return;
		}
		GameObject clockCardText;
		// Takes the front of the pool and reactivates it before creating a new instance.
		if (recycledClockCardTexts.Count != 0)
		{
			clockCardText = recycledClockCardTexts[0];
			clockCardText.SetActive(value: true);
			recycledClockCardTexts.RemoveAt(0);
		}
		else
		{
			clockCardText = UnityEngine.Object.Instantiate(clockCardTextPrefab);
		}
		// Requires clockCard, which exists only when OnEnable found a clockCardPrefab.
		clockCardText.transform.parent = clockCard.transform;
		GameObject mark = UnityEngine.Object.Instantiate(markPrefab);
		mark.transform.parent = clockCard.transform;
		mark.transform.localRotation = Quaternion.identity;
		CampusBoardRoomClockCardText cardText = clockCardText.GetComponent<CampusBoardRoomClockCardText>();
		cardText.transform.localPosition = Vector3.zero;
		cardText.transform.localRotation = Quaternion.identity;
		cardText.transform.localScale = Vector3.one * 1.5f;
		ClockCardInfo newCardInfo = new ClockCardInfo();
		newCardInfo.playerInfos.Add(playerInfo);
		newCardInfo.clockCardText = clockCardText;
		newCardInfo.mark = mark;
		newCardInfo.hourText = cardText.hour;
		newCardInfo.minText = cardText.min;
		newCardInfo.dayBoard = cardText.dayBg;
		newCardInfo.countryNameText = cardText.countryName;
		newCardInfo.utcOffset = utcOffset;
		newCardInfo.longitude = longitude;
		newCardInfo.latitude = latitude;
		// Appending sets this card's index, which Update uses to choose its slot in
		// timeTextTransform.
		clockCardInfos.Add(newCardInfo);
	}

	/// <summary>
	/// Removes the player from its card; once a card is empty it leaves clockCardInfos, its text is
	/// hidden and pooled and its mark destroyed. A null, empty or unknown id does nothing.
	/// </summary>
	private void DespawnSubCard(string playerId)
	{
		ClockCardInfo clockCardInfo = FindSubCard(playerId);
		if (clockCardInfo == null)
		{
			return;
		}
		PlayerInfo playerInfo = clockCardInfo.FindPlayerInfo(playerId);
		if (playerInfo != null)
		{
			clockCardInfo.playerInfos.Remove(playerInfo);
		}
		if (clockCardInfo.playerInfos.Count <= 0)
		{
			clockCardInfos.Remove(clockCardInfo);
			GameObject clockCardText = clockCardInfo.clockCardText;
			clockCardText.SetActive(value: false);
			recycledClockCardTexts.Add(clockCardText);
			UnityEngine.Object.Destroy(clockCardInfo.mark);
		}
	}

	/// <summary>
	/// Returns null for a null or empty id, which the two-argument overload uses to force a search
	/// by offset alone.
	/// </summary>
	private ClockCardInfo FindSubCard(string playerId)
	{
		if (string.IsNullOrEmpty(playerId))
		{
			return null;
		}
		for (int i = 0; i < clockCardInfos.Count; i++)
		{
			ClockCardInfo clockCardInfo = clockCardInfos[i];
			if (clockCardInfo.FindPlayerInfo(playerId) != null)
			{
				return clockCardInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// A card holding the player wins over a card that merely shares the offset.
	/// </summary>
	private ClockCardInfo FindSubCard(string playerId, int utcOffset)
	{
		ClockCardInfo clockCardInfo = FindSubCard(playerId);
		if (clockCardInfo == null)
		{
			for (int i = 0; i < clockCardInfos.Count; i++)
			{
				ClockCardInfo cardInfo = clockCardInfos[i];
				if (cardInfo.utcOffset == utcOffset)
				{
					clockCardInfo = cardInfo;
					break;
				}
			}
		}
		return clockCardInfo;
	}

	/// <summary>
	/// Runs on every enable: refreshes local data, shows the local card if the location setting
	/// allows, and re-announces this player. Handlers stay subscribed while disabled and are
	/// removed only in OnDestroy.
	/// </summary>
	private void OnEnable()
	{
		if (!isInit)
		{
			if (clockCardPrefab != null)
			{
				clockCard = UnityEngine.Object.Instantiate(clockCardPrefab);
				clockCard.transform.position = base.transform.position;
				clockCard.transform.rotation = base.transform.rotation;
			}
			TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
			// Until IP data arrives, the shown name falls back to the system time zone's standard
			// name in upper case.
			PlayerInfo playerInfo = new PlayerInfo(UserID, currentTimeZone.StandardName.ToUpper());
			selfClockCardInfo.playerInfos.Add(playerInfo);
			selfClockCardInfo.utcOffset = -999;
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Clock.RespondWorldMapClockCardEvent>(OnClockCardRespondComing);
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Clock.RemoveClockCardEvent>(OnClockCardRemoveComing);
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
			CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLocationSettingsChanged);
			isInit = true;
		}
		// If IP data is not ready, utcOffset stays -999 and the spawn below logs an error and
		// creates nothing.
		if (VRMeetingDataManager.instance.IPData.IsInited)
		{
			selfClockCardInfo.playerInfos[0].countryName = VRMeetingDataManager.instance.IPData.CityName.ToUpper();
			selfClockCardInfo.utcOffset = VRMeetingDataManager.instance.IPData.UtcOffset;
			selfClockCardInfo.longitude = VRMeetingDataManager.instance.IPData.Longitude;
			selfClockCardInfo.latitude = VRMeetingDataManager.instance.IPData.Latitude;
		}
		LocationSettingOption location = PDSSettingsUtils.GetLocation();
		bool isShowClockInfo = IsShowClockInfo(location);
		if (isShowClockInfo)
		{
			// On a later enable the same player and offset hit the "not changed" branch, so no
			// duplicate card appears.
			SpawnSubCard(selfClockCardInfo.playerInfos[0], selfClockCardInfo.utcOffset, selfClockCardInfo.longitude, selfClockCardInfo.latitude);
		}
		if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance != null)
		{
			// Asks the others for their cards, then sends this player's data in both the
			// clock-card and the world-map message forms.
			VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendClockCardRequestMessage();
			VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendClockCardRespondMessage(selfClockCardInfo.playerInfos[0].countryName, selfClockCardInfo.utcOffset, isShowClockInfo);
			VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendWorldMapClockCardRespondMessage(selfClockCardInfo.playerInfos[0].countryName, selfClockCardInfo.utcOffset, selfClockCardInfo.longitude, selfClockCardInfo.latitude, isShowClockInfo);
		}
		if (VRMeetingAppLifeCycleManager.instance != null)
		{
			// Registered on each enable and unregistered in OnDisable, so the pause callback stays
			// balanced.
			VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ClockCard, OnPause);
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		if (VRMeetingAppLifeCycleManager.instance != null)
		{
			VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.ClockCard, OnPause);
		}
	}

	private void OnDestroy()
	{
		CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Clock.RespondWorldMapClockCardEvent>(OnClockCardRespondComing);
		CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Clock.RemoveClockCardEvent>(OnClockCardRemoveComing);
		CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
		CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnLocationSettingsChanged);
	}

	private void OnLocationSettingsChanged(VRMeeting.Events.PDS.PDSSettingsChangedEvent theEvent)
	{
		// Only changes to the location setting matter; it adds or removes this player's own card.
		if (theEvent.settingItemId == SettingsItemId.Location)
		{
			LocationSettingOption location = PDSSettingsUtils.GetLocation();
			if (IsShowClockInfo(location))
			{
				SpawnSubCard(selfClockCardInfo.playerInfos[0], selfClockCardInfo.utcOffset, selfClockCardInfo.longitude, selfClockCardInfo.latitude);
			}
			else
			{
				DespawnSubCard(selfClockCardInfo.playerInfos[0].playerId);
			}
		}
	}

	/// <summary>
	/// Maps degrees linearly between the pivots. Example: longitude 0 gives z midway between the
	/// pivots; latitude 45 gives y a quarter of the way from positive toward negative.
	/// </summary>
	private Vector3 ComputeLocalLocation(float longitude, float latitude)
	{
		float z = positivePivotTransform.localPosition.z - (positivePivotTransform.localPosition.z - negativePivotTransform.localPosition.z) * (180f - longitude) / 360f;
		float y = positivePivotTransform.localPosition.y - (positivePivotTransform.localPosition.y - negativePivotTransform.localPosition.y) * (90f - latitude) / 180f;
		return new Vector3(originPivotTransform.localPosition.x, y, z);
	}

	private void Update()
	{
		for (int i = 0; i < clockCardInfos.Count; i++)
		{
			ClockCardInfo clockCardInfo = clockCardInfos[i];
			Transform transform = clockCardInfo.clockCardText.transform;
			if (i < timeTextTransform.Length && timeTextTransform[i] != null)
			{
				transform.localPosition = timeTextTransform[i].localPosition;
				transform.localRotation = timeTextTransform[i].localRotation;
			}
			Vector3 position = ComputeLocalLocation(clockCardInfo.longitude, clockCardInfo.latitude);
			clockCardInfo.mark.transform.localPosition = position;
			TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
			// Shifts the current local time by the difference between the card's whole-hour offset
			// and the machine's offset; e.g. a machine at +8 reading 14:30 and a card at +1 give
			// 07:30.
			DateTime localTime = currentTimeZone.ToLocalTime(DateTime.Now.AddHours(clockCardInfo.utcOffset - currentTimeZone.GetUtcOffset(DateTime.Now).TotalHours));
			tmpString = localTime.ToString("HH");
			// Text is assigned only when it differs, so unchanged frames leave the TextMeshPro
			// objects alone.
			if (!string.Equals(clockCardInfo.hourText.text, tmpString))
			{
				clockCardInfo.hourText.text = tmpString;
			}
			tmpString = localTime.ToString("mm");
			if (!string.Equals(clockCardInfo.minText.text, tmpString))
			{
				clockCardInfo.minText.text = tmpString;
			}
			// Hours 18 through 6 count as night, so 06:59 hides the day board and uses white text
			// while 07:00 shows it with black text.
			if (localTime.Hour >= 18 || localTime.Hour <= 6)
			{
				if (clockCardInfo.dayBoard.activeSelf)
				{
					clockCardInfo.dayBoard.SetActive(value: false);
				}
				if (clockCardInfo.hourText.color != Color.white)
				{
					clockCardInfo.hourText.color = Color.white;
				}
				if (clockCardInfo.minText.color != Color.white)
				{
					clockCardInfo.minText.color = Color.white;
				}
				if (clockCardInfo.countryNameText.color != Color.white)
				{
					clockCardInfo.countryNameText.color = Color.white;
				}
			}
			else
			{
				if (!clockCardInfo.dayBoard.activeSelf)
				{
					clockCardInfo.dayBoard.SetActive(value: true);
				}
				if (clockCardInfo.hourText.color != Color.black)
				{
					clockCardInfo.hourText.color = Color.black;
				}
				if (clockCardInfo.minText.color != Color.black)
				{
					clockCardInfo.minText.color = Color.black;
				}
				if (clockCardInfo.countryNameText.color != Color.black)
				{
					clockCardInfo.countryNameText.color = Color.black;
				}
			}
			// Builds the name list with one name per line, keeping only the first appearance of
			// each name among the card's players.
			tmpString = string.Empty;
			countryNameRepeatChecker.Clear();
			for (int j = 0; j < clockCardInfo.playerInfos.Count; j++)
			{
				string countryName = clockCardInfo.playerInfos[j].countryName;
				if (!countryNameRepeatChecker.ContainsKey(countryName))
				{
					if (j != 0)
					{
						tmpString += "\n";
					}
					countryNameRepeatChecker.Add(countryName, 0);
					tmpString += countryName;
				}
			}
			if (!string.Equals(clockCardInfo.countryNameText.text, tmpString))
			{
				clockCardInfo.countryNameText.text = tmpString;
			}
		}
	}

	private void OnClockCardRespondComing(VRMeeting.Events.Clock.RespondWorldMapClockCardEvent evt)
	{
		// Remote cards are ignored until this client's own IP data is ready.
		if (VRMeetingDataManager.instance.IPData.IsInited)
		{
			if (evt.showTimeInfo)
			{
				SpawnSubCard(new PlayerInfo(evt.playerId, evt.countryName), evt.utcOffset, evt.longitude, evt.latitude);
			}
			else
			{
				DespawnSubCard(evt.playerId);
			}
		}
	}

	private void OnClockCardRemoveComing(VRMeeting.Events.Clock.RemoveClockCardEvent evt)
	{
		DespawnSubCard(evt.playerId);
	}

	private void OnOtherPlayerLeftRoom(VRMeeting.Events.Multiplayer.OtherPlayerLeftRoomEvent evt)
	{
		DespawnSubCard(evt.user.Profile.Id);
	}

	/// <summary>
	/// Only Allow shows clock info; every other option, including unknown values, hides it.
	/// </summary>
	private bool IsShowClockInfo(LocationSettingOption currentOption)
	{
		return currentOption switch
		{
			LocationSettingOption.Allow => true, 
			LocationSettingOption.Unknown => false, 
			LocationSettingOption.Never => false, 
			_ => false, 
		};
	}

	/// <summary>
	/// On resume this player's data is re-sent if IP data is ready; on pause others are told to
	/// remove this player's card, keyed by UserID.
	/// </summary>
	private void OnPause(bool pauseState)
	{
		if (!pauseState)
		{
			if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance != null && VRMeetingDataManager.instance.IPData.IsInited)
			{
				LocationSettingOption location = PDSSettingsUtils.GetLocation();
				bool isShowClockInfo = IsShowClockInfo(location);
				VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendClockCardRespondMessage(selfClockCardInfo.playerInfos[0].countryName, selfClockCardInfo.utcOffset, isShowClockInfo);
				VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendWorldMapClockCardRespondMessage(selfClockCardInfo.playerInfos[0].countryName, selfClockCardInfo.utcOffset, selfClockCardInfo.longitude, selfClockCardInfo.latitude, isShowClockInfo);
			}
		}
		else if (VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance != null)
		{
			VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendClockCardRemoveMessage(UserID);
		}
	}
}
