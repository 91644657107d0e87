/*
 * Runs the status-bar buttons of a picture content window: publishing it to the server, removing
 * it, closing it, zooming, flat mode, mirror window and 360 mode. Publishing casts
 * parentUiStackObj to picMenuController and raises a loading blocker. It then sends the window
 * data through UpdateContentWindowDataToServer. The request handler stores the returned data on
 * the parent and calls the caller's success delegate, which informs other users, updates the
 * buttons and fires telemetry. Unpublishing works the same way through
 * UnPublishContentWindowDataToServer and a delete request. Callbacks are kept in fields because
 * the web-request handlers receive only a string. The WithCb wrappers set a field first, so their
 * caller is called back when the asynchronous flow ends.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Telemetry;
using VRMeeting.Data;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Events.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.FloatingUi;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.PDSHandUI;
using System;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel
{
	//
	//	狀態列 (For 圖片影片操作)
	//
	public class PDSStatusBarForPicWindowController : PDSStatusBarBaseController
	{
		/// <summary>
		/// Filled on demand by casting parentUiStackObj. Every handler retries the cast while this
		/// is null, so it stays null when the parent is a different stack type.
		/// </summary>
		private PDSContentWindowPicMenuController picMenuController;

		/// <summary>
		/// Set by OnPublishBtnClickIn360ModeWithCb. Each publish outcome runs it once and clears
		/// it: success, server error, missing session data or missing menu controller.
		/// </summary>
		private CallbackDefs.VoidDelegate publishWindowCb;
		/// <summary>
		/// Set by OnUnPublishBtnClickWithCb and run once, then cleared, after the unpublish
		/// delegate finishes. The early returns in OnUnPublishBtnClick leave it set.
		/// </summary>
		private CallbackDefs.VoidDelegate unPublishWindowCb;
		/// <summary>
		/// Kept so OnUpdateContentWindowDataRequestComplete, which only gets the response string,
		/// can reach the caller's success delegate. It is cleared after use.
		/// </summary>
		private CallbackDefs.VoidDelegate updateContentWindowCb;
		/// <summary>
		/// Error counterpart of updateContentWindowCb. It is called with the server's error text
		/// and then cleared.
		/// </summary>
		private CallbackDefs.StringDelegate updateContentWindowErrCb;
		/// <summary>
		/// Called by both delete-request handlers, success and failure alike. It is not cleared, so
		/// it stays until the next UnPublishContentWindowDataToServer call replaces it.
		/// </summary>
		private CallbackDefs.VoidDelegate unPublishContentWindowCb;

		/// <summary>
		/// The base statusBarView cast to the picture view on demand. While it is null, the zoom
		/// and 360 calls below do nothing.
		/// </summary>
		private PDSStatusBarForPicWindowView statusBarViewForPic;

		/// <summary>
		/// 當上架按鈕觸發
		/// </summary>
		public override void OnPublishBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick][Enter]");

			// With no parent window none of the branches run, and publishWindowCb is neither
			// called nor cleared.
			if (null != parentUiStackObj)
			{
				if (null == picMenuController)
				{
					picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
				}

				if (null != picMenuController)
				{
					// Session and file-room data are checked here because the success path reads
					// CurrentFileRoomData.token to test for a container space.
					if ((null != VRMeetingDataManager.instance.SessionData) &&
						(null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData))
					{
						// The blocker goes up before the request is sent. Both request outcomes
						// below lower it again.
						picMenuController.SetLoadingBlockerActive(true, true);

						// The first delegate runs after OnUpdateContentWindowDataRequestComplete
						// has stored the server's returned data on the parent. That is why
						// MyPublishedContentWindowData.guid can be read inside it.
						UpdateContentWindowDataToServer(
							// In CB
							delegate ()
							{
								// Starts a drag of the parent window on the right hand as soon as
								// publishing succeeds.
								EventBus.TriggerEvent(new PDSStartDraggingStackUiEvent(parentUiStackObj, Hand.RIGHT));

								// 有發布過才告訴所有人
								if ((null != parentUiStackObj) &&
									(null != parentUiStackObj.MyPublishedContentWindowData) &&
									(!string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.guid)))
								{
									Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick] Tell others I published window, guid : " + parentUiStackObj.MyPublishedContentWindowData.guid);

									VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid);
								}

								// The buttons are updated only after the server confirms. The
								// lock-transform button is enabled here but may be disabled again
								// below when the window is cast.
								parentUiStackObj.IsPublished = true;

								statusBarView.ShowFlatBtn(true);
								statusBarView.SetLockTransformBtnEnable(true);
								statusBarView.ShowLockTransformBtn(true);
								statusBarView.ShowUnlockTransformBtn(false);
								picMenuController.SetLoadingBlockerActive(false, true);

								EventBus.TriggerEvent(new PDSPublishSelfWindowEvent(parentUiStackObj.MyPublishedContentWindowData.guid));
								EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(parentUiStackObj.gameObject.GetInstanceID()));

								// Any assigned big-screen index puts the window into cast mode.
								// For example, indices [1] switch the mode and disable the
								// lock-transform button, while an empty list leaves it enabled.
								List<int> castingIndice = picMenuController.GetCastingToBigScreenIndice();

								Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick] GetCastingToBigScreenIndice count : " + castingIndice.Count);

								// 是否有指定大螢幕, 有的話移除動態附加Wrapper
								if(castingIndice.Count > 0)
								{
									SetToCastToBigScreenMode();
									statusBarView.SetLockTransformBtnEnable(false);
								}

								// 設定LaserPenColliderActive
								parentUiStackObj.SetLaserPenColliderActive(true);

								// Check if current is container space. If it is, then setup wether isRoomCreator flag to true
								if(ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
								{
									Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick] It's container space");

									if(ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner())
									{
										Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick] User is container space owner");

										EventBus.TriggerEvent(new PDSMakeSelfPublishWindowIsRoomCreatorEvent(true));
									}
								}

								// Telemetry
                                if (picMenuController.IsCastingToAnyBigScreen())
                                {
									// Sharing to Big Screen!
									EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(
										TelemetryContentCategory.File,
										FileType.Picture,
										TelemetrySharingTarget.BigScreen,
										parentUiStackObj.MyPublishedContentWindowData.guid));
                                } else {
									// Sharing to Moving Panel!
									EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(
										TelemetryContentCategory.File,
										FileType.Picture,
										TelemetrySharingTarget.PublicPanel,
										parentUiStackObj.MyPublishedContentWindowData.guid));
								}

								// The 360-mode caller is told the publish flow has finished.
								if (null != publishWindowCb)
								{
									publishWindowCb();
									publishWindowCb = null;
								}
							},
							// In Err
							delegate (string inErr)
							{
								// On failure the publish button and the cast submenu are reset and
								// the blocker is lowered. IsPublished and the broadcast are left
								// untouched.
								Debug.LogError("[PDSStatusBarForPicWindowController][OnPublishBtnClick] inErr : " + inErr);

								statusBarView.SwitchToPublishBtn();
								statusBarView.OnCloseCastToBigScreenSubMenuClick();
								picMenuController.SetLoadingBlockerActive(false, true);

								// Finds the first listed index that is actually casting. For
								// example, indices [2, 5] with only 5 casting give prevCasting 5,
								// and -1 with the flag false means no screen is casting.
								bool wasCastingBigScreen = false;
								int prevCasting = -1;

								List<int> castingIndice = picMenuController.GetCastingToBigScreenIndice();

								for (int i = 0; i < castingIndice.Count; ++i)
								{
									if (picMenuController.IsCastingToBigScreen(castingIndice[i]))
									{
										wasCastingBigScreen = true;
										prevCasting = castingIndice[i];

										Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick] Was casting as big screen, index : " + prevCasting);
										break;
									}
								}

								if (wasCastingBigScreen)
								{
									Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick] Try to uncast big screen, index : " + prevCasting);

									// Only that one screen is force-uncast. The second argument is
									// passed as true together with the no-move-back variant.
									StatusBarView.CastToScreenSubMenu.ForceClickUnCastToScreenBtnAndNoMoveBack(prevCasting, true);
								}

								if (null != publishWindowCb)
								{
									publishWindowCb();
									publishWindowCb = null;
								}
							});
					}
					else
					{
						// Without session data no request is sent, but the stored callback still
						// runs so the caller is not left waiting.
						Debug.LogError("[PDSStatusBarForPicWindowController][OnPublishBtnClick] Session data is null");

						if (null != publishWindowCb)
						{
							publishWindowCb();
							publishWindowCb = null;
						}
					}
				}
				else
				{
					// Same callback release as above for the case where the parent is not a
					// picture menu controller.
					Debug.LogError("[PDSStatusBarForPicWindowController][OnPublishBtnClick] picMenuController is null");

					if (null != publishWindowCb)
					{
						publishWindowCb();
						publishWindowCb = null;
					}
				}
			}

			Debug.Log("[PDSStatusBarForPicWindowController][OnPublishBtnClick][Leave]");
		}

		/// <summary>
		/// 當上架按鈕觸發 in 360 mode with cb
		/// </summary>
		public void OnPublishBtnClickIn360ModeWithCb(CallbackDefs.VoidDelegate inCb)
		{
			// The callback is stored before the handler runs. Because publishing is asynchronous,
			// it fires when the publish flow ends, not when this method returns.
			publishWindowCb = inCb;

			OnPublishBtnClick();
		}

		/// <summary>
		/// 當下架按鈕觸發
		/// </summary>
		public override void OnUnPublishBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnUnPublishBtnClick][Enter]");

			if (null == parentUiStackObj)
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnUnPublishBtnClick][Leave] parentUiStackObj is null");
				return;
			}

			if (null == picMenuController)
			{
				picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
			}

			if (null == picMenuController)
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnUnPublishBtnClick][Leave] picMenuController is null");
				return;
			}

			// 清掉LaserPenColliderActive
			parentUiStackObj.SetLaserPenColliderActive(false);

			VRMeetingPDSContentWindowNumManager numManager = ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance;

			// According to the log, when IsOverPrivatePicNumberLimit reports true, the window
			// stays published. The check runs before any state or button change, so nothing else
			// needs undoing.
			if (numManager.IsOverPrivatePicNumberLimit())
			{
				Debug.Log("[PDSStatusBarForPicWindowController][OnUnPublishBtnClick] Private pic is over limit, unable to unpublish this pic window");
				parentUiStackObj.SetLaserPenColliderActive(true);
				Debug.Log("[PDSStatusBarForPicWindowController][OnUnPublishBtnClick][Leave]");
				return;
			}

			picMenuController.SetLoadingBlockerActive(true, true);

			// IsPublished and the buttons change right away, before the server answers.
			parentUiStackObj.IsPublished = false;

			statusBarView.ShowFlatBtn(false);
			statusBarView.ShowLockTransformBtn(false);
			statusBarView.ShowUnlockTransformBtn(false);
			statusBarView.SetOpenScaleMenuBtnEnable(true);

			// In non-VR mode the transform-bar button is also enabled again.
			if (VRSystem.instance.IsNonVRMode)
			{
				statusBarView.SetOpenTransformBarBtnEnable(true);
			}

			// Both delete-request handlers call this delegate, so the cleanup below runs after
			// either outcome. If the parent has no published data, no request is sent and the
			// delegate does not run.
			UnPublishContentWindowDataToServer(
				// IN CB
				delegate ()
				{
					//因為SetupPublishedContentWindowData(null);會把數值洗掉 所以先備份guid
					string tempGuid = parentUiStackObj.MyPublishedContentWindowData == null ? "" : parentUiStackObj.MyPublishedContentWindowData.guid;

					// Other users are told about the deletion with the current millisecond
					// timestamp from GetTimeStampInMiliSec.
					VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, GetTimeStampInMiliSec());

					EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(parentUiStackObj.MyPublishedContentWindowData.guid));

					// This clears the published data. It must come after the message and the event
					// above, which still read the guid.
					parentUiStackObj.SetupPublishedContentWindowData(null);

					// Dragging is allowed again once the window is no longer published.
					SetEnableDrag(true);

					picMenuController.SetLoadingBlockerActive(false, true);

					EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(parentUiStackObj.gameObject.GetInstanceID()));

					// Telemetry
					EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(
						TelemetryContentCategory.File,
						FileType.Picture,
						TelemetrySharingTarget.PublicPanel,
						tempGuid));

					if (null != unPublishWindowCb)
					{
						unPublishWindowCb();
						unPublishWindowCb = null;
					}
				}
			);

			Debug.Log("[PDSStatusBarForPicWindowController][OnUnPublishBtnClick][Leave]");
		}

		/// <summary>
		/// 當下架按鈕觸發 with cb
		/// </summary>
		public void OnUnPublishBtnClickWithCb(CallbackDefs.VoidDelegate inCb)
		{
			unPublishWindowCb = inCb;

			OnUnPublishBtnClick();
		}

		/// <summary>
		/// 當關閉按鈕觸發
		/// </summary>
		public override void OnCloseBtnClick()
		{
			// The base close runs first. The picture-specific teardown below follows it.
			base.OnCloseBtnClick();

			if (null == parentUiStackObj)
			{
				Debug.Log("[PDSStatusBarForPicWindowController][OnCloseBtnClick] parentUiStackObj is null");
				return;
			}

			if (null == picMenuController)
			{
				picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
			}

			if (null == picMenuController)
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnCloseBtnClick] picMenuController is null");
				return;
			}

			// When the window has co-owners and a co-owner icon exists, the co-owner is removed
			// before the window goes away.
			if ((null != picMenuController.MyPublishedContentWindowData) && (!String.IsNullOrEmpty(picMenuController.MyPublishedContentWindowData.coOwnerIds)) && (null != CoOwnerIcon))
			{
				CoOwnerIcon.OnRemoveCoOwnerBtnClick();
			}

			// The menu controller uncasts, unpublishes and destroys the window in one call.
			picMenuController.UnCastBigScreenAndUnPublishThenDestroy();
		}

		/// <summary>
		/// 更新內容視窗資料到Server (For 圖片影片)
		/// </summary>
		protected override void UpdateContentWindowDataToServer(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
		{
			Debug.Log("[PDSStatusBarForPicWindowController][UpdateContentWindowDataToServer]");

			// The base version runs first, and then the picture-specific request is built here.
			base.UpdateContentWindowDataToServer(inCb, inErrCb);

			// The callbacks are stored before the checks below. An early return leaves them
			// stored, and no request is sent, so neither runs.
			updateContentWindowCb = inCb;
			updateContentWindowErrCb = inErrCb;

			if (null == parentUiStackObj)
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][UpdateContentWindowDataToServer] parentUiStackObj is null");
				return;
			}

			if (null == picMenuController)
			{
				picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
			}

			if (null == picMenuController)
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][UpdateContentWindowDataToServer] picMenuController is null");
				return;
			}

			// Refreshes the window data on the controller before it is read below.
			picMenuController.UpdateContentWindowData();

			UpdatePublishedContentWindowInputData targetData = null;

			// Existing published data, which already holds a guid, is sent when present. Otherwise
			// the model's data is sent after UpdateExtraData has filled it in.
			if (null != picMenuController.MyPublishedContentWindowData)
			{
				targetData = picMenuController.MyPublishedContentWindowData;
			}

			if (null == targetData)
			{
				targetData = new UpdatePublishedContentWindowInputData();
				picMenuController.UpdateExtraData();
				targetData = picMenuController.ContentWindowModel.ContentWindowData;
			}

			Debug.Log("[PDSStatusBarForPicWindowController][UpdateContentWindowDataToServer] Try to update guid : " + targetData.guid);

			VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();

			// Both handlers are methods of this class and reach the caller's delegates through the
			// fields stored above.
			vrMeetingWebServiceHelper.UpdateContentWindowDataRequest(targetData,
				new CallbackDefs.StringDelegate(OnUpdateContentWindowDataRequestComplete),
				new CallbackDefs.StringDelegate(OnUpdateContentWindowDataRequestFailed), false);
		}

		/// <summary>
		/// 當更新內容視窗資料到Server完成 (For 圖片影片)
		/// </summary>
		private void OnUpdateContentWindowDataRequestComplete(string inStr)
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnUpdateContentWindowDataRequestComplete][Enter]");

			// JsonUtility parses the response into PublishedContentWindowData. Whether or not that
			// succeeds, the success delegate below still runs.
			PublishedContentWindowData targetData = JsonUtility.FromJson<PublishedContentWindowData>(inStr);

			if (null != targetData)
			{
				// Storing the returned data on the parent is what later gives the publish delegate
				// its guid.
				parentUiStackObj.SetupPublishedContentWindowData(targetData);

				// Check if current is container space. If it is, then check if owner id is self, make isPublishedByRoomCreator to true
				if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) &&
					ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner())
				{
					Debug.Log("[PDSStatusBarForPicWindowController][OnUpdateContentWindowDataRequestComplete] It's container space, and self is space owner");

					// The window is marked as a room-creator window only if the returned owner id
					// matches the local user's profile id.
					if (targetData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
					{
						Debug.Log("[PDSStatusBarForPicWindowController][OnUpdateContentWindowDataRequestComplete] Window is owned by self, make this window's isPublishedByRoomCreator to true");

						EventBus.TriggerEvent(new PDSMakeWindowIsRoomCreatorEvent(targetData.guid, true));
					}
				}
			}
			else
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnUpdateContentWindowDataRequestComplete] parse data error, raw str : " + inStr);
			}

			// The caller's success delegate runs even when parsing failed.
			if (null != updateContentWindowCb)
			{
				updateContentWindowCb();
				updateContentWindowCb = null;
			}

			Debug.Log("[PDSStatusBarForPicWindowController][OnUpdateContentWindowDataRequestComplete][Leave]");
		}

		/// <summary>
		/// 當更新內容視窗資料到Server失敗 (For 圖片影片)
		/// </summary>
		private void OnUpdateContentWindowDataRequestFailed(string inErr)
		{
			Debug.LogError("[PDSStatusBarForPicWindowController][OnUpdateContentWindowDataRequestFailed] Err : " + inErr);

			// The server's error text is passed on to the caller's error delegate, which is run
			// once and then cleared.
			if (null != updateContentWindowErrCb)
			{
				updateContentWindowErrCb(inErr);
				updateContentWindowErrCb = null;
			}
		}

		/// <summary>
		/// 下架內容視窗資料到Server
		/// </summary>
		protected override void UnPublishContentWindowDataToServer(CallbackDefs.VoidDelegate inCb)
		{
			// The callback is stored whether or not a request ends up being sent.
			base.UnPublishContentWindowDataToServer(inCb);

			unPublishContentWindowCb = inCb;

			if ((null != parentUiStackObj) && (null != parentUiStackObj.MyPublishedContentWindowData))
			{
				Debug.Log("[PDSStatusBarForPicWindowController][UnPublishContentWindowDataToServer] try to unpublish window guid : " + parentUiStackObj.MyPublishedContentWindowData.guid);

				//開始下架時候就設True
				parentUiStackObj.IsUnPublishing = true;

				// The request is built from the published data, so a window that was never
				// published has nothing to delete.
				VrMeetingWebServiceHelper vrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();

				vrMeetingWebServiceHelper.DeleteContentWindowDataRequest(parentUiStackObj.MyPublishedContentWindowData,
					new CallbackDefs.StringDelegate(OnDeleteContentWindowDataRequestComplete),
					new CallbackDefs.StringDelegate(OnDeleteContentWindowDataRequestFailed), true);
			}
			else
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][UnPublishContentWindowDataToServer] this window has no PublishedContentWindowData, cannot unpublish");
			}
		}

		/// <summary>
		/// 當刪除內容視窗資料到Server完成
		/// </summary>
		private void OnDeleteContentWindowDataRequestComplete(string inStr)
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnDeleteContentWindowDataRequestComplete] inStr : " + inStr);

			if (null != parentUiStackObj)
			{
				// IsUnPublishing is cleared in both delete handlers, matching the point where it
				// was set when the unpublish started.
				parentUiStackObj.IsUnPublishing = false;
			}

			if (null != unPublishContentWindowCb)
			{
				// A failure (see the handler below) reaches the same callback as success, so
				// callers cannot tell the outcomes apart.
				unPublishContentWindowCb();
			}
		}

		/// <summary>
		/// 當刪除內容視窗資料到Server失敗
		/// </summary>
		private void OnDeleteContentWindowDataRequestFailed(string inErr)
		{
			Debug.LogError("[PDSStatusBarForPicWindowController][OnDeleteContentWindowDataRequestFailed] inErr : " + inErr);

			if (null != parentUiStackObj)
			{
				parentUiStackObj.IsUnPublishing = false;
			}

			if (null != unPublishContentWindowCb)
			{
				// The failure path clears the same flag and calls the same callback as success.
				unPublishContentWindowCb();
			}
		}

		/// <summary>
		/// 當重置移動與縮放按鈕觸發
		/// </summary>
		public void OnResetMoveAndZoomBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnResetMoveAndZoomBtnClick]");

			if (null == picMenuController)
			{
				picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
			}

			if (null != picMenuController)
			{
				// Each zoom button calls ForceZoomUpdateCbExecute before its zoom step. A
				// ClickEvent fires even when the controller is missing.
				picMenuController.ForceZoomUpdateCbExecute();

				picMenuController.InnerContentResetMoveAndZoom();
			}
			else
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnResetMoveAndZoomBtnClick] picMenuController is null");
			}

			EventBus.TriggerEvent(new ClickEvent());
		}

		/// <summary>
		/// 當放大按鈕觸發
		/// </summary>
		public void OnZoomInBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnZoomInBtnClick]");

			if (null == picMenuController)
			{
				picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
			}

			if (null != picMenuController)
			{
				// Same order as the reset button: the forced update first, then one zoom-in step.
				picMenuController.ForceZoomUpdateCbExecute();

				picMenuController.InnerContentStepZoomIn();
			}
			else
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnZoomInBtnClick] picMenuController is null");
			}

			EventBus.TriggerEvent(new ClickEvent());
		}

		/// <summary>
		/// 當縮小按鈕觸發
		/// </summary>
		public void OnZoomOutBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnZoomOutBtnClick]");

			if (null == picMenuController)
			{
				picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
			}

			if (null != picMenuController)
			{
				// Same order: the forced update first, then one zoom-out step.
				picMenuController.ForceZoomUpdateCbExecute();

				picMenuController.InnerContentStepZoomOut();
			}
			else
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnZoomInBtnClick] picMenuController is null");
			}

			EventBus.TriggerEvent(new ClickEvent());
		}

		/// <summary>
		/// 當開啟鏡射視窗按鈕觸發
		/// </summary>
		public override void OnOpenMirrorWindowBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnOpenMirrorWindowBtnClick]");

			// The base mirror handling runs first. The event then asks for a picture mirror of the
			// parent window.
			base.OnOpenMirrorWindowBtnClick();

			EventBus.TriggerEvent(new PDSOpenMirrorWindowForPicEvent(parentUiStackObj));
		}

		/// <summary>
		/// 當關閉鏡射視窗按鈕觸發
		/// </summary>
		public override void OnCloseMirrorWindowBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnCloseMirrorWindowBtnClick]");

			// The base handling runs first. The event then closes the parent's child mirror
			// window.
			base.OnCloseMirrorWindowBtnClick();

			EventBus.TriggerEvent(new PDSCloseChildMirrorWindowEvent(parentUiStackObj));
		}

		/// <summary>
		/// 檢查縮放按鈕可用性 inCurScale : 目前比例
		/// </summary>
		public void CheckZoomInOutButtonsEnable(float inCurScale, float inMax, float inMin)
		{
			Debug.Log("[PDSStatusBarForPicWindowController][CheckZoomInOutButtonsEnable] inCurScale : " + inCurScale);

			if (null == statusBarViewForPic)
			{
				statusBarViewForPic = statusBarView as PDSStatusBarForPicWindowView;
			}

			if (null != statusBarViewForPic)
			{
				// The max check comes first. For example, with max 3 and min 0.5, a scale of 3
				// disables zoom in, 0.5 disables zoom out, and 1 enables both.
				if (inCurScale >= inMax)
				{
					statusBarViewForPic.SetZoomInBtnEnable(false);
					statusBarViewForPic.SetZoomOutBtnEnable(true);
				}
				else if (inCurScale <= inMin)
				{
					statusBarViewForPic.SetZoomOutBtnEnable(false);
					statusBarViewForPic.SetZoomInBtnEnable(true);
				}
				else
				{
					statusBarViewForPic.SetZoomOutBtnEnable(true);
					statusBarViewForPic.SetZoomInBtnEnable(true);
				}
			}
		}

		/// <summary>
		/// 設定縮放值
		/// </summary>
		public void SetZoomValue(float inScale)
		{
			// Passes the scale to the picture view's zoom display, using the same on-demand cast
			// as the other view calls.
			if (null == statusBarViewForPic)
			{
				statusBarViewForPic = statusBarView as PDSStatusBarForPicWindowView;
			}

			if (null != statusBarViewForPic)
			{
				statusBarViewForPic.SetZoomValue(inScale);
			}
		}

        /// <summary>
        /// 當設定為平面按鈕觸發
        /// </summary>
        public override void OnSetFlatBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnSetFlatBtnClick][Enter]");

			if (null == parentUiStackObj)
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnSetFlatBtnClick][Leave] parentUiStackObj is null");
				return;
			}

			// The blocker stays up until SetFlat calls back with either outcome.
			parentUiStackObj.SetBlockerActive(true, true);

			parentUiStackObj.SetFlat(true,
				// In CB
				delegate ()
				{
					parentUiStackObj.SetBlockerActive(false, true);

					// The 3D window is hidden before its flat UI is generated. The flat state is
					// then broadcast under the window's guid.
					parentUiStackObj.gameObject.SetActive(false);

					parentUiStackObj.GenerateFlatUi();

					// Send message to let other users know my window is set to flat
					VRMeetingMultiplayerManager.instance.SendSetFlatContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, true);
				},
				// In Err
				delegate (string inErr)
				{
					// On error only the blocker is lowered. The window stays active and no message
					// is sent.
					parentUiStackObj.SetBlockerActive(false, true);
				});

			Debug.Log("[PDSStatusBarForPicWindowController][OnSetFlatBtnClick][Leave]");
		}

		/// <summary>
		/// 當設定取消為平面按鈕觸發
		/// </summary>
		public override void OnSetUnFlatBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnSetUnFlatBtnClick][Enter]");

			if (null == parentUiStackObj)
			{
				Debug.LogError("[PDSStatusBarForPicWindowController][OnSetUnFlatBtnClick][Leave] parentUiStackObj is null");
				return;
			}

			parentUiStackObj.SetBlockerActive(true, true);

			parentUiStackObj.SetFlat(false,
				// In CB
				delegate ()
				{
					// In non-VR mode the transform bar under the parent, including inactive
					// children, is reset when the window leaves flat mode.
					if(VRSystem.instance.IsNonVRMode)
					{
						Debug.Log("[PDSStatusBarForPicWindowController][OnSetUnFlatBtnClick] It's viewer mode, need to reset the transform bar");
                        
						PDSStatusBarForTransformWindowView tempTransformBarView = parentUiStackObj.GetComponentInChildren<PDSStatusBarForTransformWindowView>(true);

						if (null != tempTransformBarView)
						{
							tempTransformBarView.ResetStatus();
						}
						else
						{
							Debug.LogError("[PDSStatusBarForPicWindowController][OnSetUnFlatBtnClick] tempTransformBarView not found");
						}
					}

					parentUiStackObj.SetBlockerActive(false, true);

					// The window's transform is aligned to the flat UI before that UI is
					// destroyed, so the 3D window reappears where the flat one was.
					parentUiStackObj.MakeTransformAlignWithFlatUi();

					parentUiStackObj.DestroyFlatUi();

					//從FLAT回到UNFLAT 要把尺寸設成Normal
					parentUiStackObj.StatusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.ONE);

					// The window is shown again only after its transform and scale have been
					// restored. The unflat state is then broadcast.
					parentUiStackObj.gameObject.SetActive(true);

					// Send message to let other users know my window is set to not flat
					VRMeetingMultiplayerManager.instance.SendSetFlatContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData.guid, false);
				},
				// In Err
				delegate (string inErr)
				{
					// On error only the blocker is lowered, and the window stays in flat mode.
					parentUiStackObj.SetBlockerActive(false, true);
				});

			Debug.Log("[PDSStatusBarForPicWindowController][OnSetUnFlatBtnClick][Leave]");
		}

		/// <summary>
		/// 當進入360模式按鈕觸發
		/// </summary>
		public void OnMake360ModeBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnMake360ModeBtnClick][Enter]");

			if (null == picMenuController)
			{
				picMenuController = parentUiStackObj as PDSContentWindowPicMenuController;
			}

			if (null != picMenuController)
			{
				// The picture is shown on a sphere. Without a picture menu controller, nothing
				// happens.
				picMenuController.ShowImageOnSphere();
			}

			Debug.Log("[PDSStatusBarForPicWindowController][OnMake360ModeBtnClick][Leave]");
		}

		/// <summary>
		/// 當退出360模式按鈕觸發
		/// </summary>
		public void OnRestore360ModeBtnClick()
		{
			Debug.Log("[PDSStatusBarForPicWindowController][OnRestore360ModeBtnClick][Enter]");
			Debug.Log("[PDSStatusBarForPicWindowController][OnRestore360ModeBtnClick][Leave]");
		}

		/// <summary>
		/// 切換為進入360模式按鈕
		/// </summary>
		public void SwitchToMake360ModeBtn()
		{
			// Same on-demand cast of the view as in the zoom methods. With no picture view, the
			// button is left unchanged.
			if (null == statusBarViewForPic)
			{
				statusBarViewForPic = statusBarView as PDSStatusBarForPicWindowView;
			}

			if (null != statusBarViewForPic)
			{
				statusBarViewForPic.SwitchToMake360ModeBtn();
			}
		}

		/// <summary>
		/// 切換為退出360模式按鈕
		/// </summary>
		public void SwitchToRestore360ModeBtn()
		{
			// Switches the 360 button to its restore form through the same cached picture view.
			if (null == statusBarViewForPic)
			{
				statusBarViewForPic = statusBarView as PDSStatusBarForPicWindowView;
			}

			if (null != statusBarViewForPic)
			{
				statusBarViewForPic.SwitchToRestore360ModeBtn();
			}
		}

		/// <summary>
		/// 隱藏360模式按鈕
		/// </summary>
		public void Hide360ModeBtn()
		{
			// Hides the 360 button when the picture view is available.
			if (null == statusBarViewForPic)
			{
				statusBarViewForPic = statusBarView as PDSStatusBarForPicWindowView;
			}

			if (null != statusBarViewForPic)
			{
				statusBarViewForPic.Hide360ModeBtn();
			}
		}

		/// <summary>
		/// 設定請求控制列開啟時360模式按鈕是否啟用
		/// </summary>
		public void Set360ModeBtnOnRequestControlBarActive(bool inActive)
        {
			// Passes the flag straight to the view, which sets whether the 360 button is enabled
			// while the request control bar is open.
			if (null == statusBarViewForPic)
			{
				statusBarViewForPic = statusBarView as PDSStatusBarForPicWindowView;
			}

			if (null != statusBarViewForPic)
			{
				statusBarViewForPic.SetMake360BtnOnRequestControlBarActive(inActive);
			}
		}
	} // Class end.
} // Namespace end.
