/*
 * Runs the status bar of a virtual desktop content window: it publishes the desktop stream to the
 * meeting server, unpublishes it, toggles audio and mirror windows, and enforces sharing limits.
 * Publishing checks the published-window number limit, then UpdateContentWindowDataToServer builds
 * a VirtualDesktopDataPackage, stores it as JSON in the window data and sends it to the web
 * service; the caller's callbacks wait in fields until OnUpdateContentWindowDataRequestComplete or
 * Failed runs them. After a successful publish, a two-hour coroutine, and for XR_Suite users a
 * CastDataLimited countdown, both lead to UnPublishAndCast. Unpublishing goes through
 * UnPublishContentWindowDataToServer, whose delete callbacks run the same continuation on success
 * and on failure.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CommonComponent;

using VRMeeting.Multiplayer;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.RemoteDesktop;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.PDS.UI.Panel {
public class PDSStatusBarForVirtualDesktopController : PDSStatusBarBaseController {
	/// <summary>
	/// Message object that StartHideMsgCountDown shows for 10 seconds when the cast data limit is
	/// reached.
	/// </summary>
	[SerializeField]
	private GameObject reachCastLimitedMsg;
	/// <summary>
	/// Cached cast of parentUiStackObj. Most entry points fill it on first use, so it can stay null
	/// if the parent is not a virtual desktop menu.
	/// </summary>
	private PDSContentWindowVirtualDesktopMenuController virtualDesktopMenuController;
	/// <summary>
	/// Handle of the two-hour sharing timer, kept so that publish and unpublish can stop it before
	/// a new one starts.
	/// </summary>
	private Coroutine countDownForPreventIdleCoroutine;
	/// <summary>
	/// Handle of the hide-message timer, kept so that a repeated limit hit restarts the 10-second
	/// display instead of stacking timers.
	/// </summary>
	private Coroutine countDownLimistedMsgCoroutine;
	/// <summary>
	/// Success and error callbacks of the pending update request. Each is cleared after it runs, so
	/// it fires at most once per stored value.
	/// </summary>
	private CallbackDefs.VoidDelegate updateContentWindowCb;
	private CallbackDefs.StringDelegate updateContentWindowErrCb;
	/// <summary>
	/// Continuation of the pending unpublish request. It is not cleared after it runs, so a later
	/// delete reply reuses it.
	/// </summary>
	private CallbackDefs.VoidDelegate unPublishContentWindowCb;

	/// <summary>
	/// Any running idle timer is stopped first, so a republish restarts the full two-hour count.
	/// </summary>
	public override void OnPublishBtnClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick][Enter]");
		if(countDownForPreventIdleCoroutine != null) {
			StopCoroutine(countDownForPreventIdleCoroutine);
			countDownForPreventIdleCoroutine = null;
		}

		// Start check is there is other virtual desktop published
		bool isMyWindowPublish = false;
		// A window already published by the current user skips the number limit, so re-publishing
		// or updating one's own window is never blocked by it.
		if(this.parentUiStackObj.IsPublished && this.parentUiStackObj.MyPublishedContentWindowData != null && this.parentUiStackObj.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id) {
			isMyWindowPublish = true;
		}
		// Without the count manager the limit cannot be checked, so publishing is abandoned with
		// no UI change.
		var contentWindowNumManager = CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance;
		if(contentWindowNumManager == null) {
			Debug.Log("[PDSStatusBarForVirtualDesktopController] contentWindowNumManager NULL, return");
			return;
		}
		if(!contentWindowNumManager.IsOverPublishedWpVdNumberLimit() || isMyWindowPublish) {
			// publish window
			Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Try to publish");
			if(null != this.parentUiStackObj) {
				if(!this.virtualDesktopMenuController) {
					this.virtualDesktopMenuController = this.parentUiStackObj as PDSContentWindowVirtualDesktopMenuController;
				}
				if(null != this.virtualDesktopMenuController) {
					// Only XR_Suite users on a window that is not yet published go through the
					// data limit check. When it returns true, publishing stops here, and the view
					// is told once not to flip to the unpublish button.
					if(VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.XR_Suite && !this.parentUiStackObj.IsPublished && CastDataLimited.Instance.CheckReachDataLimitedAndStartCountDown(OnReachLimited)) {
						(this.statusBarView as PDSStatusBarForVirtualDesktopView).SetNotSwitchToUnPublishOnce();
						return;
					}
					EventBus.TriggerEvent(new PDSStartDraggingStackUiEvent(this.parentUiStackObj, Hand.RIGHT));
					// The request needs current file room data. Without it only an error is
					// logged, but the wireframe and the view's publish handling below still run.
					if(null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null) {
						this.virtualDesktopMenuController.SetLoadingBlockerActive(true, true);
						// UseAgora must be set before the request, because
						// UpdateContentWindowDataToServer copies it into the package it sends.
						this.virtualDesktopMenuController.UseAgora = true;
						// Runs only after the server accepts the data: it broadcasts the guid to
						// other users and then marks the window published.
						this.UpdateContentWindowDataToServer(() => {
							if(null != this.parentUiStackObj && this.parentUiStackObj.MyPublishedContentWindowData != null && !string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.guid)) {
								Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Tell others I published window, guid : " + this.parentUiStackObj.MyPublishedContentWindowData.guid);
								VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(this.parentUiStackObj.MyPublishedContentWindowData.guid);
							}
							// IsPublished becomes true only here, after the server reply, not when
							// the button is clicked.
							this.parentUiStackObj.IsPublished = true;
							if(countDownForPreventIdleCoroutine != null) {
								StopCoroutine(countDownForPreventIdleCoroutine);
							}
							// Starts the two-hour cap, which ends in UnPublishAndCast.
							countDownForPreventIdleCoroutine = StartCoroutine(CountDownForPreventIdle());
							this.virtualDesktopMenuController.SetLoadingBlockerActive(false, true);
							this.statusBarView.SetLockTransformBtnEnable(true);
							this.statusBarView.ShowLockTransformBtn(true);
							this.statusBarView.ShowUnlockTransformBtn(false);
							if(this.parentUiStackObj.MyPublishedContentWindowData != null) {
								EventBus.TriggerEvent(new PDSPublishSelfWindowEvent(this.parentUiStackObj.MyPublishedContentWindowData.guid));
							}
							EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(this.parentUiStackObj.gameObject.GetInstanceID()));
							this.parentUiStackObj.SetLaserPenColliderActive(true);
							// Telemetry uses BigScreen as the target when any big-screen cast is
							// active and PublicPanel otherwise. While casting, the lock-transform
							// button is disabled again.
							if(this.virtualDesktopMenuController.IsCastingToAnyBigScreen()) {
								EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(Telemetry.TelemetryContentCategory.VirtualDesktop, VRMeeting.Events.UI.FileType.VirtualDesktop, TelemetrySharingTarget.BigScreen, this.parentUiStackObj.MyPublishedContentWindowData.guid));
								this.statusBarView.SetLockTransformBtnEnable(false);
							} else {
								EventBus.TriggerEvent(new TelemetryStartSharingContentEvent(Telemetry.TelemetryContentCategory.VirtualDesktop, VRMeeting.Events.UI.FileType.VirtualDesktop, TelemetrySharingTarget.PublicPanel, this.parentUiStackObj.MyPublishedContentWindowData.guid));
							}
						}, (inErr) => {
							// On failure the publish button and sub-menu are restored and the
							// loading blocker is released.
							Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Error : " + inErr);
							this.statusBarView.SwitchToPublishBtn();
							this.statusBarView.OnCloseCastToBigScreenSubMenuClick();		
							this.virtualDesktopMenuController.SetLoadingBlockerActive(false, true);

							bool wasCastingBigScreen = false;
							int uncastIndex = -1;
							List<int> castingIndice = this.virtualDesktopMenuController.GetCastingToBigScreenIndice();
							// Only the first index that IsCastingToBigScreen confirms is uncast.
							// For example, with indices [2, 5] both casting, only 2 is uncast.
							for(int i = 0; i < castingIndice.Count; i++) {
								if(this.virtualDesktopMenuController.IsCastingToBigScreen(castingIndice[i])) {
									wasCastingBigScreen = true;
									uncastIndex = castingIndice[i];
									Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Was casting as big screen, index : " + uncastIndex);
									break;
								}
							}
							if(wasCastingBigScreen) {
								Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Try to uncast big screen, index : " + uncastIndex);
								StatusBarView.CastToScreenSubMenu.ForceClickUnCastToScreenBtnAndNoMoveBack(uncastIndex, true);
							}
							// Non-VR viewers get no retry: the window closes and the error string
							// is passed on through the failure event.
							if(VRSystem.instance.IsNonVRMode) {
								Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Non VR mode, publish failed, close this window");
								this.OnCloseBtnClick();
								EventBus.TriggerEvent(new PDSInformViewerModeContentWindowPublishFailedEvent(inErr));
							}
						});
					} else {
						Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Session data is null");
					}
				} else {
					Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] virtualDesktopMenuController is null");
				}
			}
			// The wireframe is enabled whether or not the request was sent.
			if(this.virtualDesktopMenuController != null) {
				PDSVirtualDesktopManager.instance.EnableWireframeByMonitorId(this.virtualDesktopMenuController.MonitorId);
			}
			// The view switches state right away, before the server replies, and the error
			// callback reverts it.
			this.statusBarView.OnPublishBtnClick();
		} else { // failed to publish window over limitation
			// Over the limit, the menu controller handles the limit feedback. Non-VR viewers also
			// have the window closed and receive a fixed error key.
			if(!this.virtualDesktopMenuController) {
				this.virtualDesktopMenuController = this.parentUiStackObj as PDSContentWindowVirtualDesktopMenuController;
			}
			if(null != this.virtualDesktopMenuController) {
				this.virtualDesktopMenuController.CheckPublishWpVdNumberLimit();	
			} else {
				Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] virtualDesktopMenuController is null");
			}
			Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Publish window over limititation ");
			if(VRSystem.instance.IsNonVRMode) {
				Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] Non VR mode, publish failed because of over limit, close this window");
				this.OnCloseBtnClick();
				EventBus.TriggerEvent(new PDSInformViewerModeContentWindowPublishFailedEvent("ERROR_UPDATE_CONTENT_WINDOW_DATA_OVER_NUMBER_LIMIT"));
			}
		}
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick][Leave]");
	}

	/// <summary>
	/// Counts down in 60-second steps from 7200. The check runs at the top of the loop, so after
	/// 120 waits (7140, 7080 … 0) the next pass reaches 0 and stops sharing, about two hours after
	/// it starts.
	/// </summary>
	private IEnumerator CountDownForPreventIdle() {
		int maxShareSec = 7200;//60*60*2;
		while(true) {
			if(maxShareSec <= 0) {
				Debug.Log("[PDSStatusBarForVirtualDesktopController:CountDownForPreventIdle] reach maxShareSec, stop casting");
				UnPublishAndCast();
				yield break;
			}
			maxShareSec -= 60;
			yield return new WaitForSeconds(60);
		}
	}

	/// <summary>
	/// The base class handles the view, then the event asks for a mirror of this window.
	/// </summary>
	public override void OnOpenMirrorWindowBtnClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnOpenMirrorWindowBtnClick]");
		base.OnOpenMirrorWindowBtnClick();
		EventBus.TriggerEvent(new PDSOpenMirrorWindowForVdEvent(this.parentUiStackObj));
	}

	public override void OnCloseMirrorWindowBtnClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnCloseMirrorWindowBtnClick]");
		base.OnCloseMirrorWindowBtnClick();
		EventBus.TriggerEvent(new PDSCloseChildMirrorWindowEvent(this.parentUiStackObj));
	}

	/// <summary>
	/// Audio changes apply only to a published window. The event is raised before the controller
	/// starts receiving.
	/// </summary>
	public void OnEnableAudioBtnClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnEnableAudioBtnClick]");
		if(!this.virtualDesktopMenuController) {
			this.virtualDesktopMenuController = this.parentUiStackObj as PDSContentWindowVirtualDesktopMenuController;
		}
		if(!this.parentUiStackObj.IsPublished) {
			Debug.Log("[PDSStatusBarForVirtualDesktopController][OnEnableAudioBtnClick] IsPublished == false, return");
			return;
		}
		EventBus.TriggerEvent(new PDSContentWindowVirtualDesktopEnableAudioEvent(this.parentUiStackObj.gameObject.GetInstanceID()));
		this.virtualDesktopMenuController.StartReceivingAudio();
	}

	/// <summary>
	/// Mirrors OnEnableAudioBtnClick: nothing happens unless the window is published.
	/// </summary>
	public void OnDisableAudioBtnClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnDisableAudioBtnClick]");
		if(!this.virtualDesktopMenuController) {
			this.virtualDesktopMenuController = this.parentUiStackObj as PDSContentWindowVirtualDesktopMenuController;
		}
		if(!this.parentUiStackObj.IsPublished) {
			Debug.Log("[PDSStatusBarForVirtualDesktopController][OnDisableAudioBtnClick] IsPublished == false, return");
			return;
		}
		EventBus.TriggerEvent(new PDSContentWindowVirtualDesktopDisableAudioEvent(this.parentUiStackObj.gameObject.GetInstanceID()));
		this.virtualDesktopMenuController.StopReceivingAudio();
	}

	/// <summary>
	/// Called by the two-hour timer and the data-limit callback. When big-screen casts exist, each
	/// one is uncast and its button reset, and the window is not unpublished. With no casts, the
	/// window is unpublished and the publish button restored.
	/// </summary>
	private void UnPublishAndCast() {
		List<int> castingIndice = virtualDesktopMenuController.GetCastingToBigScreenIndice();
		if(castingIndice.Count > 0) {
			for(int i = 0; i < castingIndice.Count; i++) {
				virtualDesktopMenuController.UnCastToScreen(castingIndice[i], null, null, false, true);
				((PDSStatusBarForVirtualDesktopView)this.statusBarView).UnCastToScreenBtnToNormal(castingIndice[i]);
			}
		} else {
			this.OnUnPublishBtnClick();	
			this.statusBarView.SwitchToPublishBtn();
		}
		// Non-VR viewers also have the window closed and receive the share-limit error key.
		if(VRSystem.instance.IsNonVRMode) {
			this.OnCloseBtnClick();
			Debug.LogWarning("[PDSStatusBarForVirtualDesktopController][UnPublishAndCast] Non VR mode, reach sharing limit");
			EventBus.TriggerEvent(new PDSInformViewerModeContentWindowPublishFailedEvent("VIRTUAL_DESKTOP_REACH_SHARE_LIMIT"));
		}
	}

	/// <summary>
	/// Resends the current window data for an already published window without touching IsPublished
	/// or the timers. On success it broadcasts the guid with the same message a new publish uses.
	/// </summary>
	public void UpdateDataToServer() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][UpdateDataToServer][Enter]");
		if(null == this.parentUiStackObj) {
			Debug.LogError("[PDSStatusBarForVirtualDesktopController][UpdateDataToServer] parentUiStackObj is null return");
			return;
		}
		if(!this.virtualDesktopMenuController) {
			this.virtualDesktopMenuController = this.parentUiStackObj as PDSContentWindowVirtualDesktopMenuController;
		}
		if(null == this.virtualDesktopMenuController) {
			Debug.LogError("[PDSStatusBarForVirtualDesktopController][UpdateDataToServer] virtualDesktopMenuController is null return");
			return;
		}
		if(null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null) {
			this.virtualDesktopMenuController.SetLoadingBlockerActive(true, true);
			this.UpdateContentWindowDataToServer(() => {
				if(null != this.parentUiStackObj && this.parentUiStackObj.MyPublishedContentWindowData != null && !string.IsNullOrEmpty(parentUiStackObj.MyPublishedContentWindowData.guid)) {
					Debug.Log("[PDSStatusBarForVirtualDesktopController][UpdateDataToServer] Tell others I update window, guid : " + this.parentUiStackObj.MyPublishedContentWindowData.guid);
					VRMeetingMultiplayerManager.instance.SendPublishNewContentWindowMessage(this.parentUiStackObj.MyPublishedContentWindowData.guid);
				}
				this.virtualDesktopMenuController.SetLoadingBlockerActive(false, true);
				this.parentUiStackObj.SetLaserPenColliderActive(true);
			}, (inErr) => {
				Debug.LogError("[PDSStatusBarForVirtualDesktopController][UpdateDataToServer] Error : " + inErr);
				this.virtualDesktopMenuController.SetLoadingBlockerActive(false, true);
			});
		} else {
			Debug.LogError("[PDSStatusBarForVirtualDesktopController][UpdateDataToServer] Session data is null");
		}
	}

	/// <summary>
	/// IsPublished and the laser pen collider are cleared at once, before the server call. All
	/// remaining cleanup runs in the continuation, which follows both successful and failed
	/// deletes.
	/// </summary>
	public override void OnUnPublishBtnClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnUnPublishBtnClick][Enter]");
		if(countDownForPreventIdleCoroutine != null) {
			StopCoroutine(countDownForPreventIdleCoroutine);
			countDownForPreventIdleCoroutine = null;
		}
		// The controller is used here without a lazy cast, so it must already be cached, for
		// example by an earlier publish.
		this.virtualDesktopMenuController.SetLoadingBlockerActive(true, true);
		this.parentUiStackObj.IsPublished = false;
		this.parentUiStackObj.SetLaserPenColliderActive(false);
		this.UnPublishContentWindowDataToServer(() => {
			// The window may have been destroyed while the delete request was pending. In that
			// case the UI cleanup is skipped.
			if(null == this.parentUiStackObj) {
				Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnUnPublishBtnClick] parentUiStackObj is null, please check the unpublish sequence to unpublish this window then destroy it.");
				return;
			}
			this.statusBarView.ShowLockTransformBtn(false);
			this.statusBarView.ShowUnlockTransformBtn(false);
			if(VRSystem.instance.IsNonVRMode) {
				this.statusBarView.SetOpenTransformBarBtnEnable(true);
			}
			this.SetEnableDrag(true);
			// The guid is captured before SetupPublishedContentWindowData(null) clears it, so
			// telemetry can still report it. An empty string stands for a window with no published
			// data.
			string unpublishedGuid = this.parentUiStackObj.MyPublishedContentWindowData == null ? "" : this.parentUiStackObj.MyPublishedContentWindowData.guid;
			if(this.parentUiStackObj.MyPublishedContentWindowData != null) {
				// Other users are told to remove the window. The timestamp comes from the base
				// class.
				VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(this.parentUiStackObj.MyPublishedContentWindowData.guid, this.GetTimeStampInMiliSec());
				EventBus.TriggerEvent(new PDSUnPublishSelfWindowEvent(this.parentUiStackObj.MyPublishedContentWindowData.guid));
			}
			EventBus.TriggerEvent(new PDSContentWindowNumChangedEvent(this.parentUiStackObj.gameObject.GetInstanceID()));
			if(null == this.virtualDesktopMenuController) {
				Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnUnPublishBtnClick] virtualDesktopMenuController is null, please check the unpublish sequence to unpublish this window then destroy it.");
				return;
			}
			this.virtualDesktopMenuController.StopSendImage();
			this.virtualDesktopMenuController.SetMonitorPublished(false);
			this.parentUiStackObj.SetupPublishedContentWindowData(null);
			this.virtualDesktopMenuController.SetLoadingBlockerActive(false, true);
			PDSVirtualDesktopManager.instance.DisableWireframeByMonitorId(this.virtualDesktopMenuController.MonitorId);
			// Only XR_Suite users have a data-limit countdown to stop. The same OnReachLimited
			// handler must be passed that was registered when publishing.
			if(VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.XR_Suite) {
				CastDataLimited.Instance.StopCountDown(this.OnReachLimited);
			}
			List<int> castingIndice = virtualDesktopMenuController.GetCastingToBigScreenIndice();
			Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnClick] GetCastingToBigScreenIndice count : " + castingIndice.Count);
			// If big-screen casts outlive the unpublish, the bar switches to cast mode instead of
			// the plain state.
			if(castingIndice.Count > 0) {
				this.SetToCastToBigScreenMode();
			}
			// The stop event always reports PublicPanel as the target, even if big-screen casts
			// were active.
			EventBus.TriggerEvent(new TelemetryStopSharingContentEvent(Telemetry.TelemetryContentCategory.VirtualDesktop, VRMeeting.Events.UI.FileType.VirtualDesktop, TelemetrySharingTarget.PublicPanel, unpublishedGuid));
		});
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnUnPublishBtnClick][Leave]");
	}

	/// <summary>
	/// The base close runs first, then the XR_Suite countdown is stopped, then the menu controller
	/// closes itself. If the controller cannot be cast, only the first two steps happen.
	/// </summary>
	public override void OnCloseBtnClick() {
		base.OnCloseBtnClick();
		if(VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.XR_Suite) {
			CastDataLimited.Instance.StopCountDown(this.OnReachLimited);
		}
		if(!this.virtualDesktopMenuController) {
			this.virtualDesktopMenuController = this.parentUiStackObj as PDSContentWindowVirtualDesktopMenuController;
		}
		if(null == this.virtualDesktopMenuController) {
			Debug.Log("[PDSStatusBarForVirtualDesktopController][OnCloseBtnClick] virtualDesktopMenuController is null");
			return;
		}
		this.virtualDesktopMenuController.CloseImp(true);
	}

	/// <summary>
	/// For this window type the upsell buttons only log.
	/// </summary>
	public override void OnPublishBtnForUpSellClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnPublishBtnForUpSellClick]");
	}

	public override void OnCastToScreenBtnForUpSellClick() {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnCastToScreenBtnForUpSellClick]");
	}

	// callback functions ---
	private void OnReachLimited(object sender, System.EventArgs args) {
		// Called by CastDataLimited when the data limit is hit: it stops sharing the same way the
		// two-hour cap does and then shows the limit message.
		Debug.Log("[PDSStatusBarForVirtualDesktopController:OnReachLimited] OnReachLimited, stop casting");
		UnPublishAndCast();
		ShowReachLimitedMsg();
	}

	private void ShowReachLimitedMsg() {
		// Restarting the timer keeps the message visible for a full 10 seconds after the latest
		// limit hit.
		if(countDownLimistedMsgCoroutine != null) {
			StopCoroutine(countDownLimistedMsgCoroutine);
			countDownLimistedMsgCoroutine = null;
		}
		countDownLimistedMsgCoroutine = StartCoroutine(StartHideMsgCountDown());
	}

	private IEnumerator StartHideMsgCountDown() {
		reachCastLimitedMsg.SetActive(true);
		yield return new WaitForSeconds(10);
		reachCastLimitedMsg.SetActive(false);
	}

	/// <summary>
	/// Acts as a gate before casting: it returns false and closes the cast sub-menu only for
	/// XR_Suite users who have reached the data limit, and true otherwise. The callback parameters
	/// are not used here.
	/// </summary>
	public bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null) {
		Debug.Log("PDSStatusBarForVirtualDesktopController::CastToScreen now paidType:" + VRMeetingDataManager.instance.UsersData.Me.UserPaidType);
		if(VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.XR_Suite 
			&& CastDataLimited.Instance.IsReachLimited()) {
			this.statusBarView.OnCloseCastToBigScreenSubMenuClick();
			return false;
		}
		return true;
	}

	protected override void UpdateContentWindowDataToServer(CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb) {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][UpdateContentWindowDataToServer][Enter]");
		// Without a parent there is nothing to send, and the callbacks are neither stored nor
		// called.
		if(null == this.parentUiStackObj) {
			Debug.LogError("[PDSStatusBarForVirtualDesktopController][UpdateContentWindowDataToServer] parentUiStackObj is null");
			return;
		}
		base.UpdateContentWindowDataToServer(inCb, inErrCb);
		// The callbacks are stored after the base call. A second request before the first reply
		// overwrites them, so only the latest caller hears back.
		this.updateContentWindowCb = inCb;
		this.updateContentWindowErrCb = inErrCb;
		if(!this.virtualDesktopMenuController) {
			this.virtualDesktopMenuController = this.parentUiStackObj as PDSContentWindowVirtualDesktopMenuController;
		}
		if(null == this.virtualDesktopMenuController) {
			Debug.LogError("[PDSStatusBarForVirtualDesktopController][UpdateContentWindowDataToServer] virtualDesktopMenuController is null");
			return;
		}
		// The model data is refreshed first, so the fallback below uses current values.
		this.virtualDesktopMenuController.UpdateContentWindowData();
		UpdatePublishedContentWindowInputData updatePublishedContentWindowData = null;
		// Published data is preferred so the server updates the existing record. A window that is
		// not yet published falls back to its model's data.
		if(this.virtualDesktopMenuController.MyPublishedContentWindowData != null) {
			updatePublishedContentWindowData = this.virtualDesktopMenuController.MyPublishedContentWindowData;
		} 
		if(updatePublishedContentWindowData == null) {
			updatePublishedContentWindowData = new UpdatePublishedContentWindowInputData();
			updatePublishedContentWindowData = this.virtualDesktopMenuController.ContentWindowModel.ContentWindowData;
		}
		// The owner is always set to the current user, which is what the own-window check in
		// OnPublishBtnClick compares against.
		updatePublishedContentWindowData.ownerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
		updatePublishedContentWindowData.ownerName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
		// A local desktop takes its size from the monitor render texture and sends its monitor id,
		// UseAgora and the encryption setting. A remote desktop sends the remote screen size,
		// monitor 0 and its remote desktop data.
		if(!this.virtualDesktopMenuController.IsRemoteDesktop()) {
			VirtualDesktopDataPackage vdPackage = new VirtualDesktopDataPackage(PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(this.virtualDesktopMenuController.MonitorId).width, PDSVirtualDesktopManager.instance.GetMonitorRenderTexture(this.virtualDesktopMenuController.MonitorId).height, this.virtualDesktopMenuController.MonitorId, false, this.virtualDesktopMenuController.UseAgora, false, PDSSettingsUtils.GetEncryptWhileSharing(), null);
			updatePublishedContentWindowData.genericData = JsonUtility.ToJson(vdPackage);
		} else {
			RemoteDesktopManager rdInstance = RemoteDesktopManager.instance;
			if(rdInstance == null) {
				// Without the remote desktop manager no request is sent, and the stored callbacks
				// stay pending.
				Debug.LogError("[PDSStatusBarForVirtualDesktopController][UpdateContentWindowDataToServer] remotedesktopInstance is null");
				return;
			}
			VirtualDesktopDataPackage vdPackage = new VirtualDesktopDataPackage(rdInstance.ScreenWidth, rdInstance.ScreenHeight, 0, false, true, true, rdInstance.EnableEncryption, this.virtualDesktopMenuController.GetRDData());
			updatePublishedContentWindowData.genericData = JsonUtility.ToJson(vdPackage);
		}
		VrMeetingWebServiceHelper webserviceHelper = new VrMeetingWebServiceHelper();
		// The request reports back through the two handlers below, which forward to the stored
		// callbacks.
		webserviceHelper.UpdateContentWindowDataRequest(updatePublishedContentWindowData, OnUpdateContentWindowDataRequestComplete, OnUpdateContentWindowDataRequestFailed, false);
		Debug.Log("[PDSStatusBarForVirtualDesktopController][UpdateContentWindowDataToServer][Leave]");
	}

	/* upateContentWindowData (update published window) Callback function */
	private void OnUpdateContentWindowDataRequestComplete(string inStr) {
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnUpdateContentWindowDataRequestComplete][Enter]");
		// The reply is parsed as the published window data and stored on the parent. For a local
		// desktop it starts image sending and marks the monitor published. The success callback
		// runs even if parsing yields null.
		PublishedContentWindowData data = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
		if(data != null) {
			VirtualDesktopDataPackage vdPackage = JsonUtility.FromJson<VirtualDesktopDataPackage>(data.genericData);
			Debug.Log(string.Format("[PDSContentWindowVirtualDesktopMenuController][OnUpdateContentWindowDataRequestComplete] useAgora:{0}", vdPackage.useAgora));
			Debug.Log("[PDSStatusBarForVirtualDesktopController][UpdateContentWindowDataToServer] Try to update guid : " + data.guid + ", UseAgora: " + this.virtualDesktopMenuController.UseAgora);
			this.parentUiStackObj.SetupPublishedContentWindowData(data);
			if(!this.virtualDesktopMenuController.IsRemoteDesktop()) {
				this.virtualDesktopMenuController.StartSendImage(PDSSettingsUtils.GetEncryptWhileSharing());
				this.virtualDesktopMenuController.SetMonitorPublished(true);
			}
		} else {
			Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnUpdateContentWindowDataRequestComplete] parse data error, raw str : " + inStr);
		}
		if(this.updateContentWindowCb != null) {
			this.updateContentWindowCb();
			this.updateContentWindowCb = null;
		}
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnUpdateContentWindowDataRequestComplete][Leave]");
	}

	private void OnUpdateContentWindowDataRequestFailed(string inErr) {
		// Forwards the error once and clears it, so a late duplicate failure does nothing.
		Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnUpdateContentWindowDataRequestFailed] Err : " + inErr);
		if(this.updateContentWindowErrCb != null) {
			this.updateContentWindowErrCb(inErr);
			this.updateContentWindowErrCb = null;
		}
	}

	protected override void UnPublishContentWindowDataToServer(CallbackDefs.VoidDelegate inCb) {
		// IsUnPublishing marks the window while the delete is pending. When the window has no
		// published data, only an error is logged and the stored continuation is not called.
		base.UnPublishContentWindowDataToServer(inCb);
		this.unPublishContentWindowCb = inCb;
		if(null != this.parentUiStackObj && this.parentUiStackObj.MyPublishedContentWindowData != null) {
			Debug.Log("[PDSStatusBarForVirtualDesktopController][UnPublishContentWindowDataToServer] try to unpublish window guid : " + this.parentUiStackObj.MyPublishedContentWindowData.guid);
			this.parentUiStackObj.IsUnPublishing = true;
			VrMeetingWebServiceHelper webserviceHelper = new VrMeetingWebServiceHelper();
	        webserviceHelper.DeleteContentWindowDataRequest(this.parentUiStackObj.MyPublishedContentWindowData, OnDeleteContentWindowDataRequestComplete, OnDeleteContentWindowDataRequestFailed, true);
		} else {
			Debug.LogError("[PDSStatusBarForVirtualDesktopController][UnPublishContentWindowDataToServer] this window has no PublishedContentWindowData, cannot unpublish");
		}
	}

	/* UnpublishContentWindow (delete published window content) Callback function */
	private void OnDeleteContentWindowDataRequestComplete(string inStr) {
		// Success and failure both clear IsUnPublishing and run the same continuation, so the
		// local unpublish cleanup happens even when the server delete fails.
		Debug.Log("[PDSStatusBarForVirtualDesktopController][OnDeleteContentWindowDataRequestComplete] inStr : " + inStr);
		if(null != this.parentUiStackObj) {
			this.parentUiStackObj.IsUnPublishing = false;	
		}
		if(this.unPublishContentWindowCb != null) {
			this.unPublishContentWindowCb();
		}
	}

	private void OnDeleteContentWindowDataRequestFailed(string inErr) {
		// Treated like success, so the window does not stay stuck in the unpublishing state.
		Debug.LogError("[PDSStatusBarForVirtualDesktopController][OnDeleteContentWindowDataRequestFailed] inErr : " + inErr);
		if(null != this.parentUiStackObj) {
			this.parentUiStackObj.IsUnPublishing = false;	
		}
		if(this.unPublishContentWindowCb != null) {
			this.unPublishContentWindowCb();
		}
	}

}
}
