/*
 * Status bar controller for a movie content window: it routes publish, unpublish, close, mirror
 * and cast actions to the window's PDSContentWindowMovMenuController and raises event bus events.
 * Saving goes through UpdateDataToServer or the overridden UpdateContentWindowDataToServer, which
 * lock the movie and 360 sphere controls and send the window data. Whichever of the success or
 * failure handlers runs unlocks the controls again. The callbacks passed in are held in fields
 * until one of those handlers fires them once and clears them.
 */
using CallbackDefs;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.FloatingUi;
using VRMeeting.Events.UI;
using VRMeeting.PDS.CoreLogic;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI.Panel
{
	public class PDSStatusBarForMovWindowController : PDSStatusBarBaseController
	{
		private PDSContentWindowMovMenuController movMenuController;
		private PDSContentWindowMovMenuView movMenuView;
		private VoidDelegate updateContentWindowCb;
		private StringDelegate updateContentWindowErrCb;

		protected override void Awake() {
			base.Awake();
			// If the cast fails, the field stays null and only an error is logged;
			// OnUnPublishBtnClick repeats the cast later.
			movMenuController = parentUiStackObj as PDSContentWindowMovMenuController;
			if (null == movMenuController) {
				Debug.LogError($"[PDSStatusBarForMovWindowController][Awake] Unable to get movMenuController");
			}
		}
		public PDSContentWindowMovMenuController GetContentController(){
			return movMenuController;
		}
		/// <summary>
		/// This field persists between calls: UpdateContentWindowDataToServer reads it, so a call
		/// that bypasses UpdateDataToServer reuses the value the last UpdateDataToServer set.
		/// </summary>
		private bool isImmediately = false;
		public void UpdateDataToServer(VoidDelegate inCb, StringDelegate inErrCb, bool isImmediately = false){
			this.isImmediately = isImmediately;
			UpdateContentWindowDataToServer(inCb, inErrCb);
		}
		protected override void UpdateContentWindowDataToServer(
			VoidDelegate inCb,
			StringDelegate inErrCb
		){
			// The controls stay disabled until OnUpdateContentWindowDataRequestComplete or
			// OnUpdateContentWindowDataRequestFailed re-enables them.
			movMenuController.DisableControls(true);
			JalveVik.Video360SphereManager.Instance.DisableControls(true);
			base.UpdateContentWindowDataToServer(inCb, inErrCb);
			// Only the latest callbacks are kept; a second request made before the first one
			// answers replaces them.
			this.updateContentWindowCb = inCb;
			this.updateContentWindowErrCb = inErrCb;

			Debug.Log($"[PDSStatusBarForMovWindowController][UpdateContentWindowDataToServer] Try to update guid");
			VrMeetingWebServiceHelper api = new VrMeetingWebServiceHelper();
			// Stamps the app version and the current room token on the shared window data before
			// it is sent.
			parentUiStackObj.MyPublishedContentWindowData.version = Version.GetFullVersion();
			parentUiStackObj.MyPublishedContentWindowData.belongRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            Debug.Log("[UpdateMovData] parentUiStackObj.MyPublishedContentWindowData");
			api.UpdateContentWindowDataRequest(
				parentUiStackObj.MyPublishedContentWindowData,
				OnUpdateContentWindowDataRequestComplete,
				OnUpdateContentWindowDataRequestFailed,
				isImmediately
			);
		}

		private void OnUpdateContentWindowDataRequestComplete(string inStr) {
			Debug.Log($"[PDSStatusBarForMovWindowController][OnUpdateContentWindowDataRequestComplete][Enter]");
			// When parsing yields null, only an error is logged; the success callback still runs
			// and the controls are still re-enabled below.
			PublishedContentWindowData data = JsonUtility.FromJson<PublishedContentWindowData>(inStr);
			if (data != null) {
				parentUiStackObj.SetupPublishedContentWindowData(data);
				// In a container-type room where the local user owns both the room and this
				// window, a PDSMakeWindowIsRoomCreatorEvent marks the window as published by the
				// room creator. In every other case only the parsed data is applied.
				if (CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)) {
					if (CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsSelfCurrentRoomOwner()) {
						Debug.Log($"[PDSStatusBarForMovWindowController][OnUpdateContentWindowDataRequestComplete] It's container space, and self is space owner");
						if (data.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id) {
							Debug.Log($"[PDSStatusBarForMovWindowController][OnUpdateContentWindowDataRequestComplete] Window is owned by self, make this window's isPublishedByRoomCreator to true");
							CommonComponent.EventBus.TriggerEvent(new PDSMakeWindowIsRoomCreatorEvent(data.guid, true));
						}
					}
				}
			}
			else {
				Debug.LogError(
					$"[PDSStatusBarForMovWindowController][OnUpdateContentWindowDataRequestComplete] parse data error, raw str : {inStr}"
				);
			}

			// The success callback is cleared after one call; the error callback field is left as
			// it is.
			if (null != updateContentWindowCb) {
				updateContentWindowCb();
				updateContentWindowCb = null;
			}
			movMenuController.DisableControls(false);
			JalveVik.Video360SphereManager.Instance.DisableControls(false);
			Debug.Log($"[PDSStatusBarForMovWindowController][OnUpdateContentWindowDataRequestComplete][Leave]");
		}

		/// <summary>
		/// Mirrors the success path: it fires the stored error callback once, then re-enables both
		/// sets of controls.
		/// </summary>
		private void OnUpdateContentWindowDataRequestFailed(string inErr) {
			Debug.LogError($"[PDSStatusBarForMovWindowController][OnUpdateContentWindowDataRequestFailed] Err : {inErr}");
			if (null != updateContentWindowErrCb) {
				updateContentWindowErrCb(inErr);
				updateContentWindowErrCb = null;
			}
			movMenuController.DisableControls(false);
			JalveVik.Video360SphereManager.Instance.DisableControls(false);
		}

		public override void OnPublishBtnClick() {
			Debug.Log($"[PDSStatusBarForMovWindowController][OnPublishBtnClick]");
			if (null != movMenuController) {
                movMenuController.PublishWindow();
            }

            CommonComponent.EventBus.TriggerEvent(new ClickEvent());
        }

        public override void OnUnPublishBtnClick() {
            Debug.Log($"[PDSStatusBarForMovWindowController][OnUnPublishBtnClick]");
            // Repeats the cast from Awake while the field is still null.
            if (null == movMenuController) {
                movMenuController = parentUiStackObj as PDSContentWindowMovMenuController;
            }

            if (null != movMenuController) {
                movMenuController.UnPublishWindow(false);
            }
            CommonComponent.EventBus.TriggerEvent(new ClickEvent());
        }
		/// <summary>
		/// Runs the base close first. Then, for a window with co-owner ids, it removes the co-owner
		/// through CoOwnerIcon before CloseImp closes the window.
		/// </summary>
		public override void OnCloseBtnClick() {
			base.OnCloseBtnClick();
			if(movMenuController!=null){
				if(movMenuController.MyPublishedContentWindowData!=null && !string.IsNullOrEmpty(movMenuController.MyPublishedContentWindowData.coOwnerIds)){
					if(CoOwnerIcon!=null){
						CoOwnerIcon.OnRemoveCoOwnerBtnClick();
					}
				}
				movMenuController.CloseImp();
			}
				
		}

		public override void OnOpenMirrorWindowBtnClick() {
			Debug.Log($"[PDSStatusBarForMovWindowController][OnOpenMirrorWindowBtnClick]");
			base.OnOpenMirrorWindowBtnClick();
			CommonComponent.EventBus.TriggerEvent(new PDSOpenMirrorWindowForMovEvent(parentUiStackObj));
		}

		public override void OnCloseMirrorWindowBtnClick() {
			Debug.Log($"[PDSStatusBarForMovWindowController][OnCloseMirrorWindowBtnClick]");
			base.OnCloseMirrorWindowBtnClick();
			CommonComponent.EventBus.TriggerEvent(new PDSCloseChildMirrorWindowEvent(parentUiStackObj));
		}

        /// <summary>
        /// While the window is cast to big screens, each cast is removed and its button reset
        /// instead of unpublishing. With no casts, it unpublishes and switches the status bar back
        /// to the publish button.
        /// </summary>
        public void UnPublishAndCast() {
            Debug.Log("[PDSStatusBarForMovWindowController][UnPublishAndCast]");
            var indice = movMenuController.GetCastingToBigScreenIndice();
            if (indice.Count > 0) { // Can't only use cast to screen, cause need to change color when click
                for (int i = 0; i < indice.Count; ++i) {
                    movMenuController.UnCastToScreen(indice[i], null, null, false, true);
                    (statusBarView as PDSStatusBarForMovWindowView).UnCastToScreenBtnToNormal(indice[i]);
                }
            }
            else {
                OnUnPublishBtnClick();
                statusBarView.SwitchToPublishBtn();
            }
        }
		public override void SetToCastToBigScreenMode(){
			// Cast mode is skipped while the window's x scale is at or below 0.1 (for example 0.1
			// or 0.05), so base runs only above that.
			if (movMenuController.transform.localScale.x <= 0.1f){
				Debug.Log($"[PDSStatusBarForMovWindowController][SetToCastToBigScreenMode] localScale.x:{movMenuController.transform.localScale.x} < 0.1f return");
				return;
			} 
			Debug.Log("[PDSStatusBarForMovWindowController][SetToCastToBigScreenMode]");
			 base.SetToCastToBigScreenMode();
		}

	}
}
