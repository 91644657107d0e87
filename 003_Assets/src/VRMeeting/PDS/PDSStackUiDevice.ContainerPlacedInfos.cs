/*
 * Builds the lists of placed content windows for the lists that arrive with an
 * OnRetrieveContentWindowPlacedInfosEvent. It walks the active PDS window controllers and gathers
 * the title, file extension, owner, creation time, texture memory and file size for each one. It
 * then sorts each window into the document, video, image, web browser or shared screen list by the
 * type of its controller. Nothing is returned: the results reach the sender only through the list
 * objects held by the event.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using VRMeeting.ObjectManipulatingTools;
using VRMeeting.PDS.UI;
using CommonComponent;
using VRMeeting.Group;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.Comm;
using VRMeeting.Events.UIs.Popup;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.Report;
using VRMeeting.VWIFI;
using VRMeeting.VWIFI.CommonStruct;
using VRMeeting.Office;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VRMeeting.PlacedObjects;
using OneJS;
using VRMeeting.Events.Runtimes;
using VRMeeting.Data;
using VRMeeting.TimeUtils;

namespace VRMeeting.PDS
{
	public partial class PDSStackUiDevice : MonoBehaviour
	{
		/// <summary>
		/// Appends to the event's own lists rather than replacing them, so any entries already in
		/// those lists are kept.
		/// </summary>
		private void OnRetrieveContentWindowPlacedInfosEvent(OnRetrieveContentWindowPlacedInfosEvent inEvent)
		{
			List<PlacedObjectInfo> documentInfos = inEvent.documentInfos;
			List<PlacedObjectInfo> videoInfos = inEvent.videoInfos;
			List<PlacedObjectInfo> imageInfos = inEvent.imageInfos;
			List<PlacedObjectInfo> webBrowserInfos = inEvent.webBrowserInfos;
			List<PlacedObjectInfo> sharedScreenInfos = inEvent.sharedScreenInfos;

			_AR_ContentWindowContainer_VM.instance.GetActivePDSControllers().gameObjectWithWindowControllerList.toArray().ForEach(x =>{
					PublishedContentWindowData publishedWindowData = x.controller.MyPublishedContentWindowData;

					// A window without published data counts as owned by the local user, with an
					// empty guid and an empty display group.
					bool canAccessWindowData = publishedWindowData != null;
					string titleStr = x.controller.StatusBar.StatusBarView.GetTitleText();
					print($"[PDSStackUiDevice][OnRetrieveContentWindowPlacedInfosEvent] titleStr:{titleStr.GetHideString()}");
					// Empty or whitespace generic data becomes an empty JObject, so the
					// "createTimeStamp" lookup below yields null instead of failing to parse.
					JObject genericData = (canAccessWindowData && !string.IsNullOrWhiteSpace(publishedWindowData.genericData)) ? JsonConvert.DeserializeObject<JObject>(publishedWindowData.genericData) : new JObject();
					string[] splitTitleStr_position2 = titleStr.Split('.');
					// The text after the last dot, lowercased: "Report.Q1.PDF" gives "pdf". A
					// title with no dot gives the whole title lowercased, because Split always
					// returns at least one element.
					string extension = splitTitleStr_position2.Length > 0 ? splitTitleStr_position2[splitTitleStr_position2.Length - 1].ToLower() : string.Empty; 
					// A timestamp stored in the generic data takes priority. Otherwise the time
					// recorded for the GameObject is used, and it may itself be null.
					long? createTimeStamp = genericData["createTimeStamp"]?.ToObject<long>() ?? GameObjectCreateTimeRecordDevice.TryGetInstanceCreateTime(x.controller.gameObject);
					// "NA" when neither source has a time. Otherwise it is local time as
					// year/month/day with a 12-hour clock and an AM/PM marker.
					string createTime = createTimeStamp is null ? "NA" : TimeUtility.GetDateTimeFromTimeStamp(createTimeStamp.Value, 0).ToLocalTime().ToString("yyyy/MM/dd hh:mm tt");
					string sharedId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
					string objectUUID = canAccessWindowData ? publishedWindowData.guid : string.Empty;
					string ownerId = canAccessWindowData ? publishedWindowData.ownerId : sharedId;
					string ownerName = canAccessWindowData ? publishedWindowData.ownerName : VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
					string displayGroup = canAccessWindowData ? publishedWindowData.displayGroup : string.Empty;

					bool isOwnByMe = ownerId.Equals(sharedId);
					// -1 marks a window with no texture memory record under its GameObject's
					// instance id.
					float memoryUsageMb = -1f;					
					if (winGoIdVsTextureMemRecords.ContainsKey(x.controller.gameObject.GetInstanceID()))
					{
						memoryUsageMb = winGoIdVsTextureMemRecords[x.controller.gameObject.GetInstanceID()].memoryUsageMB;
					}
					
					// Stays 0 for windows without published data.
					long fileSize = 0;
					if (x.controller.MyPublishedContentWindowData != null)
					{
						fileSize = x.controller.MyPublishedContentWindowData.fileSize;
					}

					// Each window lands in at most one list, and PDF and PPT windows share the
					// document list.
					if (x.controller is PDSContentWindowPdfMenuController || x.controller is PDSContentWindowPptMenuController)
					{
						documentInfos.Add(new DocumentPlacedInfo(objectUUID,x.controller.gameObject,titleStr,ownerId,ownerName,createTime,extension,x.isPublished,isOwnByMe,memoryUsageMb,fileSize,displayGroup));
					}
					else if (x.controller is PDSContentWindowMovMenuController videoWindowController)
					{
						videoInfos.Add(new VideoPlacedInfo(objectUUID,x.controller.gameObject,titleStr,ownerId,ownerName,createTime,extension, x.isPublished,isOwnByMe, videoWindowController.Is360Video,memoryUsageMb,fileSize,displayGroup));
					}
					else if (x.controller is PDSContentWindowPicMenuController imageWindowController)
					{
						imageInfos.Add(new ImagePlacedInfo(objectUUID,x.controller.gameObject,titleStr,ownerId,ownerName,createTime,extension, x.isPublished,isOwnByMe,imageWindowController.Is360Image(),memoryUsageMb,fileSize,displayGroup));
					}
					else if (x.controller is PDSContentWindowWebPageMenuController)
					{
						// Web pages get the fixed label "Web browser" as both title and extension
						// instead of the status bar title.
						webBrowserInfos.Add(new WebBrowserPlacedInfo(objectUUID,x.controller.gameObject,"Web browser",ownerId,ownerName,createTime,"Web browser",x.isPublished,isOwnByMe,memoryUsageMb,fileSize,displayGroup));
					}
					else if (x.controller is PDSContentWindowVirtualDesktopMenuController)
					{
						// Shared screen infos take no extension argument.
						sharedScreenInfos.Add(new SharedScreenPlacedInfo(objectUUID,x.controller.gameObject,titleStr,ownerId,ownerName,createTime, x.isPublished, isOwnByMe,memoryUsageMb,fileSize,displayGroup));
					}
					else
					{
						// Windows whose controller matches none of the checks are only logged and
						// are left out of every list.
						print($"[PDSStackUiDevice][OnRetrieveContentWindowPlacedInfosEvent] Unclassifiable content window:{titleStr.GetHideString()}");
					}
				});
		}
	}
}
