/*
 * Keeps this device's lists of open panels and content windows, its published windows keyed by
 * guid, and its per-texture memory records, and answers EventBus requests against them. Handlers
 * read these collections to report placed windows grouped by kind, the window count and texture
 * memory usage. Other handlers change them when a window is removed, when the permission setting
 * changes, or when everything is torn down. ForceDestroyAllStackUi destroys every published UI,
 * content window and panel, and sends a stop-receiving telemetry event for each published window
 * of a recognised kind. CreateContentWindowAtFixedPoint builds a window from the factory,
 * registers it, opens it and can publish it; the web-page handler calls it and then puts the
 * window on the stack.
 */
namespace VRMeeting.PDS
{
	using System;
	using System.Collections.Generic;
	using CommonComponent;
	using Events;
	using Events.PDS;
	using Events.PDS.UI.ContentWindow;
	using Events.PlacedObjects;
	using Events.UI;
	using Multiplayer;
	using PlacedObjects;
	using PDS.UI;
	using PDS.UI.Panel;
	using PDS.UI.ContentWindow;
	using UnityEngine;
	using RecordMemory;
	using VRMeeting.Events.Multiplayer;
	using VRMeeting.Telemetry;
	using Events.TelemetryEvents;


	public partial class PDSStackUiDevice : MonoBehaviour
	{
		/// <summary>
		/// Panel controllers that ForceDestroyAllStackUi destroys and then clears.
		/// </summary>
		List<PDSPanelBaseController> panels = new List<PDSPanelBaseController>();
		/// <summary>
		/// Open content windows. This list is the source for the placed-info reports, the telemetry
		/// window count and the permission sweeps over the local user's own windows.
		/// </summary>
		List<PDSContentWindowBaseController> contentWindows = new List<PDSContentWindowBaseController>();

		/// <summary>
		/// Published windows keyed by guid. Removal looks a window up here by guid, and
		/// HandleRequestControlBtns scans it by owner id.
		/// </summary>
		Dictionary<string, PDSUiStackObj> publishedUis = new Dictionary<string, PDSUiStackObj>();
		List<String> unpublishedUiGuids = new List<string>();

		/// <summary>
		/// One record per texture id; OnRecordContentWindowTextureMemoryUsageEvent never adds a
		/// second record for the same id.
		/// </summary>
		List<TextureMemoryRecord> textureMemoryRecords = new List<TextureMemoryRecord>();
		/// <summary>
		/// Maps a window's game object id to the record it last reported. Several windows may point
		/// at the same record.
		/// </summary>
		Dictionary<long, TextureMemoryRecord> winGoIdVsTextureMemRecords = new Dictionary<long, TextureMemoryRecord>();

		private Dictionary<string, string> noOwnerWindowsMap = new Dictionary<string, string>();

		bool lastFocused = true;

		/// <summary>
		/// Unix epoch in UTC, used as the zero point for GetTimeStampInMiliSec.
		/// </summary>
		readonly DateTime timeOf1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Tears down all stack UI in three passes: published UIs, then content windows, then
		/// panels. Each collection is cleared only after its loop ends, because removing entries
		/// from publishedUis while enumerating it would throw.
		/// </summary>
		private void ForceDestroyAllStackUi()
		{
			Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi][Enter]");
			
			if (null != publishedUis)
			{
				foreach (KeyValuePair<string, PDSUiStackObj> item in publishedUis)
				{
					if (item.Value.IsPublished)
					{
						string guid = item.Key;

						// Controller types are checked in a fixed order and the first match
						// decides the telemetry category and file type. A published window
						// matching none of them sends no event but is still destroyed.
						if (item.Value.GetComponent<PDSContentWindowVirtualDesktopMenuController>())
						{
							Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi] TelemetryStopReceivingContentEvent, FileType.VirtualDesktop: " + guid);
							EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.VirtualDesktop, FileType.VirtualDesktop, guid));
						}
						else if (item.Value.GetComponent<PDSContentWindowMovMenuController>())
						{
							Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi] TelemetryStopReceivingContentEvent, FileType.Movie: " + guid);
							EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Movie, guid));
						}
						else if (item.Value.GetComponent<PDSContentWindowPicMenuController>())
						{
							Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi] TelemetryStopReceivingContentEvent, FileType.Picture: " + guid);
							EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Picture, guid));
						}
						else if (item.Value.GetComponent<PDSContentWindowPptMenuController>())
						{
							Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi] TelemetryStopReceivingContentEvent, FileType.PowerPoint: " + guid);
							EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.PowerPoint, guid));
						}
						else if (item.Value.GetComponent<PDSContentWindowPdfMenuController>())
						{
							Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi] TelemetryStopReceivingContentEvent, FileType.Pdf: " + guid);
							EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.File, FileType.Pdf, guid));
						}
						else if (item.Value.GetComponent<PDSContentWindowWebPageMenuController>())
						{
							Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi] TelemetryStopReceivingContentEvent, FileType.Webpage: " + guid);
							EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.WebNonVideo, FileType.Webpage, guid));
						}
						else if (item.Value.GetComponent<PDSContentWindowWhiteboardController>())
						{
							Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi] TelemetryStopReceivingContentEvent, FileType.Whiteboard: " + guid);
							EventBus.TriggerEvent(new TelemetryStopReceivingContentEvent(TelemetryContentCategory.Whiteboard, FileType.Whiteboard, guid));							
						}
					}

					// Unity's Destroy takes effect at the end of the frame, so the objects still
					// exist while the loops run.
					if (null != item.Value)
					{
						Destroy(item.Value.gameObject);
					}
				}
				publishedUis.Clear();
			}
			
			if (null != contentWindows)
			{
				for (int i = 0; i < contentWindows.Count; i++)
				{
					if (null != contentWindows[i])
					{
						Destroy(contentWindows[i].gameObject);
					}
				}
				contentWindows.Clear();
			}
			
			if (null != panels)
			{
				for (int i = 0; i < panels.Count; i++)
				{
					if (null != panels[i])
					{
						Destroy(panels[i].gameObject);
					}
				}
				panels.Clear();
			}
			Debug.Log("[PDSStackUiDevice][ForceDestroyAllStackUi][Leave]");
		}

		/// <summary>
		/// Milliseconds since the Unix epoch in UTC. The cast truncates any fraction, so 1.9 ms
		/// after the epoch gives 1.
		/// </summary>
		long GetTimeStampInMiliSec()
		{
			TimeSpan toNow = DateTime.UtcNow - this.timeOf1970;
			return (long)toNow.TotalMilliseconds;
		}

		void OnGetContentRoomPresenterDataScreensCompleteEvent(GetContentRoomPresenterDataScreensCompleteEvent inEvent)
		{
			Debug.Log("[PDSStackUiDevice][OnGetContentRoomPresenterDataScreensCompleteEvent]");
			// Only marks the big-screen data fetch as done; nothing is read from the event.
			isGettingBigScreenDataComplete = true;
		}

		/// <summary>
		/// Sorts every content window into one of five kind lists and replies with one event per
		/// list.
		/// </summary>
		void OnRetrieveContentWindowPlacedInfosEvent(RetrieveContentWindowPlacedInfosEvent theEvent)
		{
			Debug.Log("[PDSStackUiDevice][OnRetrieveContentWindowPlacedInfosEvent] Count:" + contentWindows.Count.ToString());
			var documentInfos = new List<PlacedObjectInfo>();
			var videoInfos = new List<PlacedObjectInfo>();
			var imageInfos = new List<PlacedObjectInfo>();
			var webBrowserInfos = new List<PlacedObjectInfo>();
			var sharedScreenInfos = new List<PlacedObjectInfo>();

			contentWindows.ForEach((window) =>
			{
				var info = new ContentWindowPlacedInfo(window);
				// Unpublished windows leave guid and fileId unset and skip the file-type switch.
				if (window.MyPublishedContentWindowData == null)
				{
					// not published yet: no file type to read, listed as the other files are
					info.type = ContentWindowType.document;
					documentInfos.Add(info);
					return;
				}
				info.guid = window.MyPublishedContentWindowData.guid;
				info.fileId = window.MyPublishedContentWindowData.fileId;
				// Maps file types to the coarser window kinds. For example, a FileType.Live window
				// reports as image, and FileType.Youtube reports as webbrowser.
				switch (window.MyPublishedContentWindowData.fileType)
				{					
					case FileType.Pdf:
					case FileType.Picture:
					case FileType.Unsupported:
					case FileType.Div:
					case FileType.Msg:
					case FileType.Xls:
					case FileType.Doc:
					case FileType.Ppt:
					case FileType.Zip:
					case FileType.PowerPoint:
					case FileType.Music:
					case FileType.Insert:
					case FileType.Other:
					case FileType.Assets:
					case FileType.Whiteboard:
					case FileType.VideoPlayback:
					case FileType.VirtualDesktop:
					case FileType.Worksheet:
					case FileType.DesignGuidanceTool:
					case FileType.FlockFly:
					case FileType.CanvasFleet:
						info.type = ContentWindowType.document;
						documentInfos.Add(info);
						break;
					case FileType.Image:
					case FileType.ImageFile:
					case FileType.Live:
						info.type = ContentWindowType.image;
						imageInfos.Add(info);
						break;
					case FileType.Video:
						info.type = ContentWindowType.video;
						videoInfos.Add(info);
						break;
					case FileType.Webpage:
					case FileType.ViveStreaming:
					case FileType.Youtube:
					case FileType.WebBrowser:
						info.type = ContentWindowType.webbrowser;
						webBrowserInfos.Add(info);
						break;

					case FileType.SharedScreen:
						info.type = ContentWindowType.stream;
						sharedScreenInfos.Add(info);
						break;
					// Any type not listed falls here. It is reported as a document, this branch
					// also copies the world position, rotation and x/y local scale into the info,
					// and a warning is logged with a hashed guid.
					default:
						info.type = ContentWindowType.document;
						documentInfos.Add(info);

						
						info.SetPosition(window.transform.position);
						info.SetRotation(window.transform.rotation);
						info.SetSize(new System.Numerics.Vector2(window.transform.localScale.x, window.transform.localScale.y));

						Debug.LogWarning("[OnRetrieveContentWindowPlacedInfosEvent] handle other Files type(contentWindows " +
							$"[Guid:{ DataUtils.GetValidHash(window.MyPublishedContentWindowData.guid)}," +
							$"filedId:{window.MyPublishedContentWindowData.fileId}," +
							$"fileType: {window.MyPublishedContentWindowData.fileType}," +
							$"Fileurl: {window.MyPublishedContentWindowData.fileUrl}])");
						break;
				}
			});

            // All five replies are sent on every request, including those with empty lists, always
            // in this order: documents, images, videos, web browsers, shared screens.
            EventBus.TriggerEvent(new ReturnDocumentPlacedInfosEvent(documentInfos));
            EventBus.TriggerEvent(new ReturnImagePlacedInfosEvent(imageInfos));
            EventBus.TriggerEvent(new ReturnVideoPlacedInfosEvent(videoInfos));
            EventBus.TriggerEvent(new ReturnWebBrowserPlacedInfosEvent(webBrowserInfos));
            EventBus.TriggerEvent(new ReturnSharedScreenPlacedInfosEvent(sharedScreenInfos));
		}

		void OnRemovePlacedContentWindowEvent(RemovePlacedContentWindowEvent e)
		{
			MonoBehaviour.print("[PDSStackUiDevice][OnRemovePlacedContentWindowEvent]");
			
			// A published window whose guid is known is closed through its status bar's
			// close-button handler. Any other window, whether unpublished or with a guid missing
			// from publishedUis, is closed directly through CloseContentWindow using the left hand
			// and the event's target object.
			if(e.isPublished == true && publishedUis.ContainsKey(e.guid))
            {
				publishedUis[e.guid].StatusBar.OnCloseBtnClick();
			}
			else
            {
				CloseContentWindow(new PDSCloseContentWindowBaseEvent(Hand.LEFT, e.targetGameObject, null));
			}
		}

		// Telemetry
		void OnTelemetryRetrieveContentWindowNumberEvent(TelemetryRetrieveContentWindowNumberEvent theEvent)
		{
			MonoBehaviour.print("[PDSStackUiDevice][OnTelemetryRetrieveContentWindowNumberEvent]");

			// Reports 0 when the list is null.
			int number = 0;
			if (null != contentWindows)
			{
				number = contentWindows.Count;
			}

			EventBus.TriggerEvent(new TelemetryReturnContentWindowNumberEvent(number));
		}

		void OnRecordContentWindowTextureMemoryUsageEvent (RecordContentWindowTextureMemoryUsageEvent evt) 
		{
			Debug.Log("[PDSStackUiDevice][OnRecordContentWindowTextureMemoryUsageEvent]");
			// Looks the record up by texture id. An existing record is updated in place; otherwise
			// a new one is added. In both cases the window id is then mapped to that record,
			// replacing any earlier mapping. For example, two reports with the same texture id
			// from windows 10 and 20 leave one record and two map entries.
			if (textureMemoryRecords.Exists(x => x.textureInfo.textureId == evt.textureInfo.textureId)) 
			{
				var texMemRecord = textureMemoryRecords.Find(x => x.textureInfo.textureId == evt.textureInfo.textureId);
				texMemRecord.UpdateMemoryUsage(evt.textureInfo);

				if (winGoIdVsTextureMemRecords.ContainsKey(evt.windowGoId)) 
				{
					winGoIdVsTextureMemRecords[evt.windowGoId] = texMemRecord;
				}
				else 
				{
					winGoIdVsTextureMemRecords.Add(evt.windowGoId, texMemRecord); 
				}			 

				// The title is passed through GetHideString with 3 before it is logged.
				Debug.Log("[PDSStackUiDevice][OnRecordContentWindowTextureMemoryUsageEvent]: Updating Memory Usage for : " + SyncStringUtils.GetHideString(texMemRecord.GetTitle(), 3) + " : " + texMemRecord.GetMemoryUsageMB() + " MB");
			}
			else 
			{			
				var newTextureMemRecord = new TextureMemoryRecord(evt.textureInfo);
				textureMemoryRecords.Add(newTextureMemRecord);

				if (winGoIdVsTextureMemRecords.ContainsKey(evt.windowGoId))
				{
					winGoIdVsTextureMemRecords[evt.windowGoId] = newTextureMemRecord;
				}
				else
				{
					winGoIdVsTextureMemRecords.Add(evt.windowGoId, newTextureMemRecord);
				}

				Debug.Log("[PDSStackUiDevice][OnRecordContentWindowTextureMemoryUsageEvent]: Adding Memory Usage for : " + SyncStringUtils.GetHideString(newTextureMemRecord.GetTitle(), 3) + " : " + newTextureMemRecord.GetMemoryUsageMB() + " MB");
			}
		}

		void OnRemoveContentWindowTextureMemoryUsageEvent(RemoveContentWindowTextureMemoryUsageEvent evt)
		{
			Debug.Log("[PDSStackUiDevice][OnRemoveContentWindowTextureMemoryUsageEvent]");
			// Removes the record with this texture id and the mapping for this event's window
			// only. Other windows mapped to the same record keep their entries. When the id is
			// unknown, only an error is logged and the window map is left as it is.
			if (textureMemoryRecords.Exists(x => x.textureInfo.textureId == evt.textureID))
			{
				var textureMemRecord = textureMemoryRecords.Find(x => x.textureInfo.textureId == evt.textureID);

				Debug.Log("[PDSStackUiDevice][OnRemoveContentWindowTextureMemoryUsageEvent]: Removing Memory Usage for : " + SyncStringUtils.GetHideString(textureMemRecord.GetTitle(), 3));
				textureMemoryRecords.Remove(textureMemRecord);

				if (winGoIdVsTextureMemRecords.ContainsKey(evt.windowGoId))
				{
					winGoIdVsTextureMemRecords.Remove(evt.windowGoId);
				}				
			}
			else 
			{
				Debug.LogError("[PDSStackUiDevice][OnRemoveContentWindowTextureMemoryUsageEvent]: Not Found for texture id: " + evt.textureID);
			}
		}

		void OnGetContentWindowTextureMemoryUsageListEvent(GetContentWindowTextureMemoryUsageListEvent evt) 
		{
			Debug.Log("[PDSStackUiDevice][OnGetContentWindowTextureMemoryUsageListEvent]");
			// Replies with the textureMemoryRecords list field.
			EventBus.TriggerEvent(new ReceiveContentWindowTextureMemoryUsageListEvent(textureMemoryRecords));
		}

		private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
		{
			Debug.Log("[PDSStackUiDevice][OnPDSSettingsChangedEvent][Enter]");
			// Only the AllowPermissionRequest item is handled. The cast throws if the new value is
			// not a boxed bool.
			if (SettingsItemId.AllowPermissionRequest == inEvent.settingItemId)
            {
                bool tempAllowPermissionRequest = (bool)inEvent.newSettingValue;
				Debug.Log("[PDSStackUiDevice][OnPDSSettingsChangedEvent] tempAllowPermissionRequest : " + tempAllowPermissionRequest); 
				VRMeetingDataManager.instance.UsersData.SetMyAllowPermissionRequest(tempAllowPermissionRequest);

				// The local player info is rebuilt and pushed to the network after the setting is
				// stored.
				var playerInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
				NetworkManager.instance.SetPlayerInfo(playerInfo);

				// Turning the setting off first rejects pending control requests, then removes
				// co-owners, on the local user's own published windows.
				if (!tempAllowPermissionRequest)
				{
					RejectRequestingPermissionOfSelfWindows();
					RemoveCoOwnersOfSelfWindows();
				}
			}
			Debug.Log("[PDSStackUiDevice][OnPDSSettingsChangedEvent][Leave]");
		}

		void OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent(VRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent inEvent)
		{
			Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent][Enter]");
			// Another user's permission setting changed; the work is done in
			// HandleRequestControlBtns, keyed by the sender's player id.
			HandleRequestControlBtns(inEvent.senderPlayerId, inEvent.allowPermissionRequest);
			Debug.Log("[PDSStackUiDevice][OnVRMeetingMultiplayerOtherUserSettingsAllowPermissionRequestChangeEvent][Leave]");
		}

		private void RejectRequestingPermissionOfSelfWindows()
		{
			Debug.Log("[PDSStackUiDevice][RejectRequestingPermissionOfSelfWindows][Enter]");
			for (int i = 0; i < contentWindows.Count; i++)
			{
				// Only non-null, published windows whose owner id equals the local user's profile
				// id are affected.
				if (null != contentWindows[i] && contentWindows[i].IsPublished && contentWindows[i].MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
				{
					contentWindows[i].ForceRejectRequestPermissionControl();
				}
			}
			Debug.Log("[PDSStackUiDevice][RejectRequestingPermissionOfSelfWindows][Leave]");
		}

		private void RemoveCoOwnersOfSelfWindows()
		{
			Debug.Log("[PDSStackUiDevice][RemoveCoOwnersOfSelfWindows][Enter]");
			for (int i = 0; i < contentWindows.Count; i++)
			{
				if (null != contentWindows[i] && contentWindows[i].IsPublished && contentWindows[i].MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
				{
					contentWindows[i].ForceRemoveCoOwner();
				}
			}
			Debug.Log("[PDSStackUiDevice][RemoveCoOwnersOfSelfWindows][Leave]");
		}

		/// <summary>
		/// Visits published UIs owned by inUserId. When control is allowed, it logs each one's
		/// co-owner ids; no other action is taken.
		/// </summary>
		private void HandleRequestControlBtns(string inUserId, bool inAllowPermissionControl)
        {
			Debug.Log("[PDSStackUiDevice][HandleRequestControlBtns][Enter] inUserId : " + inUserId + ", inAllowPermissionControl : " + inAllowPermissionControl);
			foreach (KeyValuePair<string, PDSUiStackObj> item in publishedUis)
			{
				if (null != item.Value && !string.IsNullOrEmpty(item.Value.MyPublishedContentWindowData.ownerId) && item.Value.MyPublishedContentWindowData.ownerId == inUserId)
				{
					if (inAllowPermissionControl)
					{
						if (item.Value.MyPublishedContentWindowData != null)
						{
							Debug.Log("[PDSStackUiDevice][HandleRequestControlBtns] window : " + item.Key + ", co-owner : " + item.Value.MyPublishedContentWindowData.coOwnerIds);
						}
					}
				}
			}
			Debug.Log("[PDSStackUiDevice][HandleRequestControlBtns][Leave]");
		}

		// related to stack UI
		void OnPDSCreateWebPageWindowAtFixedPointEvent(PDSCreateWebPageWindowAtFixedPointEvent inEvent)
		{
			Debug.Log("[PDSStackUiDevice][OnPDSCreateWebPageWindowAtFixedPointEvent]");
			// The new window is recorded on the web panel button only when both the window and
			// that controller exist.
			PDSContentWindowWebPageMenuController shareScreenWebPageWin = CreateContentWindowAtFixedPoint<PDSContentWindowWebPageMenuController>(inEvent);
			if (shareScreenWebPageWin != null && inEvent.webPanelButtonController != null)
            {
				inEvent.webPanelButtonController.RecordNewWindow(shareScreenWebPageWin.gameObject);
			}
			// The sync menu reference is set only once, from the first event that carries a
			// RefGameObject while none is set. If the event has none, an error is logged instead.
			if (null == stackUiHandler.GetSyncMenuRef())
			{
				if (null == inEvent.RefGameObject)
				{
					Debug.LogError("[PDSStackUiDevice][OnPDSCreateWebPageWindowAtFixedPointEvent] inEvent.RefGameObject is null");
				}
				else
					stackUiHandler.SetSyncMenuRef(inEvent.RefGameObject);
			}
			// Unless the event asks to skip the stack, the window is added to the stack of UIs.
			// OnCreated runs in every case and receives null if creation failed.
			if (!inEvent.isIgnoreStack)
				stackUiHandler.AddUiToOtherStackOfUi(null, shareScreenWebPageWin);
			inEvent.OnCreated?.Invoke(shareScreenWebPageWin);
		}

		/// <summary>
		/// Creates a window of type T at the event's position and rotation. Steps run in this
		/// order: place it, copy the host lock flag, register it, open it with OtherInfo, set the
		/// device reference, focus it, lock its buttons if needed, and publish it if asked. Returns
		/// null, with nothing registered, when the factory fails.
		/// </summary>
		T CreateContentWindowAtFixedPoint<T>(PDSCreateContentWindowBaseEvent inEvent) where T : PDSContentWindowBaseController
		{
			Debug.Log("[PDSStackUiDevice][CreateContentWindowAtFixedPoint] Try to create window : " + typeof(T));
			T win = contentWinFactory.CreateContentWindow<T>();
			if (null != win)
			{
				Debug.Log("[PDSStackUiDevice][CreateContentWindowAtFixedPoint] Created window, GOID : " + win.gameObject.GetInstanceID());
				win.transform.position = inEvent.TargetPosition;
				win.transform.rotation = inEvent.TargetRotation;


				// The host lock flag is copied before the window is registered and opened.
				win.IsHostControlLockedSharing = this.hostControlLockSharing;
				AddToContentWindowList(win);
				win.Open(inEvent.OtherInfo);
				win.SetupDeviceRef(this);

				win.IsFocus = true;
				if (hostControlLockSharing)
				{
					Debug.Log("[PDSStackUiDevice][CreateContentWindowAndPutToStack] hostControlLockSharing : " + hostControlLockSharing + ", need to make the cast to big screen and publish buttons to lock");
					win.ProcessBtnsByHostControl(hostControlLockSharing);
				}

				// Publishing by default calls the publish handler on both the status bar and its
				// view.
				if (inEvent.SetPublicByDefault)
                {
					Debug.Log("[PDSStackUiDevice][CreateContentWindowAndPutToStack] Set Public By Default!");
					win.StatusBar.OnPublishBtnClick();
					win.StatusBar.StatusBarView.OnPublishBtnClick();
				}
			}
			else
			{
				Debug.LogError("[PDSStackUiDevice][CreateContentWindowAndPutToStack] Create content window failed");
			}
			return win;
		}
	}
}
