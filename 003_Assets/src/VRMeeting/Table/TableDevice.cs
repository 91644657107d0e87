/*
 * Keeps one meeting table per client in step across the local UI, the web service and multiplayer
 * messages. Local requests such as share, close, enter, exit and lock seat go to the server
 * through VrMeetingWebServiceHelper. Their completion callbacks update the shared TableData, send
 * a message through VRMeetingMultiplayerManager and raise EventBus events. Remote* events apply
 * the same kind of change with no server call, and a fetched server snapshot rebuilds the table on
 * Awake and whenever a player joins. The table object, its data and the sharing and seated flags
 * are static, so all instances and all readers of the static properties see the same state. Share
 * requests wait until the first fetch has been applied, and players who leave get 450 frames to
 * return before their seat is released or their table is force-closed.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.TableEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Multiplayer;
using VRMeeting.Table;
using VRMeeting.Users;

namespace VRMeeting.Table
{
	/// <summary>
	/// Awake adds a TableSeatAvatarHandler to this GameObject. After that, the object is driven by
	/// the EventBus listeners registered in OnEnable, the lifecycle pause callback and the public
	/// force-close method.
	/// </summary>
	public class TableDevice : MonoBehaviour
	{
        /// <summary>
        /// Serialized value that LoadTablePrefab overwrites once its async load completes.
        /// CreateTableObject picks one of its four prefabs by TableSize, so it must be set before a
        /// non-custom table is created.
        /// </summary>
        [SerializeField]
        private TablePrefabs tablePrefabs;

		/// <summary>
		/// Overwritten by the async load in LoadTablePrefab. While it is null, CreateTableObject
		/// leaves the instantiated table with its prefab materials.
		/// </summary>
		[SerializeField]
		private TableMaterials tableMaterials;

        // Table
		private static GameObject tableObj;
		/// <summary>
		/// The Table component of the current table. For TableSize.Custom this is a Table already
		/// in the scene, found by FindObjectOfType rather than instantiated, and CloseTableObject
		/// never destroys it.
		/// </summary>
		private static Table table;
		/// <summary>
		/// Created once in Awake and then mutated in place by CreateTableData and ClearTableData,
		/// so CurrentTableData always returns the same object. A seat counts as free when
		/// seatsList[i].occupiedUserId is null or empty.
		/// </summary>
		private static TableData tableData;

		// Special Behaviour
		private static TeleportableSeat currentOccupiedSeat;
		private static TeleportableSeat currentTeleportedEnterSeat;
		/// <summary>
		/// Set true only after a share is confirmed by the server, received from another player, or
		/// rebuilt from fetched state. A local preview leaves it false, which is how the close
		/// handler tells a preview, closed locally, from a shared table, closed through the server.
		/// </summary>
		private static bool isTableSharing;
		/// <summary>
		/// Set true only when a server occupy or lock response names the local user, and cleared on
		/// release, resume-from-pause and close. ReleaseSeatWhenLeave and
		/// WaitToHandleFetchedTableData check it before searching the seats for the local user.
		/// </summary>
		private static bool isSelfSeated;

		public static TableData CurrentTableData { get { return tableData; } }
		public static bool IsTableSharing { get { return isTableSharing; } }
		public static TeleportableSeat CurrentTeleportedEnterSeat { get { return currentTeleportedEnterSeat; } set { currentTeleportedEnterSeat = value; } }
		/// <summary>
		/// Assigned from outside through this property. Here it is read to refuse a second lock
		/// while a seat is held, and to find the seat to free on resume from pause.
		/// </summary>
		public static TeleportableSeat CurrentOccupiedSeat { get { return currentOccupiedSeat; } set { currentOccupiedSeat = value; } }
		public static Table CurrentTable { get { return table; } }
		/// <summary>
		/// For a custom table, tableObj is the found Table's own GameObject, so this is also true
		/// for an embedded table once CreateTableObject has located it.
		/// </summary>
		public static bool IsTableExisting { get { return tableObj != null; } }

		/// <summary>
		/// The order of steps matters. tableData must exist before the fetch callback, which calls
		/// ClearTableData and CreateTableData. isRetrievingTableStatus must be true before the
		/// fetch starts, so that share requests arriving meanwhile wait for the result.
		/// </summary>
		private void Awake()
		{
			Debug.Log("[TableDevice::Awake]");

			// When no lifecycle manager exists, no pause callback is registered, and a seat held
			// across a pause is not released on resume.
			if(null != VRMeetingAppLifeCycleManager.instance) {
				VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(
					VRMeetingAppLifeCyclePriority.TableDevice,
					OnApplicationPauseCallback);
			}

			tableData = new TableData(TableShape.NotDefined, TableSize.NotDefined, null, null);
			gameObject.AddComponent<TableSeatAvatarHandler>();

			// Cleared either in the no-table branch of OnGetTableStatusFromServerComplete or
			// inside WaitToHandleFetchedTableData. If no request is sent because session data is
			// missing, it stays true.
			isRetrievingTableStatus = true;
			GetTableStatusFromServer(OnGetTableStatusFromServerComplete);

			LoadTablePrefab();
		}

		/// <summary>
		/// Unregisters the same priority and delegate that Awake registered, so the manager stops
		/// calling back into a destroyed component.
		/// </summary>
		private void OnDestroy()
		{
			Debug.Log("[TableDevice::OnDestroy]");

			if(null != VRMeetingAppLifeCycleManager.instance) {
				VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(
					VRMeetingAppLifeCyclePriority.TableDevice,
					OnApplicationPauseCallback);
			}
		}

        /// <summary>
        /// Every subscription here has a matching unsubscription in OnDisable. Request* handlers go
        /// through the server first, while Remote* handlers change local state directly.
        /// </summary>
        private void OnEnable()
        {
			EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);

			// Preview, Share, Close table requested (From UI)
			EventBus.StartListeningEvent<RequestPreviewTableEvent>(OnReceiveRequestPreviewTableEvent);
			EventBus.StartListeningEvent<RequestShareTableEvent>(OnReceiveRequestShareTableEvent);
			EventBus.StartListeningEvent<RequestCloseTableEvent>(OnReceiveRequestCloseTableEvent);

			// Teleport, Lock to seat requested
			EventBus.StartListeningEvent<RequestTeleportEnterSeatEvent>(OnReceiveRequestTeleportEnterSeatEvent);
			EventBus.StartListeningEvent<RequestTeleportExitSeatEvent>(OnReceiveRequestTeleportExitSeatEvent);
			EventBus.StartListeningEvent<RequestLockToSeatEvent>(OnReceiveRequestLockToSeatEvent);

			// Remote shared
			EventBus.StartListeningEvent<RemoteShareTableEvent>(OnReceiveRemoteShareTableEvent);
			EventBus.StartListeningEvent<RemoteCloseTableEvent>(OnReceiveRemoteCloseTableEvent);
			EventBus.StartListeningEvent<RemoteOccupySeatEvent>(OnReceiveRemoteOccupySeatEvent);
			EventBus.StartListeningEvent<RemoteReleaseSeatEvent>(OnReceiveRemoteReleaseSeatEvent);

			// Try to Lock to seat from VM
			EventBus.StartListeningEvent<ViewerModeAvatarSitEvent>(OnReceiveViewerModeAvatarSitEvent);

			// Host control lock to seat
			EventBus.StartListeningEvent<HostControlBeRequestedToLockToSeatEvent>(OnHostControlBeRequestedToLockToSeatEvent);
			EventBus.StartListeningEvent<HostControlBeRequestedToLockToSpecificSeatEvent>(OnHostControlBeRequestedToLockToSpecificSeatEvent);

			// Avatar
			EventBus.StartListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);
		}

		/// <summary>
		/// After unsubscribing, sends server requests to close a table this user owns and to
		/// release any seat this user holds. The results come back through the usual completion
		/// callbacks.
		/// </summary>
		private void OnDisable()
		{
			EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);
			EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);

			EventBus.StopListeningEvent<RequestPreviewTableEvent>(OnReceiveRequestPreviewTableEvent);
			EventBus.StopListeningEvent<RequestShareTableEvent>(OnReceiveRequestShareTableEvent);
			EventBus.StopListeningEvent<RequestCloseTableEvent>(OnReceiveRequestCloseTableEvent);

			EventBus.StopListeningEvent<RequestTeleportEnterSeatEvent>(OnReceiveRequestTeleportEnterSeatEvent);
			EventBus.StopListeningEvent<RequestTeleportExitSeatEvent>(OnReceiveRequestTeleportExitSeatEvent);
			EventBus.StopListeningEvent<RequestLockToSeatEvent>(OnReceiveRequestLockToSeatEvent);

			EventBus.StopListeningEvent<RemoteShareTableEvent>(OnReceiveRemoteShareTableEvent);
			EventBus.StopListeningEvent<RemoteCloseTableEvent>(OnReceiveRemoteCloseTableEvent);
			EventBus.StopListeningEvent<RemoteOccupySeatEvent>(OnReceiveRemoteOccupySeatEvent);
			EventBus.StopListeningEvent<RemoteReleaseSeatEvent>(OnReceiveRemoteReleaseSeatEvent);

			EventBus.StopListeningEvent<ViewerModeAvatarSitEvent>(OnReceiveViewerModeAvatarSitEvent);

			// Host control lock to seat
			EventBus.StopListeningEvent<HostControlBeRequestedToLockToSeatEvent>(OnHostControlBeRequestedToLockToSeatEvent);
			EventBus.StopListeningEvent<HostControlBeRequestedToLockToSpecificSeatEvent>(OnHostControlBeRequestedToLockToSpecificSeatEvent);

			EventBus.StopListeningEvent<CreateAvatarEvent>(OnCreateAvatarEvent);

			CloseSharedTableWhenLeave();
			ReleaseSeatWhenLeave();
		}


        /// <summary>
        /// Both ScriptableObject assets are loaded asynchronously from Resources, and each field is
        /// replaced only in its completed callback. A table created before the prefab load finishes
        /// still uses the serialized prefab set.
        /// </summary>
        private void LoadTablePrefab()
        {
            ResourceRequest tablePrefabsRequest = Resources.LoadAsync<TablePrefabs>("Table/TablePrefabs");
            tablePrefabsRequest.completed += (AsyncOperation o) =>
            {
                tablePrefabs = (TablePrefabs)tablePrefabsRequest.asset;
            };

			string sceneName = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene;
			// The default path equals the first case's path. Any scene name that matches no case,
			// including null, gets that same material set.
			string materialPath = "Table\\TableMaterialPc_Scifi";
			switch (sceneName)
			{
				case "2 Bears":
					materialPath = "Table\\TableMaterialPc_Scifi";
					break;
				case "The Bay":
					materialPath = "Table\\TableMaterialPc_Bay";
					break;
				case "Cloud Room":
					materialPath = "Table\\TableMaterialPc_Cloud";
					break;
				default:
					break;
			}
          
            ResourceRequest tableMaterialsRequest = Resources.LoadAsync<TableMaterials>(materialPath);
            tableMaterialsRequest.completed += (AsyncOperation o) =>
            {
                tableMaterials = (TableMaterials)tableMaterialsRequest.asset;
            };
        }

		/// <summary>
		/// Closes only when the table is shared, the local user is the recorded owner, and the
		/// shape is not Custom. Embedded custom tables are also left in place by CloseTableObject
		/// and by the remote close handler.
		/// </summary>
		private void CloseSharedTableWhenLeave()
		{
			Debug.Log("[TableDevice::CloseSharedTableWhenLeave]");

			string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
			if(isTableSharing && tableData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id && tableData.tableShape != TableShape.Custom) {
				RequestCloseTableToServer(userId);
			}
		}

		/// <summary>
		/// Goes through the same exit path as a local teleport-out. The loop does not stop at the
		/// first match, so every seat recorded for the local user gets its own non-immediate
		/// release request.
		/// </summary>
		private void ReleaseSeatWhenLeave()
		{
			Debug.Log("[TableDevice::ReleaseSeatWhenLeave]");

			if(isSelfSeated && tableData != null && tableData.seatsList != null) {
				string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
				for (int i = 0; i < tableData.seatsList.Count; i++) {
					if (tableData.seatsList[i].occupiedUserId == selfId) {
						Debug.Log("[TableDevice::ReleaseSeatWhenLeave] Self is seated at seat index: " + i + ", release it!");
						OnReceiveRequestTeleportExitSeatEvent(new RequestTeleportExitSeatEvent(selfId, i));
					}
				}
			}
		}

		/// <summary>
		/// A non-negative seatIndex targets that one seat. A negative index takes the first seat
		/// that is free in tableData and lockable on its Table seat. For example, with seat 0
		/// taken, seat 1 flagged CanNotBeHostControlLocked and seat 2 free, seat 2 is tried.
		/// </summary>
		private void OnReceiveViewerModeAvatarSitEvent(ViewerModeAvatarSitEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveViewerModeAvatarSitEvent] Try to lock to specific seat : " + theEvent.seatIndex);

			if (tableData == null) {
				Debug.LogError("[TableDevice::OnReceiveViewerModeAvatarSitEvent] Table data is null. Give up.");
				return;
			}

			if(tableData.seatsList == null) {
				Debug.LogError("[TableDevice::OnReceiveViewerModeAvatarSitEvent] Table data's seat list is null. Give up.");
				return;
			}

			if(table == null || !isTableSharing) {
				Debug.LogError("[TableDevice::OnReceiveViewerModeAvatarSitEvent] Table is not sharing, ignore lock to seat behaviour.");
				return;
			}

			if(currentOccupiedSeat != null) {
				Debug.LogError("[TableDevice::OnReceiveViewerModeAvatarSitEvent] You already occupy at a seat. Do nothing.");
				return;
			}

			// Read but not used below; the lock attempt identifies the seat only by index.
			string selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

			if(theEvent.seatIndex >= 0) {
				Debug.Log("[TableDevice::OnReceiveViewerModeAvatarSitEvent] Try to lock to specific seat : " + theEvent.seatIndex);
				// When the index is past the end of the list or the entry is null, the method
				// returns without any log or attempt.
				if(tableData.seatsList.Count > theEvent.seatIndex && tableData.seatsList[theEvent.seatIndex] != null) {
					// Two sources are checked together: tableData for recorded occupancy, and the
					// scene seat for its own lock and occupied flags. A seat free in data can
					// still be rejected by its component.
					if (!table.Seats[theEvent.seatIndex].CanNotBeHostControlLocked
						&& !table.Seats[theEvent.seatIndex].IsOccupiedByOthers)
					{
						TryToLockToSeat(theEvent.seatIndex);
						return;
					}
					else
					{
						Debug.LogError("[TableDevice::OnReceiveViewerModeAvatarSitEvent] The seat index: " + theEvent.seatIndex + " can not be host control locked. Ignore!");
						return;
					}
				}
			}
            else
            {
				// Seats recorded as occupied are skipped without a log, and a free but unlockable
				// seat logs and moves on. When no seat qualifies, nothing is attempted.
				for(int i = 0; i < tableData.seatsList.Count; i++)
				{
					if (string.IsNullOrEmpty(tableData.seatsList[i].occupiedUserId)) {
						if(!table.Seats[i].CanNotBeHostControlLocked
							&& !table.Seats[i].IsOccupiedByOthers)
						{
							TryToLockToSeat(i);
							return;
						}
						else
						{
							Debug.LogError("[TableDevice::OnReceiveViewerModeAvatarSitEvent] Try the possible seat index with " + i + ", but it can not be host control locked. Continue to try next.");
						}
					}
				}
			}
		}

		/// <summary>
		/// Index of the seat in the current lock attempt, or -1 when none is in progress.
		/// TryToLockToNextSeat continues from it, and the lock completion substitutes it when a
		/// response names another user.
		/// </summary>
		private int currentLockToSeatIndex = -1;
		/// <summary>
		/// Records the seat and counts the attempt, then hands off to the seat component. The
		/// server request itself is sent only when a RequestLockToSeatEvent reaches
		/// OnReceiveRequestLockToSeatEvent.
		/// </summary>
		private void TryToLockToSeat(int seatIndex)
		{
			currentLockToSeatIndex = seatIndex;
			trySeatCount++;
			Debug.Log("[TableDevice::TryToLockToSeat] currentLockToSeatIndex:" + currentLockToSeatIndex + " trySeatCount:" + trySeatCount);
			table.Seats[seatIndex].OnLockingToThisTarget();
		}

		/// <summary>
		/// Called after a failed lock response that was not EnterMultipleSeats. It scans from the
		/// seat after the last one tried, wrapping around, and tries the first free, lockable seat.
		/// When none qualifies, it returns without resetting the attempt state.
		/// </summary>
		private void TryToLockToNextSeat()
		{
			// Each TryToLockToSeat raises trySeatCount by one. With 4 seats, a failure after
			// attempt 4 still allows attempt 5, and a failure after attempt 5 gives 5 > 4, so the
			// sequence stops and resets: at most seat count plus one attempts.
			if(trySeatCount > tableData.seatsList.Count) {
				Debug.LogError("[TableDevice::TryToLockToNextSeat] Try to lock to seat failed. Do nothing.");
				ResetTryLockToSeat();
				return;
			}

			if (tableData == null) {
				Debug.LogError("[TableDevice::TryToLockToNextSeat] Table data is null. Give up.");
				return;
			}

			if(tableData.seatsList == null) {
				Debug.LogError("[TableDevice::TryToLockToNextSeat] Table data's seat list is null. Give up.");
				return;
			}

			if(table == null || !isTableSharing) {
				Debug.LogError("[TableDevice::TryToLockToNextSeat] Table is not sharing, ignore lock to seat behaviour.");
				return;
			}

			if(currentOccupiedSeat != null) {
				Debug.LogError("[TableDevice::TryToLockToNextSeat] You already occupy at a seat. Do nothing.");
				return;
			}

			int seatCount = tableData.seatsList.Count;

			// Advances past the seat just tried. From -1 the start is 0; with 4 seats and last
			// index 3, (3 + 1) % 4 = 0 wraps to the first seat.
			currentLockToSeatIndex = (currentLockToSeatIndex + 1) % seatCount;

			// Try to lock to the first nearby unoccupied seat
			for (int i = 0; i < seatCount; i++) {
				// Visits every seat once, starting at the advanced index. With 4 seats and start
				// 2, the order is 2, 3, 0, 1.
				int index = (currentLockToSeatIndex + i) % seatCount;
				if (string.IsNullOrEmpty(tableData.seatsList[index].occupiedUserId)) {
					if (!table.Seats[index].CanNotBeHostControlLocked
						&& !table.Seats[index].IsOccupiedByOthers) {
						Debug.Log("[TableDevice::TryToLockToNextSeat] Try the possible seat index with:" + index);
						TryToLockToSeat(index);
						return;
					}
					else
					{
						Debug.LogError("[TableDevice::TryToLockToNextSeat] Try the possible seat index with " + index + ", but it can not be host control locked. Continue to try next.");
					}
				}
			}
		}

		/// <summary>
		/// Lock attempts since the last ResetTryLockToSeat, compared with the seat count in
		/// TryToLockToNextSeat.
		/// </summary>
		private int trySeatCount = 0;
		/// <summary>
		/// Gates ProcessRequestShareTableEvent. Only Awake sets it, so refetches triggered by
		/// players joining do not hold share requests back.
		/// </summary>
		private bool isRetrievingTableStatus;
		/// <summary>
		/// The last host lock or unlock request received. It is kept so that a local avatar created
		/// later, or a table rebuilt from server data, can have the lock applied again.
		/// </summary>
		private bool isHostControlLockToSeat;
		/// <summary>
		/// Called after a successful lock and when attempts run out, so that the next sequence
		/// starts at seat 0 with a zero count.
		/// </summary>
		private void ResetTryLockToSeat()
		{
			currentLockToSeatIndex = -1;
			trySeatCount = 0;
		}

		/// <summary>
		/// Each join refetches and rebuilds the whole table from the server. Unlike Awake, this
		/// does not set isRetrievingTableStatus.
		/// </summary>
		private void OnPlayerJoinedRoom(PlayerJoinedRoomEvent theEvent)
		{
			GetTableStatusFromServer(OnGetTableStatusFromServerComplete);
		}

		/// <summary>
		/// Acts only while a table is shared. It starts one wait for the table if the leaver owns a
		/// non-custom table, plus one wait for each seat recorded for the leaver.
		/// </summary>
		private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent theEvent)
		{
			string leftUserId = theEvent.user.Profile.Id;
			Debug.Log("[TableDevice::OnOtherPlayerLeftRoom] User left room: " + leftUserId);

			if(isTableSharing) {
				if (tableData.ownerId == leftUserId && tableData.tableShape != TableShape.Custom) {
					Debug.Log("[TableDevice::OnOtherPlayerLeftRoom] The user is table owner, so start to wait for closing it.");
					StartCoroutine(WaitToCloseTableForLeftOwner(leftUserId));
				}

				if(tableData.seatsList != null) {
					for (int i = 0; i < tableData.seatsList.Count; i++) {
						if (tableData.seatsList[i] != null && tableData.seatsList[i].occupiedUserId == leftUserId) {
							Debug.Log("[TableDevice::OnOtherPlayerLeftRoom] The user is at seat, so start to wait for release his seat.");
							StartCoroutine(WaitToReleaseSeatForLeftOwner(i, leftUserId));
						}
					}
				}
			}
		}

		/// <summary>
		/// Polls once per frame for up to 450 frames, so the real time depends on frame rate. Any
		/// name other than the two placeholder strings means the user is the local user or is
		/// online again. If not, the seat is released on that user's behalf through the server.
		/// </summary>
		private IEnumerator WaitToReleaseSeatForLeftOwner(int seatIndex, string leftUserId)
		{
			Debug.Log("[TableDevice::WaitToReleaseSeatForLeftOwner] Wait and see if the owner comes back in a few seconds.");
			bool ownerIsBack = false;
			int waitTimeout = 450;
			for (int i = 0; i < waitTimeout; i++) {
				yield return null;
				// GetOwnerName returns "No user" only for an empty id, and "Unknown user" when the
				// id is neither the local user nor an online user.
				if(GetOwnerName(leftUserId) != "Unknown user" && GetOwnerName(leftUserId) != "No user") {
					ownerIsBack = true;
					break;
				}
			}

			if(!ownerIsBack) {
				Debug.Log("[TableDevice::WaitToReleaseSeatForLeftOwner] The seat owner is not back. Force to release the seat.");
				OnReceiveRequestTeleportExitSeatEvent(new RequestTeleportExitSeatEvent(leftUserId, seatIndex));
			}
            else
            {
				Debug.Log("[TableDevice::WaitToReleaseSeatForLeftOwner] The seat owner is back. Do nothing!");
			}
		}

		/// <summary>
		/// Same 450-frame poll as the seat wait. If the owner does not return,
		/// RequestForceCloseTableToServer closes the table locally at once and tells the other
		/// players.
		/// </summary>
		private IEnumerator WaitToCloseTableForLeftOwner(string leftUserId)
		{
			Debug.Log("[TableDevice::WaitToCloseTableForLeftOwner] Wait and see if the owner comes back in a few seconds.");
			bool ownerIsBack = false;
			int waitTimeout = 450;
			for (int i = 0; i < waitTimeout; i++) {
				yield return null;
				if(GetOwnerName(leftUserId) != "Unknown user" && GetOwnerName(leftUserId) != "No user") {
					ownerIsBack = true;
					break;
				}
			}

			if(!ownerIsBack) {
				Debug.Log("[TableDevice::WaitToCloseTableForLeftOwner] The table owner is not back. Force to close table.");
				RequestForceCloseTableToServer();
			}
            else
            {
				Debug.Log("[TableDevice::WaitToCloseTableForLeftOwner] The owner is back. Do nothing!");
			}
		}

		/// <summary>
		/// Replaces any existing non-custom table with one built from the event, with the given
		/// owner and freshly initialized seats. No server call is made, and isSelfSeated is left as
		/// it was.
		/// </summary>
		private void OnReceiveRemoteShareTableEvent(RemoteShareTableEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRemoteShareTableEvent] Shape: " + theEvent.tableShape.ToString()
																	 + " , Size: " + theEvent.tableSize.ToString()
																	 + " , Owner: " + theEvent.ownerId);
			// Close the previous table
			CloseTableObject();
			ClearTableData();

			// Create new table
			CreateTableObject(theEvent.tableShape, theEvent.tableSize);
			// CreateTableData takes shape and size from the Table component. For a custom table
			// the stored values can therefore differ from the event's.
			CreateTableData(table, theEvent.ownerId);

			isTableSharing = true;

			// Invoke events
			EventBus.TriggerEvent(new ShareTableEvent(theEvent.tableShape, theEvent.tableSize, theEvent.ownerId));
		}

		private void OnReceiveRemoteCloseTableEvent(RemoteCloseTableEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRemoteCloseTableEvent] Request user: " + theEvent.requestUserId);

			// For an embedded table, only the local seat reference is dropped. isTableSharing,
			// isSelfSeated and tableData stay as they were, and no CloseTableEvent is raised.
			if(tableData.tableShape == TableShape.Custom || tableData.tableSize == TableSize.Custom) {
				// Release the currentOccupiedSeat data if necessary.
				if (currentOccupiedSeat != null) {
					Debug.LogError("[TableDevice::OnReceiveRemoteCloseTableEvent] Release currentOccupiedSeat! index:" + currentOccupiedSeat.SeatIndex);
					currentOccupiedSeat = null;
				}
				Debug.Log("[TableDevice::OnReceiveRemoteCloseTableEvent] The table is an embedded one. Ignore.");
				return;
			}

			// Close the previous table
			CloseTableObject();
			ClearTableData();

			isTableSharing = false;
			isSelfSeated = false;

			EventBus.TriggerEvent(new CloseTableEvent(theEvent.requestUserId));
		}

		/// <summary>
		/// Validates the index against tableData, then records the occupant and raises
		/// OccupySeatEvent. The direction is taken from table.Seats at the same index, because
		/// seatsList is sized from table.SeatNumber in CreateTableData. isSelfSeated is not changed
		/// here.
		/// </summary>
		private void OnReceiveRemoteOccupySeatEvent(RemoteOccupySeatEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRemoteOccupySeatEvent] Request user: " + theEvent.requestUserId
																				  + ", SeatId: " + theEvent.seatIndex);

			if (tableData == null) {
				Debug.LogError("[TableDevice::OnReceiveRemoteOccupySeatEvent] Table data is null. Give up.");
				return;
			}

			if(tableData.seatsList == null) {
				Debug.LogError("[TableDevice::OnReceiveRemoteOccupySeatEvent] Table data's seat list is null. Give up.");
				return;
			}

			if(theEvent.seatIndex < 0 || theEvent.seatIndex >= tableData.seatsList.Count) {
				Debug.LogError("[TableDevice::OnReceiveRemoteOccupySeatEvent] Table data's seat list has count of " + tableData.seatsList.Count
																				  + ". Out of range for the seat index: " + theEvent.seatIndex);
				return;
			}

			if(tableData.seatsList[theEvent.seatIndex] == null) {
				Debug.LogError("[TableDevice::OnReceiveRemoteOccupySeatEvent] tableData.seatsList[inSeatindex] is null. Give up.");
				return;
			}

			// Overwrites any occupant already recorded; no conflict check is made against the
			// current occupant.
			tableData.seatsList[theEvent.seatIndex].occupiedUserId = theEvent.requestUserId;

			EventBus.TriggerEvent(new OccupySeatEvent(theEvent.requestUserId, theEvent.seatIndex, table.Seats[theEvent.seatIndex].SeatDirection));
		}

		/// <summary>
		/// Same validation as the remote occupy handler. The occupant is cleared to an empty
		/// string, which the free-seat checks treat as free.
		/// </summary>
		private void OnReceiveRemoteReleaseSeatEvent(RemoteReleaseSeatEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRemoteReleaseSeatEvent] Request user: " + theEvent.requestUserId
																				  + ", SeatId: " + theEvent.seatIndex);

			if (tableData == null) {
				Debug.LogError("[TableDevice::OnReceiveRemoteReleaseSeatEvent] Table data is null. Give up.");
				return;
			}

			if(tableData.seatsList == null) {
				Debug.LogError("[TableDevice::OnReceiveRemoteReleaseSeatEvent] Table data's seat list is null. Give up.");
				return;
			}

			if(theEvent.seatIndex < 0 || theEvent.seatIndex >= tableData.seatsList.Count) {
				Debug.LogError("[TableDevice::OnReceiveRemoteReleaseSeatEvent] Table data's seat list has count of " + tableData.seatsList.Count
																				  + ". Out of range for the seat index: " + theEvent.seatIndex);
				return;
			}

			if(tableData.seatsList[theEvent.seatIndex] == null) {
				Debug.LogError("[TableDevice::OnReceiveRemoteReleaseSeatEvent] tableData.seatsList[inSeatindex] is null. Give up.");
				return;
			}

			tableData.seatsList[theEvent.seatIndex].occupiedUserId = string.Empty;

			EventBus.TriggerEvent(new ReleaseSeatEvent(theEvent.requestUserId, theEvent.seatIndex));
		}

		/// <summary>
		/// Refused whenever tableData has an owner. This covers a shared table and also an earlier
		/// preview, since a preview records its owner too. The preview is built only locally and
		/// isTableSharing stays false.
		/// </summary>
		private void OnReceiveRequestPreviewTableEvent(RequestPreviewTableEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRequestPreviewTableEvent] Shape: " + theEvent.tableShape.ToString()
																		   + " , Size: " + theEvent.tableSize.ToString()
																		   + " , Owner: " + theEvent.ownerId);

			if(!string.IsNullOrEmpty(tableData.ownerId)) {
				string ownerName = GetOwnerName(tableData.ownerId);
				Debug.LogError("[TableDevice::OnReceiveRequestPreviewTableEvent] Can't preview the table. There is already a table shared by "
															 + tableData.ownerId
															 + (ownerName == "Unknown user" || ownerName == "No user" ? " (Unknown or no user)" : ""));
				return;
			}

			// CreateTableObject does nothing when a table object already exists. In that case only
			// the data is rebuilt, on the existing table.
			CreateTableObject(theEvent.tableShape, theEvent.tableSize);
			CreateTableData(table, theEvent.ownerId);

			EventBus.TriggerEvent(new PreviewTableEvent(theEvent.tableShape, theEvent.tableSize, theEvent.ownerId));
		}

		/// <summary>
		/// Handed to a coroutine so that it can wait for the initial server fetch to be applied.
		/// </summary>
		private void OnReceiveRequestShareTableEvent(RequestShareTableEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRequestShareTableEvent] Shape: " + theEvent.tableShape.ToString()
																		   + " , Size: " + theEvent.tableSize.ToString()
																		   + " , Owner: " + theEvent.ownerId);
			StartCoroutine(ProcessRequestShareTableEvent(theEvent));
		}

		/// <summary>
		/// Manual requests, with autoShare false, are counted for telemetry and proceed even when a
		/// table already has an owner. Automatic requests stop if an owner exists once the fetch is
		/// done. Each request that proceeds is cached and then sent to the server.
		/// </summary>
		private IEnumerator ProcessRequestShareTableEvent(RequestShareTableEvent theEvent)
		{
			Debug.Log("[TableDevice::ProcessRequestShareTableEvent] isRetrievingTableStatus: " + isRetrievingTableStatus);
			float startTime = Time.time;
			// Waits one frame per loop until the fetch from Awake has been applied. Without this,
			// an auto-share could go ahead before the server's existing table is known.
			while(isRetrievingTableStatus) {
				yield return null;
			}

			Debug.Log("[TableDevice::ProcessRequestShareTableEvent] waiting time: " + (Time.time - startTime));

			if(!theEvent.autoShare) {
				EventBus.TriggerEvent(new TelemetryStartSharingTableEvent(theEvent.tableShape, theEvent.tableSize));
            }
            else if (!string.IsNullOrEmpty(tableData.ownerId))
            {
                Debug.LogWarning("[TableDevice::OnReceiveRequestShareTableEvent] TableIsAlreadyShared! " +
					"Crrent owner: " + tableData.ownerId + " , Request owner: " + theEvent.ownerId);
                yield break;
            }

            // The cached copy always has autoShare false, because
            // OnRequestShareTableToServerComplete only reads its shape, size and owner.
            var autoShareEvent = new RequestShareTableEvent(theEvent.tableShape, theEvent.tableSize, theEvent.ownerId, false);
            // Must be queued before the request is sent. The completion callback dequeues one
            // entry per response, pairing responses with requests in FIFO order, and Queue.Dequeue
            // throws on an empty queue.
            cachedRequestShareTableEvents.Enqueue(autoShareEvent);
			RequestShareTableToServer(theEvent.tableShape, theEvent.tableSize, theEvent.ownerId);
		}

		/// <summary>
		/// A shared table is closed through the server, with the local teardown done in
		/// OnRequestCloseTableToServerComplete, and there is no owner check on that path. A preview
		/// is closed locally, and only by its own owner.
		/// </summary>
		private void OnReceiveRequestCloseTableEvent(RequestCloseTableEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRequestCloseTableEvent] Requester: " + theEvent.requestUserId);

			if(isTableSharing) {
				Debug.Log("[TableDevice::OnReceiveRequestCloseTableEvent] Table was sharing, request close table to server.");
				RequestCloseTableToServer(theEvent.requestUserId);
				EventBus.TriggerEvent(new TelemetryStopSharingTableEvent());
                return;
			}

			// Also reached when nothing is shown. An empty ownerId differs from any non-empty
			// requester, so the request is refused with an empty owner in the log.
			if(tableData.ownerId != theEvent.requestUserId) {
				Debug.LogError("[TableDevice::OnReceiveRequestCloseTableEvent] Can't close the table. The owner is not you, it's " + tableData.ownerId);
				return;
			}

			CloseTableObject();
			ClearTableData();

			isTableSharing = false;

			EventBus.TriggerEvent(new CloseTableEvent(theEvent.requestUserId));
		}

		/// <summary>
		/// Plain occupy: the result goes to OnRequestOccupySeatToServerComplete, which neither
		/// retries other seats nor raises LockToSeatEvent.
		/// </summary>
		private void OnReceiveRequestTeleportEnterSeatEvent(RequestTeleportEnterSeatEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRequestTeleportEnterSeatEvent] Requester: " + theEvent.requestUserId
																			   + ", SeatId: " + theEvent.seatIndex);
			RequestOccupySeatToServer(theEvent.seatIndex, theEvent.requestUserId);
		}

		/// <summary>
		/// Used by local exits, leave-time release, left-player timeouts and fetch reconciliation,
		/// always as a non-immediate release.
		/// </summary>
		private void OnReceiveRequestTeleportExitSeatEvent(RequestTeleportExitSeatEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRequestTeleportExitSeatEvent] Requester: " + theEvent.requestUserId
																			   + ", SeatId: " + theEvent.seatIndex);
			RequestReleaseSeatToServer(theEvent.seatIndex, theEvent.requestUserId, false);
		}

		/// <summary>
		/// The outcome is handled by OnRequestLockToSeatToServerComplete, which retries further
		/// seats on failure and raises LockToSeatEvent on success.
		/// </summary>
		private void OnReceiveRequestLockToSeatEvent(RequestLockToSeatEvent theEvent)
		{
			Debug.Log("[TableDevice::OnReceiveRequestLockToSeatEvent] Requester: " + theEvent.requestUserId
																			   + ", SeatId: " + theEvent.seatIndex);
			RequestLockToSeatToServer(theEvent.seatIndex, theEvent.requestUserId);
		}

		private void OnHostControlBeRequestedToLockToSpecificSeatEvent(HostControlBeRequestedToLockToSpecificSeatEvent inEvent)
		{
			Debug.Log("[TableDevice::OnHostControlBeRequestedToLockToSpecificSeatEvent] lock : " + inEvent.isLock+", seat : "+ inEvent.seatIndex);

			// Stored before any early return, so that OnCreateAvatarEvent and
			// CheckIsHostRequestedLockToSeat can apply the request again later.
			isHostControlLockToSeat = inEvent.isLock;
			// NoneVR player sit automatically
			if (null != CommonComponent.VRSystem.instance && NoneVRPlayerUtils.IsNoneVRDevice(CommonComponent.VRSystem.instance.CurrentHeadSetDevice))
			{
				// Non-VR devices leave the handling to viewer mode, passing true to mark a
				// specific seat along with its index.
				EventBus.TriggerEvent(new ViewerModeHandleLockToSeatEvent(inEvent.isLock, true, inEvent.seatIndex));
				return;
			}

			// Unlocking stands the avatar up again and switches HMD always-sit mode off. It has no
			// effect until the self avatar exists.
			if (!inEvent.isLock) // Just un-lock to seat
			{
                if (null != VRMeetingAvatarManager.instance && VRMeetingAvatarManager.instance.HMDHeightAdjuster != null && VRMeetingAvatarManager.instance.SelfAvatar != null)
                {
                    VRMeetingAvatarManager.instance.HMDHeightAdjuster.DisableAlwaysSitMode();
                    VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Stand;
					EventBus.TriggerEvent(new ViewerModeAvatarStandEvent());
				}
                else
                {
					Debug.LogWarning("[TableDevice::OnHostControlBeRequestedToLockToSpecificSeatEvent] Try to ask self avatar to un-lock to seat, but the avatar is not created yet.");
				}
			}
            else // Lock to the pre-assigned seat
			{
                if (null != VRMeetingAvatarManager.instance && VRMeetingAvatarManager.instance.HMDHeightAdjuster != null && VRMeetingAvatarManager.instance.SelfAvatar != null)
                {
                    VRMeetingAvatarManager.instance.HMDHeightAdjuster.EnableAlwaysSitMode();
                    VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Sit;
                    // Handled in this class by OnReceiveViewerModeAvatarSitEvent, which tries the
                    // given seat, or the first free lockable seat when the index is negative.
                    EventBus.TriggerEvent(new ViewerModeAvatarSitEvent(inEvent.seatIndex));
				}
                else
                {
					// The flag set above makes OnCreateAvatarEvent seat the avatar later. It
					// passes -1, though, so the specific seat index asked for here is not kept.
					Debug.LogError("[TableDevice::OnHostControlBeRequestedToLockToSpecificSeatEvent] Try to ask self avatar to lock to seat, but the avatar is not created yet, need to wait avatar creation.");
					// Signal will be handled until receiving CreateAvatarEvent
				}
			}
		}

		/// <summary>
		/// For a VR device only the unlock case acts here; a lock request just records the flag.
		/// CheckIsHostRequestedLockToSeat raises this event with true after a table is rebuilt.
		/// </summary>
		private void OnHostControlBeRequestedToLockToSeatEvent(HostControlBeRequestedToLockToSeatEvent inEvent)
		{
			Debug.Log("[TableDevice::OnHostControlBeRequestedToLockToSeatEvent] lock : " + inEvent.isLock);

			isHostControlLockToSeat = inEvent.isLock;
			// NoneVR player sit automatically
			if (null != CommonComponent.VRSystem.instance && NoneVRPlayerUtils.IsNoneVRDevice(CommonComponent.VRSystem.instance.CurrentHeadSetDevice))
			{
				// Non-VR devices get the request with the specific-seat flag false and seat index
				// -1.
				EventBus.TriggerEvent(new ViewerModeHandleLockToSeatEvent(inEvent.isLock, false, -1));
				return;
			}

			if (!inEvent.isLock)
			{
                if (null != VRMeetingAvatarManager.instance && VRMeetingAvatarManager.instance.HMDHeightAdjuster != null && VRMeetingAvatarManager.instance.SelfAvatar != null)
                {
                    VRMeetingAvatarManager.instance.HMDHeightAdjuster.DisableAlwaysSitMode();
                    VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Stand;
                    EventBus.TriggerEvent(new ViewerModeAvatarStandEvent());
				}
                else
                {
					Debug.LogWarning("[TableDevice::OnHostControlBeRequestedToLockToSeatEvent] Try to ask self avatar to un-lock to seat, but the avatar is not created yet.");
				}
			}
		}

		/// <summary>
		/// Applies a pending host lock, and only for the local avatar. VR devices sit the avatar
		/// and raise ViewerModeAvatarSitEvent(-1), which picks the first free lockable seat. Non-VR
		/// devices forward the lock to viewer mode instead.
		/// </summary>
		private void OnCreateAvatarEvent(CreateAvatarEvent inEvent)
		{
			Debug.Log("[TableDevice::OnCreateAvatarEvent] isHostControlLockToSeat : " + isHostControlLockToSeat + ", isLocal : " + inEvent.isLocal);

			if(isHostControlLockToSeat && inEvent.isLocal) {
				// NoneVR player sit automatically
				if (null != CommonComponent.VRSystem.instance && NoneVRPlayerUtils.IsNoneVRDevice(CommonComponent.VRSystem.instance.CurrentHeadSetDevice))
				{
					EventBus.TriggerEvent(new ViewerModeHandleLockToSeatEvent(true, true, -1));
					return;
				}

				if (null != VRMeetingAvatarManager.instance && VRMeetingAvatarManager.instance.HMDHeightAdjuster != null && VRMeetingAvatarManager.instance.SelfAvatar != null)
				{
					VRMeetingAvatarManager.instance.HMDHeightAdjuster.EnableAlwaysSitMode();
					VRMeetingAvatarManager.instance.SelfAvatar.avatarController.PoseMode = VRAvatar.AvatarPoseMode.Sit;
					EventBus.TriggerEvent(new ViewerModeAvatarSitEvent(-1));
				}
				else
				{
					Debug.LogError("[TableDevice::OnCreateAvatarEvent] Avatar should be created, but it's still null");
				}
			}
		}
		/// <summary>
		/// Does nothing while tableObj exists, so callers that want a new table close the old one
		/// first. The prefab is chosen by size alone, and the shape argument is not read. Sizes
		/// without a case, such as NotDefined, only log.
		/// </summary>
		private void CreateTableObject(TableShape tableShape, TableSize tableSize)
		{
			if (tableObj == null) {
				switch (tableSize) {
				case TableSize.Small:
					tableObj = Instantiate (tablePrefabs.smallUniversalTable);
					break;
				case TableSize.Medium:
					tableObj = Instantiate (tablePrefabs.mediumUniversalTable);
					break;
				case TableSize.Large:
					tableObj = Instantiate (tablePrefabs.largeUniversalTable);
					break;
				case TableSize.Auditorium:
					tableObj = Instantiate (tablePrefabs.universalAuditorium);
					break;
				case TableSize.Custom:
					// Assigns null when no Table exists in the scene. In that case tableObj stays
					// null and the custom branch below has nothing to adopt.
					table = FindObjectOfType<Table> ();
					break;
				default:
					Debug.LogError ("[TableDevice::CreateTableObject] The table size is not support: " + tableSize.ToString ());
					break;
				}

				if (tableObj != null) {
					// The appear effect is spawned only for instantiated tables, at the table's
					// position with no rotation. The effect instance is not kept.
					Instantiate (VRMeetingPrefabManager.instance.InMeetingPrefab.VFXPrefabsCategory.tableAppearVFXPrefab, tableObj.transform.position, Quaternion.identity);
					// Use non-custom shape to generate table event
					table = tableObj.GetComponent<Table> ();
					if (tableMaterials != null) {
						table.SetMaterial (tableMaterials);
					}
				} else {
					// Use custom shape to generate table event
					if (table != null) {
						// Adopts the embedded table's own GameObject, so tableObj and
						// IsTableExisting also reflect a custom table.
						tableObj = table.gameObject;
					}
				}
			}
		}

		/// <summary>
		/// Only non-custom tables are destroyed and forgotten. A custom table keeps both
		/// references, so a later CreateTableObject does nothing and the embedded table is reused.
		/// </summary>
		private void CloseTableObject()
		{
			if (table != null && table.Shape != TableShape.Custom) {
				if (tableObj) {
					Destroy(tableObj);
				}
				table = null;
				tableObj = null;
			}
		}

		/// <summary>
		/// The table parameter hides the static field, and every caller passes that field. Shape
		/// and size come from the Table component, not from the request, and the seat list is sized
		/// from table.SeatNumber. A null table leaves tableData as it was last cleared.
		/// </summary>
		private void CreateTableData(Table table, string ownerId)
		{
			if (table == null) {
				Debug.LogError("[TableDevice::CreateTableData] table is null");
				return;
			}

			Debug.Log("[TableDevice::CreateTableData] Table seat number: " + table.SeatNumber);

			tableData.tableShape = table.Shape;
			tableData.tableSize = table.Size;
			tableData.ownerId = ownerId;

			tableData.InitializeEmptySeats(table.SeatNumber);
		}

		/// <summary>
		/// Empties the existing TableData object rather than replacing it, so references to
		/// CurrentTableData stay valid.
		/// </summary>
		private void ClearTableData()
		{
			tableData.ClearTable();
		}

		/// <summary>
		/// Returns a real name or one of two placeholders: "No user" for an empty id and "Unknown
		/// user" for an id that is not local and not online. Callers detect absent users by
		/// comparing with these exact strings, so a real user with either name would be treated as
		/// absent.
		/// </summary>
		private string GetOwnerName(string ownerId)
		{
			if(string.IsNullOrEmpty(ownerId)) {
				return "No user";
			}

			if(VRMeetingDataManager.instance.UsersData.Me.Profile.Id == ownerId) {
				return VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
			}

			User user = VRMeetingDataManager.instance.UsersData.GetOnlineUser(ownerId);
			if (user != null) {
				return user.Profile.Name;
			}

			return "Unknown user";
		}

		/// <summary>
		/// Runs on resume only. It clears the held seat in local data and raises ReleaseSeatEvent;
		/// no server request or multiplayer message is sent, and currentOccupiedSeat itself is not
		/// cleared here.
		/// </summary>
		private void OnApplicationPauseCallback(bool inPause)
		{
			Debug.Log("[TableDevice::OnApplicationPauseCallback] inPause : " + inPause);

			if(!inPause && currentOccupiedSeat != null) {
				int seatIndex = currentOccupiedSeat.SeatIndex;
				tableData.seatsList[seatIndex].occupiedUserId = string.Empty;
				string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
				isSelfSeated = false;
				EventBus.TriggerEvent(new ReleaseSeatEvent(selfId, seatIndex));
			}
		}

		///////////////////////////////////////////////
		///////// Utilities to handle synchronization
		///////////////////////////////////////////////
		private void GetTableStatusFromServer(TableRequestCallbackDef.GetTablesDataCallback getTableStatusCallback)
		{
			Debug.Log("[TableDevice::GetTableStatusFromServer]");
			// When session or room data is missing, no request is sent and the callback is never
			// invoked.
			if ((null != VRMeetingDataManager.instance.SessionData)
				&& (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null))
			{
				VrMeetingWebServiceHelper client = new VrMeetingWebServiceHelper ();
				GetMeetingTablesInputModel inputModel = new GetMeetingTablesInputModel ();

				inputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
				client.GetTablesDataRequest (inputModel, getTableStatusCallback);
			}
		}

		/// <summary>
		/// Only the first table in the response is used. A non-empty owner means a table exists,
		/// and it is rebuilt by the coroutine, which may wait for the owner; afterwards any stored
		/// host lock is applied again. Otherwise everything is torn down locally and the local seat
		/// is dropped.
		/// </summary>
		private void OnGetTableStatusFromServerComplete(
			TableData[] inData,
			TableRequestCallbackDef.TableSharingControlCode inCode)
		{
			Debug.Log("[TableDevice::OnGetTableStatusFromServerComplete] " + inCode.ToString());

			if(inData != null && !string.IsNullOrEmpty(inData[0].ownerId)) {
				Debug.Log("[TableDevice::OnGetTableStatusFromServerComplete] Shape: " + inData[0].tableShape.ToString()
													 + ", Size: " + inData[0].tableSize.ToString()
													 + ", User Id: " + inData[0].ownerId);
				string ownerName = GetOwnerName(inData[0].ownerId);
				Debug.Log("[TableDevice::OnGetTableStatusFromServerComplete] There is a table shared by "
															 + inData[0].ownerId
															 + (ownerName == "Unknown user" || ownerName == "No user" ? " (Unknown or no user)" : ""));
				TableData curTableData = inData[0];
				StartCoroutine(WaitToHandleFetchedTableData(curTableData, () =>
				{
					CheckIsHostRequestedLockToSeat();
				}));
			}
            else
            {
				Debug.Log("[TableDevice::OnGetTableStatusFromServerComplete] There is no table.");
				string selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

				// CloseTableObject keeps an embedded custom table, but ClearTableData still wipes
				// its data and owner.
				CloseTableObject();
				ClearTableData();
				isRetrievingTableStatus = false;
				isTableSharing = false;

				EventBus.TriggerEvent(new CloseTableEvent(selfUserId));

                if (isSelfSeated)
                {
                    // Release data
                    isSelfSeated = false;
					// Seat index -1 is passed because no particular seat is identified at this
					// point.
					EventBus.TriggerEvent(new ReleaseSeatEvent(selfUserId, -1));
				}
			}
		}

		/// <summary>
		/// Re-raises the stored host lock once the rebuilt table exists. This class handles the
		/// event in OnHostControlBeRequestedToLockToSeatEvent, and for a non-VR device it is
		/// forwarded to viewer mode.
		/// </summary>
		private void CheckIsHostRequestedLockToSeat()
		{
			Debug.Log("[TableDevice::CheckIsHostRequestedLockToSeat] isHostControlLockToSeat : " + isHostControlLockToSeat);

			if (isHostControlLockToSeat)
			{
				EventBus.TriggerEvent(new HostControlBeRequestedToLockToSeatEvent(true));
			}
		}

		private IEnumerator WaitToHandleFetchedTableData(TableData curTableData, CallbackDefs.VoidDelegate inCb = null)
		{

			// In case of fetched data is not correct resulting in IndexOutofRange
			if (GetOwnerName(curTableData.ownerId) == "Unknown user" && VRMeetingDataManager.instance.UsersData.AllOnlineUsers.Length == 0) {
				Debug.LogError("[TableDevice::WaitToHandleFetchedTableData] The owner is an unknown user, wait and see if he comes back in a few seconds.");
				bool ownerIsBack = false;
				int waitTimeout = 450;
				for (int i = 0; i < waitTimeout; i++) {
					yield return null;
					if(GetOwnerName(curTableData.ownerId) != "Unknown user" && GetOwnerName(curTableData.ownerId) != "No user") {
						ownerIsBack = true;
						break;
					}
				}

				// Still unknown user, force to close table
				if(!ownerIsBack && curTableData.tableShape != TableShape.Custom) {
					Debug.LogError("[TableDevice::WaitToHandleFetchedTableData] The unknown owner is not back. Force to close table.");
					RequestForceCloseTableToServer();
					isRetrievingTableStatus = false;
					if(inCb != null) {
						inCb.Invoke();
					}
					yield break;
				}
			}

			// Continue with valid owner
			Debug.Log("[TableDevice::WaitToHandleFetchedTableData] The owner is valid. Create table.");

			// Check my seated information in the new fetched tableData
			bool hasSelfSeatedInformation = false;
			string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
			int occupiedSeatId = -1;

			// Must run before ClearTableData further down, because the local user's seat is read
			// from the old tableData, which that call wipes.
			if(isSelfSeated) {
				Debug.Log("[TableDevice::WaitToHandleFetchedTableData] Self is seated.");
				if(tableData != null && tableData.seatsList != null) {
					for (int i = 0; i < tableData.seatsList.Count; i++) {
						Debug.Log("[TableDevice::WaitToHandleFetchedTableData] Seat Index: " + i);
						if(tableData.seatsList[i].occupiedUserId == selfId) {
							Debug.Log("---- is occupied!!");
							hasSelfSeatedInformation = true;
							occupiedSeatId = i;
							break;
						}
					}
				}
			}

			// Create table
			CloseTableObject();
			ClearTableData();
			CreateTableObject(curTableData.tableShape, curTableData.tableSize);
			CreateTableData(table, curTableData.ownerId);

			// Finish the flag until we start to create table
			isRetrievingTableStatus = false;
			isTableSharing = true;

			// Invoke events
			EventBus.TriggerEvent(new ShareTableEvent(curTableData.tableShape, curTableData.tableSize, curTableData.ownerId));

			// Two frames pass between ShareTableEvent and the seat events below.
			yield return null;
			yield return null;

			// When the old data had no seat for the local user, the seat is dropped locally with
			// index -1. Otherwise the seat is teleported to and announced again.
			if(!hasSelfSeatedInformation) {
				Debug.Log("[TableDevice::WaitToHandleFetchedTableData] Release self seat because no my seated information for this table.");

				isSelfSeated = false;
				EventBus.TriggerEvent(new ReleaseSeatEvent(selfId, -1));

			}
            else
            {
				Debug.Log("[TableDevice::WaitToHandleFetchedTableData] Do not release self seat because my seated information still exists in this table.");
				table.Seats[occupiedSeatId].OnTeleportingToThisTarget();
				EventBus.TriggerEvent(new OccupySeatEvent(selfId, occupiedSeatId, table.Seats[occupiedSeatId].SeatDirection));
			}

			// The loop is bounded by the rebuilt list but reads the fetched list at the same
			// index, so the two are treated as parallel. Occupants who are online, or the local
			// user, are copied over and announced. Any other occupant is released through the
			// server on their behalf.
			if (tableData != null && tableData.seatsList != null) {
				for (int i = 0; i < tableData.seatsList.Count; i++) {
					Debug.Log("[TableDevice::WaitToHandleFetchedTableData] Seat " + i + ": " + curTableData.seatsList[i].occupiedUserId);
					if (!string.IsNullOrEmpty(curTableData.seatsList[i].occupiedUserId)) {
						Debug.Log("---- Fill into tableData");
						if (VRMeetingDataManager.instance.UsersData.GetOnlineUser(curTableData.seatsList[i].occupiedUserId) != null
							|| curTableData.seatsList[i].occupiedUserId == selfId) {
							tableData.seatsList[i].occupiedUserId = curTableData.seatsList[i].occupiedUserId;
							EventBus.TriggerEvent(new OccupySeatEvent(tableData.seatsList[i].occupiedUserId, i, table.Seats[i].SeatDirection));
						}
						else
						{
							OnReceiveRequestTeleportExitSeatEvent(new RequestTeleportExitSeatEvent(curTableData.seatsList[i].occupiedUserId, i));
						}
					}
				}
			}

			if(inCb != null) {
				inCb.Invoke();
			}
		}

		/////////////////////////////////////////////////
		///////// Utilities to request & response server
		/////////////////////////////////////////////////
		private void RequestShareTableToServer(TableShape tableShape, TableSize tableSize, string userId)
		{
			Debug.Log("[TableDevice::RequestShareTableToServer]");
			if ((null != VRMeetingDataManager.instance.SessionData)
				&& (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null))
			{
				VrMeetingWebServiceHelper client = new VrMeetingWebServiceHelper ();
				ShareMeetingTableInputModel inputModel = new ShareMeetingTableInputModel ();

				inputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;

                Debug.Log("[TableDevice::RequestShareTableToServer] Shape: " + tableShape.ToString()
															 + ", Size: " + tableSize.ToString()
															 + ", User id: " + userId);
                inputModel.shape = (int)tableShape;
				inputModel.size = (int)tableSize;
				inputModel.userGuid = userId;
				inputModel.version = Version.GetFullVersion();

				client.ShareTableRequest (inputModel, OnRequestShareTableToServerComplete);
			}
		}

		/// <summary>
		/// The entry is dequeued before the success check, so a failed response still consumes its
		/// matching request. On success the share message goes out first, then the table is built
		/// and ShareTableEvent is raised.
		/// </summary>
		private void OnRequestShareTableToServerComplete(bool inSucceed, TableRequestCallbackDef.TableSharingControlCode inCode)
		{
			Debug.Log("[TableDevice::OnRequestShareTableToServerComplete] " + inCode.ToString());

            RequestShareTableEvent cachedRequest = cachedRequestShareTableEvents.Dequeue();

            if (!inSucceed) {
                Debug.LogError("[TableDevice::OnRequestShareTableToServerComplete] Can't share the table. The error code is " + inCode.ToString());
				return;
            }

            // Succeed, share table
            if (cachedRequest != null)
            {
                VRMeetingMultiplayerManager.instance.SendShareTableMessage(cachedRequest.tableShape, cachedRequest.tableSize, cachedRequest.ownerId);

                // No close happens first. If this user's preview table already exists, it is kept
                // as is and only its data takes on the owner.
                CreateTableObject(cachedRequest.tableShape, cachedRequest.tableSize);
                CreateTableData(table, cachedRequest.ownerId);

                isTableSharing = true;

                EventBus.TriggerEvent(new ShareTableEvent(cachedRequest.tableShape, cachedRequest.tableSize, cachedRequest.ownerId));
			}
            else
            {
				Debug.LogError("[TableDevice::OnRequestShareTableToServerComplete] No cached event.");
            }
		}

		/// <summary>
		/// Reuses the share input model with shape and size set to 0. Local teardown waits for
		/// OnRequestCloseTableToServerComplete.
		/// </summary>
		private void RequestCloseTableToServer(string userId)
		{
			Debug.Log("[TableDevice::RequestCloseTableToServer]");
			if ((null != VRMeetingDataManager.instance.SessionData)
				&& (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null))
			{
				VrMeetingWebServiceHelper client = new VrMeetingWebServiceHelper ();
				ShareMeetingTableInputModel inputModel = new ShareMeetingTableInputModel ();

				inputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
				inputModel.shape = 0;
				inputModel.size = 0;
				inputModel.userGuid = userId;
				inputModel.version = Version.GetFullVersion();

				client.CloseTableRequest (inputModel, OnRequestCloseTableToServerComplete);
			}
		}

		/// <summary>
		/// A TableDataNotFound failure is handled like success: the server holds no table, so the
		/// local table is still closed and the other players are told.
		/// </summary>
		private void OnRequestCloseTableToServerComplete(bool inSucceed, TableRequestCallbackDef.TableSharingControlCode inCode)
		{
			Debug.Log("[TableDevice::OnRequestCloseTableToServerComplete] " + inCode.ToString());

			if (!inSucceed) {
                Debug.LogError("[TableDevice::OnRequestCloseTableToServerComplete] Can't close the table. The error code is " + inCode.ToString());
				if(inCode != TableRequestCallbackDef.TableSharingControlCode.TableDataNotFound) {
					return;
				}
			}

			// The close message and CloseTableEvent carry the local user's id, not the requester
			// id sent to the server.
			string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
			VRMeetingMultiplayerManager.instance.SendCloseTableMessage(selfId);

			CloseTableObject();
			ClearTableData();

			isTableSharing = false;

			EventBus.TriggerEvent(new CloseTableEvent(selfId));
		}

		/**
         * Force to close table if the owner is left.
         */
		public void RequestForceCloseTableToServer()
		{
			// Unlike the normal close, this does not wait for the server: the request is sent with
			// no callbacks, and the table is closed locally and announced to other players
			// straight away. Nothing happens when session or room data is missing.
			Debug.Log("[TableDevice::RequestForceCloseTableToServer]");
            if ((null != VRMeetingDataManager.instance.SessionData)
                && (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null))
            {
                VrMeetingWebServiceHelper client = new VrMeetingWebServiceHelper();
                ShareMeetingTableInputModel inputModel = new ShareMeetingTableInputModel();

                inputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                inputModel.shape = 0;
                inputModel.size = 0;
				string userId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
				inputModel.userGuid = userId;
				inputModel.version = Version.GetFullVersion();

                client.ForceCloseTableRequest(inputModel, null, null);

				string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
				VRMeetingMultiplayerManager.instance.SendCloseTableMessage(selfId);

				CloseTableObject();
				ClearTableData();

				isTableSharing = false;

				EventBus.TriggerEvent(new CloseTableEvent(selfId));
			}
		}

        /// <summary>
        /// Uses the same enter-seat endpoint and table index 0 as RequestOccupySeatToServer; only
        /// the completion callback differs.
        /// </summary>
        private void RequestLockToSeatToServer(int seatIndex, string requestUserId)
        {
			Debug.Log("[TableDevice::RequestLockToSeatToServer] Seat Index: " + seatIndex + ", UserGuid: " + requestUserId);
            if ((null != VRMeetingDataManager.instance.SessionData)
                && (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null))
            {
                VrMeetingWebServiceHelper client = new VrMeetingWebServiceHelper();
                EnterSeatOfTableInputModel inputModel = new EnterSeatOfTableInputModel();

                inputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                inputModel.tableIndex = 0;
                inputModel.seatIndex = seatIndex;
                inputModel.userGuid = requestUserId;
                inputModel.version = Version.GetFullVersion();

				client.EnterSeatOfTableRequest(inputModel, OnRequestLockToSeatToServerComplete);
            }
        }

        /// <summary>
        /// The response is first normalized to the local user. On failure, the previous seat is
        /// handled, then the code either checks the server again for an existing seat or tries the
        /// next seat. On success, the seat is recorded, broadcast, and announced with
        /// OccupySeatEvent plus LockToSeatEvent, which carries the teleport position and direction.
        /// </summary>
        private void OnRequestLockToSeatToServerComplete(bool inSucceed, string inUserGuid, int inSeatindex, TableRequestCallbackDef.TableSharingControlCode inCode)
        {
			Debug.Log("[TableDevice::OnRequestLockToSeatToServerComplete] SeatIndex: " + inSeatindex + ", Succeed: " + inSucceed + ", UserGuid: " + inUserGuid);

			// Handle non-native-related behaviour. In this case, it should have to specify which seat to lock.
			// So the response may not select the specific seat.
            if (inSeatindex != -1 && !string.IsNullOrEmpty(inUserGuid))
            {
				string selfUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
				if(inUserGuid != selfUserId) {
					Debug.LogError("[TableDevice::OnRequestLockToSeatToServerComplete] Response data not match! Request/Response seatIndex: " + currentLockToSeatIndex + "/" + inSeatindex
															     + ", UserGuid: " + selfUserId + "/" + inUserGuid);
					inUserGuid = selfUserId;
					inSeatindex = currentLockToSeatIndex;
				}
			}

            if (!inSucceed) {
                Debug.LogError("[TableDevice::OnRequestLockToSeatToServerComplete] Can't occupy seat to server. The error code is " + inCode.ToString());

                // Acts only when the seat being tried is in range and has an occupant recorded. If
                // that occupant is the local user and isSelfSeated is true,
                // ViewerModeAvatarTeleportEvent is raised.
                if (currentLockToSeatIndex >= 0 && currentLockToSeatIndex < tableData.seatsList.Count && !string.IsNullOrEmpty(tableData.seatsList[currentLockToSeatIndex].occupiedUserId))
                {
                    string mySelfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
					bool isMyOccupySeat = tableData.seatsList[currentLockToSeatIndex].occupiedUserId == mySelfId;
					Debug.Log(string.Format("[TableDevice::OnRequestLockToSeatToServerComplete] Previous locked seat isMyOccupySeat: {0} isSelfSeated: {1}",
															  isMyOccupySeat, isSelfSeated));

					if(isMyOccupySeat && isSelfSeated) {
						Debug.LogWarning("[TableDevice::OnRequestLockToSeatToServerComplete] Release previous locked seat.");

                        EventBus.TriggerEvent(new ViewerModeAvatarTeleportEvent());
                    }
				}

                // handle multi player seat stand bug
                if (inCode == TableRequestCallbackDef.TableSharingControlCode.EnterMultipleSeats)
				{
                    GetTableStatusFromServer(CheckSelfSeatStatus);
                }
                else
                {
                    TryToLockToNextSeat();
                }
			}
            else
            {
				if (tableData == null) {
					Debug.LogError("[TableDevice::OnRequestLockToSeatToServerComplete] Table data is null. Give up.");
					return;
				}

				if(tableData.seatsList == null) {
					Debug.LogError("[TableDevice::OnRequestLockToSeatToServerComplete] Table data's seat list is null. Give up.");
					return;
				}

                // A seat index beyond the local list is released on the server at once, with
                // immediate true, so the server does not keep a seat the client cannot show.
                if (tableData.seatsList.Count <= inSeatindex)
                {
					Debug.LogError("[TableDevice::OnRequestLockToSeatToServerComplete] Table data's seat list has count of " + tableData.seatsList.Count
															     + ". Out of range for the seat index: " + inSeatindex);
					// Release the seat to give back the occupied data on the server.
					RequestReleaseSeatToServer(inSeatindex, inUserGuid, true);
					return;
				}

				if(tableData.seatsList[inSeatindex] == null) {
					Debug.LogError("[TableDevice::OnRequestLockToSeatToServerComplete] tableData.seatsList[inSeatindex] is null. Give up.");
					return;
				}

				// Reset before recording, so that the next lock sequence starts from seat 0 with a
				// zero attempt count.
				ResetTryLockToSeat();

				tableData.seatsList[inSeatindex].occupiedUserId = inUserGuid;
				VRMeetingMultiplayerManager.instance.SendOccupySeatMessage(inSeatindex, inUserGuid);

				if(inUserGuid == VRMeetingDataManager.instance.UsersData.Me.Profile.Id) {
					isSelfSeated = true;
				}

				EventBus.TriggerEvent(new OccupySeatEvent(inUserGuid, inSeatindex, table.Seats[inSeatindex].SeatDirection));
				EventBus.TriggerEvent(new LockToSeatEvent(inUserGuid, inSeatindex, table.Seats[inSeatindex].TeleportTargetPosition, table.Seats[inSeatindex].SeatDirection));
			}
        }

        /// <summary>
        /// Same request shape as the lock path, with the outcome handled by
        /// OnRequestOccupySeatToServerComplete.
        /// </summary>
        private void RequestOccupySeatToServer(int seatIndex, string requestUserId)
        {
			Debug.Log("[TableDevice::RequestOccupySeatToServer] Seat Index: " + seatIndex + ", UserGuid: " + requestUserId);
			if ((null != VRMeetingDataManager.instance.SessionData)
				&& (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null))
			{
				VrMeetingWebServiceHelper client = new VrMeetingWebServiceHelper ();
				EnterSeatOfTableInputModel inputModel = new EnterSeatOfTableInputModel ();

				inputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
				inputModel.tableIndex = 0;
				inputModel.seatIndex = seatIndex;
				inputModel.userGuid = requestUserId;
				inputModel.version = Version.GetFullVersion();

				client.EnterSeatOfTableRequest (inputModel, OnRequestOccupySeatToServerComplete);
			}
		}

		/// <summary>
		/// On success the seat is recorded, the occupy message is sent, isSelfSeated is set when
		/// the seat is the local user's, and OccupySeatEvent is raised. A failure only logs, with
		/// no retry.
		/// </summary>
		private void OnRequestOccupySeatToServerComplete(bool inSucceed, string inUserGuid, int inSeatindex, TableRequestCallbackDef.TableSharingControlCode inCode)
		{
            Debug.Log("[TableDevice::OnRequestOccupySeatToServerComplete] SeatIndex: " + inSeatindex + ", Succeed: " + inSucceed + ", UserGuid: " + inUserGuid);

            if (!inSucceed) {
                Debug.LogError("[TableDevice::OnRequestOccupySeatToServerComplete] Can't occupy seat to server. The error code is " + inCode.ToString());
                return;
            }

            if (tableData == null) {
                Debug.LogError("[TableDevice::OnRequestOccupySeatToServerComplete] Table data is null. Give up.");
                return;
            }

            if(tableData.seatsList == null) {
                Debug.LogError("[TableDevice::OnRequestOccupySeatToServerComplete] Table data's seat list is null. Give up.");
                return;
            }

            if (tableData.seatsList.Count <= inSeatindex)
            {
                Debug.LogError("[TableDevice::OnRequestOccupySeatToServerComplete] Table data's seat list has count of " + tableData.seatsList.Count
                                                             + ". Out of range for the seat index: " + inSeatindex);
                return;
            }

            if(tableData.seatsList[inSeatindex] == null) {
                Debug.LogError("[TableDevice::OnRequestOccupySeatToServerComplete] tableData.seatsList[inSeatindex] is null. Give up.");
                return;
            }

            tableData.seatsList[inSeatindex].occupiedUserId = inUserGuid;

			VRMeetingMultiplayerManager.instance.SendOccupySeatMessage(inSeatindex, inUserGuid);

			if(inUserGuid == VRMeetingDataManager.instance.UsersData.Me.Profile.Id) {
				isSelfSeated = true;
			}

            EventBus.TriggerEvent(new OccupySeatEvent(inUserGuid, inSeatindex, table.Seats[inSeatindex].SeatDirection));
		}

		/// <summary>
		/// immediate is forwarded to LeaveSeatOfTableRequest, and only the out-of-range lock
		/// response passes true. Requests are skipped when session or room data is missing.
		/// </summary>
		private void RequestReleaseSeatToServer(int seatIndex, string requestUserId, bool immediate = false)
		{
			Debug.Log("[TableDevice::RequestReleaseSeatToServer] Seat Index: " + seatIndex + ", UserGuid: " + requestUserId);
			if ((null != VRMeetingDataManager.instance.SessionData)
				&& (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null))
			{
				VrMeetingWebServiceHelper client = new VrMeetingWebServiceHelper ();
				EnterSeatOfTableInputModel inputModel = new EnterSeatOfTableInputModel ();

				inputModel.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
				inputModel.tableIndex = 0;
				inputModel.seatIndex = seatIndex;
				inputModel.userGuid = requestUserId;
				inputModel.version = Version.GetFullVersion();

				client.LeaveSeatOfTableRequest (inputModel, OnRequestReleaseSeatToServerComplete, immediate);
			}
		}

		/// <summary>
		/// On success the seat is cleared, the release message is sent, isSelfSeated is cleared
		/// when the seat was the local user's, and ReleaseSeatEvent is raised.
		/// </summary>
		private void OnRequestReleaseSeatToServerComplete(bool inSucceed, string inUserGuid, int inSeatIndex, TableRequestCallbackDef.TableSharingControlCode inCode)
		{
            Debug.Log("[TableDevice::OnRequestReleaseSeatToServerComplete] SeatIndex: " + inSeatIndex + ", Succeed: " + inSucceed + ", UserGuid: " + inUserGuid);

            if (!inSucceed) {
                Debug.LogError("[TableDevice::OnRequestReleaseSeatToServerComplete] Can't release seat to server. The error code is " + inCode.ToString());
                return;
            }

            if (tableData == null) {
                Debug.LogError("[TableDevice::OnRequestReleaseSeatToServerComplete] Table data is null. Give up.");
                return;
            }

            if(tableData.seatsList == null) {
                Debug.LogError("[TableDevice::OnRequestReleaseSeatToServerComplete] Table data's seat list is null. Give up.");
                return;
            }

            if (tableData.seatsList.Count <= inSeatIndex)
            {
                Debug.LogError("[TableDevice::OnRequestReleaseSeatToServerComplete] Table data's seat list has count of " + tableData.seatsList.Count
                                                             + ". Out of range for the seat index: " + inSeatIndex);
                return;
            }

            if(tableData.seatsList[inSeatIndex] == null) {
                Debug.LogError("[TableDevice::OnRequestReleaseSeatToServerComplete] tableData.seatsList[inSeatindex] is null. Give up.");
                return;
            }

			tableData.seatsList[inSeatIndex].occupiedUserId = string.Empty;

			VRMeetingMultiplayerManager.instance.SendReleaseSeatMessage(inSeatIndex, inUserGuid);

			if(inUserGuid == VRMeetingDataManager.instance.UsersData.Me.Profile.Id) {
				isSelfSeated = false;
			}

			EventBus.TriggerEvent(new ReleaseSeatEvent(inUserGuid, inSeatIndex));
		}

        /// <summary>
        /// Runs after an EnterMultipleSeats failure. It looks in the server snapshot for a seat
        /// recorded for the local user and, if one is found, replays a successful lock response for
        /// it. If none is found, nothing happens and the lock sequence ends.
        /// </summary>
        private void CheckSelfSeatStatus(TableData[] inData, TableRequestCallbackDef.TableSharingControlCode inCode)
        {
			Debug.Log("[TableDevice::CheckSelfSeatStatus] " + inCode.ToString());
			if (inData != null
				&& !string.IsNullOrEmpty(inData[0].ownerId)
				&& tableData != null) // If self not sit on chair before and responese success, tableData is null
			{
				// Check my seated information in the new fetched tableData
				TableData curTableData = inData[0];
				string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

				// Bounded by the local seat count but indexes the fetched list, so the two lists
				// are again treated as parallel.
				for (int i = 0; i < tableData.seatsList.Count; i++) {
					Debug.Log("[TableDevice::CheckSelfSeatStatus] Check seat " + i + ": " + curTableData.seatsList[i].occupiedUserId);
					if (selfId.Equals(curTableData.seatsList[i].occupiedUserId)) {
                        // The replayed response carries the local user, so the normalization step
                        // leaves it unchanged. The seat is then recorded, broadcast and locked as
                        // if the server had just granted it.
                        OnRequestLockToSeatToServerComplete(true, selfId, i, TableRequestCallbackDef.TableSharingControlCode.Normal);
						break;
					}
				}
			}
		}

        /// <summary>
        /// One entry for each share request sent, consumed in FIFO order by
        /// OnRequestShareTableToServerComplete.
        /// </summary>
        private Queue<RequestShareTableEvent> cachedRequestShareTableEvents = new Queue<RequestShareTableEvent>();
	}
}
