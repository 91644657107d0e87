/*
 * Base controller for a content window that can be cast onto numbered big screens and published to
 * other users. Each window keeps one casting flag per big screen. Casting waits for any uncast or
 * unpublish still running, then saves the local user as that screen's presenter on the server. On
 * success it tells peers and other local windows, then snaps the window onto the screen slot.
 * Uncasting clears the presenter, broadcasts the change and can move the window back in front of
 * the headset. Event bus handlers registered in OnEnable keep the status bar buttons in step with
 * other windows, other users and host-control share locks.
 */
using CommonComponent;
using System;
using System.Collections;
using TriLibCore.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.StatisticsEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;
using VRMeeting.PDSBigScreen;
using VRMeeting.Session;
using VRMeeting.UI.PDS.PDSOverview;
using static VRMeeting.PDS.UI.PDSStatusBarBaseView;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// Now VrmWebContentWindowController and RomPicWindowController inherit from it.
    /// It's a basic UI stack object class.
    /// Here we makes sure it knows bout
    /// - 2 open and close function. But it's blank on the bases of after/before open/close finished
    /// - 3 It has a UI view class
    /// </summary>
    public class PDSContentWindowBaseController : PDSUiStackObj
    {
        /// <summary>
        /// Checks if this window is casting to any big screen.
        /// </summary>
        /// <returns>True if this window is casting to any big screen, false otherwise.</returns>
        protected bool[] isCastingToBigScreens;
        /// <summary>
        /// Scans every flag and returns on the first set one. For example, flags [false, true,
        /// false] return true, and a missing array returns false.
        /// </summary>
        public bool IsCastingToAnyBigScreen()
        {
            if(null == isCastingToBigScreens) return false; // fail safe
            for (int i = 0; i < isCastingToBigScreens.Length; i++)
            {
                if (isCastingToBigScreens[i]) return true;
            }
            return false;
        }
        /// <summary>
        /// Checks if this window is casting to a big screen with inScreenIndex.
        /// </summary>
        /// <param name="inScreenIndex"></param>
        /// <returns>True if castring to inScreenIndex screen</returns>
        public bool IsCastingToBigScreen(int inScreenIndex)
        {
            if (null == isCastingToBigScreens) return false; // fail safe
            // An index past the end of the array reads as not casting instead of throwing.
            if (isCastingToBigScreens.Length <= inScreenIndex) return false; // fail safe
            return isCastingToBigScreens[inScreenIndex];
        }
        /// <summary>
        /// Sets this window as casting to a big screen with inScreenIndex.
        /// </summary>
        /// <param name="inScreenIndex"></param>
        /// <returns></returns>
        public void SetIsCastingToBigScreen(int inScreenIndex, bool inCast)
        {
            // The array is created lazily here as well as in OnEnable, so a cast state can be
            // recorded even before the window has been enabled.
            if (null == isCastingToBigScreens)
            {
                int tempScreenNumber = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
                isCastingToBigScreens = new bool[tempScreenNumber];
            }
            // Indices beyond the known screen count are dropped silently, so the flag array never
            // grows.
            if (isCastingToBigScreens.Length <= inScreenIndex) return; // fail safe
            isCastingToBigScreens[inScreenIndex] = inCast;
        }
        /// <summary>
        /// Get all big screen indice that the content window casted to
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<int> GetCastingToBigScreenIndice()
        {
            // Returns a new list on each call. For example, flags [true, false, true] give [0, 2],
            // and a missing array gives an empty list.
            System.Collections.Generic.List<int> tempList = new System.Collections.Generic.List<int>();
            if (null != isCastingToBigScreens)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; i++)
                {
                    if (isCastingToBigScreens[i])
                    {
                        tempList.Add(i);
                    }
                }
            }
            return tempList;
        }
        /// <summary>
        /// Handle of the pending cast coroutine, kept so a newer CastToScreen call can stop a cast
        /// that is still waiting.
        /// </summary>
        private Coroutine waitUnCastingThenCastCoroutine = null;
        /// <summary>
        /// True while a clear-presenter request started by UnCastToScreen is outstanding.
        /// WaitUnCastingThenCast polls it so a new cast does not race an uncast.
        /// </summary>
        private bool isUncasting = false;
        protected override void OnEnable()
        {
            base.OnEnable();
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowShareToBigScreenWithIndexEvent>(OnPDSContentWindowShareToBigScreenWithIndexEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.UI.PDSContentWindowNumChangedEvent>(OnPDSContentWindowNumChangedEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSOtherUserChangeBigScreenStatusEvent>(OnPDSOtherUserChangeBigScreenStatusEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSSelfWindowStartToCastToBigScreenEvent>(OnPDSSelfWindowStartToCastToBigScreenEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSSelfWindowEndToCastToBigScreenEvent>(OnPDSSelfWindowEndToCastToBigScreenEvent);
            // Announces this window by its GameObject name as the focused menu. OnDisable sends
            // the matching leave-focus event.
            CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.MenuFocusEvent>(new VRMeeting.Events.UI.MenuFocusEvent(gameObject.name));

            // Existing flags are kept when the window is re-enabled, so only the first enable
            // sizes the array.
            if (null == isCastingToBigScreens)
            {
                int tempScreenNumber = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
                isCastingToBigScreens = new bool[tempScreenNumber];
                for (int i = 0; i < isCastingToBigScreens.Length; i++) isCastingToBigScreens[i] = false;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowShareToBigScreenWithIndexEvent>(OnPDSContentWindowShareToBigScreenWithIndexEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.UI.PDSContentWindowNumChangedEvent>(OnPDSContentWindowNumChangedEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSOtherUserChangeBigScreenStatusEvent>(OnPDSOtherUserChangeBigScreenStatusEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSSelfWindowStartToCastToBigScreenEvent>(OnPDSSelfWindowStartToCastToBigScreenEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.UI.ContentWindow.PDSSelfWindowEndToCastToBigScreenEvent>(OnPDSSelfWindowEndToCastToBigScreenEvent);
            // The leave-focus event is only sent while the VR system and its right controller
            // manager still exist.
            if (null != VRSystem.instance && null != VRSystem.instance.RightControllerManager)
            {
                CommonComponent.EventBus.TriggerEvent<VRMeeting.Events.UI.MenuLeaveFocusEvent>(new VRMeeting.Events.UI.MenuLeaveFocusEvent(gameObject.name));
            }
        }

        protected virtual void OnPDSContentWindowShareToBigScreenWithIndexEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowShareToBigScreenWithIndexEvent inEvent)
        {
            // Events raised by this window carry its own instance ID and are ignored here. When
            // another window claims a screen this window believes it holds, only the local flag
            // and button are reset. No server request is made, because the other window's save
            // already replaced the presenter.
            if (gameObject.GetInstanceID() != inEvent.goId && isCastingToBigScreens.Length > inEvent.screenIndex && isCastingToBigScreens[inEvent.screenIndex])
            {
                Debug.Log("[PDSContentWindowBaseController][OnPDSContentWindowShareToBigScreenWithIndexEvent] Other content window cast to big screen, and this self window is casting to the same screen, need to make the cast btn status back to normal");
                statusBar.StatusBarView.SetCastToScreenBtnToNormal(inEvent.screenIndex);
                isCastingToBigScreens[inEvent.screenIndex] = false;
            }
        }
        /// <summary>
        /// Empty hook that derived windows can override to react when the number of content windows
        /// changes.
        /// </summary>
        protected virtual void OnPDSContentWindowNumChangedEvent(VRMeeting.Events.PDS.UI.PDSContentWindowNumChangedEvent inEvent)
        {
        }
        protected virtual void OnPDSOtherUserChangeBigScreenStatusEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSOtherUserChangeBigScreenStatusEvent inEvent)
        {
            // The cast button for that screen is enabled only when the big screen manager reports
            // the screen is not sharing after another user's change.
            bool tempIsCasting = VRMeetingPDSBigScreenManager.instance.IsBigScreenSharing(inEvent.ScreenIndex);
            Debug.Log("[PDSContentWindowBaseController][OnPDSOtherUserChangeBigScreenStatusEvent] screen index : " + inEvent.ScreenIndex + ", tempIsCasting : " + tempIsCasting);
            statusBar.StatusBarView.SetCastToScreenBtnEnable(inEvent.ScreenIndex, !tempIsCasting);
        }

        /// <summary>
        /// Last lock state received from host control. It is stored whether or not this window's
        /// buttons are then changed.
        /// </summary>
        protected bool isHostControlLockedSharing = false;

        public bool IsHostControlLockedSharing
        {
            get { return isHostControlLockedSharing; }
            set { isHostControlLockedSharing = value; }
        }

        protected virtual void OnHostControlBeRequestedToLockShareEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[PDSContentWindowBaseController][OnHostControlBeRequestedToLockShareEvent][Enter] lock : " + inEvent.isLock);
            IsHostControlLockedSharing = inEvent.isLock;
            bool tempOwnedBySelf = false;
            // A window with no published data is a local window and counts as owned by the local
            // user. A published window counts only when its owner ID matches the local profile ID.
            if (null == myPublishedContentWindowData)
            {
                tempOwnedBySelf = true;
            }
            else if (myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                tempOwnedBySelf = true;
            }
            Debug.Log("[PDSContentWindowBaseController][OnHostControlBeRequestedToLockShareEvent] tempOwnedBySelf : " + tempOwnedBySelf);
            // Windows published by other users keep their buttons as they are.
            if (tempOwnedBySelf)
            {
                ProcessBtnsByHostControl(IsHostControlLockedSharing);
            }
            Debug.Log("[PDSContentWindowBaseController][OnHostControlBeRequestedToLockShareEvent][Leave]");
        }

        public virtual void ProcessBtnsByHostControl(bool inLock)
        {
            Debug.Log("[PDSContentWindowBaseController][ProcessBtnsByHostControl][Enter] lock : " + inLock + ", IsPublished : " + IsPublished);
            // When locked, a window this user has published is closed outright. Any other window
            // keeps open but has its publish and cast controls switched to the locked state, with
            // the cast submenu closed first.
            if (inLock)
            {
                // IsPublished is checked first, so the published data is only read for windows
                // that have it.
                if (IsPublished && myPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    Debug.Log("[PDSContentWindowBaseController][ProcessBtnsByHostControl] published window, close it directly : " + IsPublished);
                    statusBar.OnCloseBtnClick();
                }
                else
                {
                    Debug.Log("[PDSContentWindowBaseController][ProcessBtnsByHostControl] not published window, switch buttons to lock");
                    statusBar.StatusBarView.OnCloseCastToBigScreenSubMenuClick();
                    statusBar.StatusBarView.SwitchToPublishBtnLock();
                    statusBar.StatusBarView.SwitchToOpenCastToScreenSubMenuLock();
                }

            }
            else
            {
                // Unlocking restores the publish and cast buttons whatever the window's published
                // state.
                Debug.Log("[PDSContentWindowBaseController][ProcessBtnsByHostControl] un lock, switch buttons to normal");
                statusBar.StatusBarView.SwitchToPublishBtn();
                statusBar.StatusBarView.SwitchToOpenCastToScreenSubMenuBtn();

            }
            Debug.Log("[PDSContentWindowBaseController][ProcessBtnsByHostControl][Leave]");
        }

        #region Open / Close
        /// <summary>
        /// Sell buttons are already disabled for paid user by default.
        /// If we are using free version, we need to re-enable sell buttons
        /// for viral sell purpose.
        /// </summary>
        /// <param name="inInfo"></param>
        public virtual void Open(object inInfo)
        {
            // Only free users get the sell buttons. Other user types leave them as the status bar
            // has them.
            if (VRMeetingDataManager.instance.UsersData.Me.UserPaidType == ESyncPaidType.Free)
            {
                Debug.Log("[PDSContentWindowBaseController][Open] It's free user, try to show up sell buttons");
                statusBar.StatusBarView.ShowUpSellBtns();
            }
        }

        public virtual void Close()
        {
            // Closing only collapses the cast submenu here. Derived windows extend this.
            statusBar.StatusBarView.OnCloseCastToBigScreenSubMenuClick();
        }
        #endregion

        #region Casting to Big screen
        /// <summary>
        /// Call VRMeetingMultiplayerManager.instance.SendCastPDSScreenMessage,
        /// Call VrMeetingWebServiceHelper.SetContentRoomPresenterDataScreensRequest,
        /// Trigger PDSContentWindowShareToBigScreenEvent.
        /// </summary>
        /// <param name="inScreenIndex"></param>
        /// <param name="inCb"></param>
        /// <param name="inErrCb"></param>
        public virtual bool CastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null)
        {
            Debug.Log("[PDSContentWindowBaseController][CastToScreen] inScreenIndex : " + inScreenIndex);
            // Stopping the earlier coroutine only prevents a cast that is still waiting from
            // sending its request. A request it has already sent keeps its callbacks.
            if (null != waitUnCastingThenCastCoroutine)
            {
                this.StopCoroutine(waitUnCastingThenCastCoroutine);
            }
            // StartCoroutine runs the coroutine up to its first yield at once, so with nothing to
            // wait for, the presenter request is sent before this returns.
            waitUnCastingThenCastCoroutine = StartCoroutine(WaitUnCastingThenCast(inScreenIndex, inCb, inErrCb));
            return true;
        }
        private IEnumerator WaitUnCastingThenCast(int inScreenIndex, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb, CallbackDefs.StringDelegate inErrCb)
        {
            // Counts unscaled seconds so the wait is not affected by time scale.
            float tempTimer = 0;
            // Published state is captured before waiting, so the stop-public-panel event reflects
            // the window as it was when the cast began.
            bool isPublished = IsPublished;
            // Waits for any uncast or unpublish of this window to finish, for at most 5 seconds.
            // After 5 seconds it gives up waiting and casts anyway. The blocker is kept on for
            // each waiting frame.
            while (isUncasting || IsUnPublishing)
            {
                tempTimer += Time.unscaledDeltaTime;
                if (tempTimer >= 5)
                {
                    break;
                }
                uiView.SetBlockerActive(true);
                yield return null;
            }
            // The flag is set before the server answers, so the window already counts as casting
            // to this screen while the request is pending. The error callback resets it.
            SetIsCastingToBigScreen(inScreenIndex, true);
            uiView.SetBlockerActive(true);
            SaveMeAsPresenterToScreenIndex(inScreenIndex, (inData) =>
            {
                if (isPublished)
                {
                    Debug.Log("[PDSContentWindowBaseController][WaitUnCastingThenCast] To TelemetryStopSharingContentEvent: PublicPanel");
                    CommonComponent.EventBus.TriggerEvent(new StopWebPublicPanelToBigScreenEvent());
                }
                // On success the blocker is hidden before the completion handler runs. The
                // caller's callback runs last, after the window has moved onto the screen.
                uiView.SetBlockerActive(false);
                OnSaveMeAsPresenterToScreenIndexComplete(inData);
                if (null != inCb)
                {
                    inCb(inData);
                }
            }, (inErr) =>
            {
                // On failure the optimistic flag is rolled back first, then the failure hook runs
                // and the blocker is hidden.
                SetIsCastingToBigScreen(inScreenIndex, false);
                OnSaveMeAsPresenterToScreenIndexFailed(inErr);
                uiView.SetBlockerActive(false);
                if (null != inErrCb)
                {
                    inErrCb(inErr);
                }
            }, false);
        }

        /// <summary>
        /// Lets other code see that a clear-presenter request is still outstanding.
        /// </summary>
        public bool IsUncasting { get { return isUncasting; } }
        /// <summary>
        /// Hook for uncast telemetry. The base only logs.
        /// </summary>
        public virtual void TelemetryUnCastToScreen()
        {
            Debug.Log("[PDSContentWindowBaseController][TelemetryUnCastToScreen]");
        }
        /// <summary>
        /// Call VrMeetingWebServiceHelper.ClearContentRoomPresenterDataRequest,
        /// Trigger PDSContentWindowShareToBigScreenEvent.
        /// </summary>
        /// <param name="inCb"></param>
        /// <param name="inErrCb"></param>
        public virtual void UnCastToScreen(int inScreenIndex = 0, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inImmediately = false, bool inNeedToMoveToHmd = true)
        {
            Debug.Log("[PDSContentWindowBaseController][UnCastToScreen] inScreenIndex : " + inScreenIndex);
            // Does nothing unless this window's own flag says it holds the screen. The uncast
            // state set next blocks new casts until the request settles either way.
            if (IsCastingToBigScreen(inScreenIndex))
            {
                uiView.SetBlockerActive(true);
                isUncasting = true;
                ClearPresenterOfScreenIndex(inScreenIndex, (inData) =>
                {
                    // The window may be destroyed while the request is in flight, for example
                    // after QuickUnPublishAndUnCastToBigScreen, so UI is touched only if it still
                    // exists.
                    if (!IsDestroyed)
                    {
                        uiView.SetBlockerActive(false);
                        statusBar.ReverseSetToCastToBigScreenMode();
                    }
                    // The casting flag is cleared inside this call, using the screen index
                    // returned by the server. The uncast state is cleared only afterwards.
                    OnClearPresenterOfScreenIndexComplete(inData, inNeedToMoveToHmd);
                    isUncasting = false;
                }, (inStr) =>
                {
                    // On failure the casting flag is left set, so the window still counts as
                    // holding the screen.
                    if (!IsDestroyed)
                    {
                        uiView.SetBlockerActive(false);
                    }
                    isUncasting = false;
                }, inImmediately);
            }
            else
            {
                Debug.Log("[PDSContentWindowBaseController][UnCastToScreen] inScreenIndex : " + inScreenIndex + " is not casting, ignore it");
            }
        }

        public void ClearPresenterOfScreenIndex(int inScreenIndex, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb,
        CallbackDefs.StringDelegate inErrCb, bool isImmediately)
        {
            Debug.Log("[PDSContentWindowBaseController][ClearPresenterOfScreenIndex] Try to clear presenter of screen index : " + inScreenIndex);
            // Sends the same request as SaveMeAsPresenterToScreenIndex for the current file room,
            // except the presenter ID and name fields.
            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
            UpdateContentRoomPresenterDataScreens tempData = new UpdateContentRoomPresenterDataScreens();
            tempData.version = Version.GetFullVersion();
            tempData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            tempData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            tempData.presenterId = "";
            tempData.presenterName = "";
            tempData.screenIndex = inScreenIndex;
            tempHelper.SetContentRoomPresenterDataScreensRequest(tempData, inCb, inErrCb, isImmediately);
        }
        /// <summary>
        /// Broadcast PDS content window share state to big screen to others
        /// </summary>
        /// <param name="inData"></param>
        public virtual void OnClearPresenterOfScreenIndexComplete(PresenterAndWebViewOwnerData inData, bool inNeedToMoveBackToHmd = true)
        {
            Debug.Log("[PDSContentWindowBaseController][OnClearPresenterOfScreenIndexComplete]");
            // Null data leaves the casting flag set and sends no uncast message, because the
            // screen index comes from the data.
            if (null != inData)
            {
                SetIsCastingToBigScreen(inData.screenIndex, false);
                if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                {
                    VRMeetingMultiplayerManager.instance.SendUnCastPDSScreenWithScreenIndexMessage(inData.screenIndex);
                }
            }
            else
            {
                Debug.LogError("[PDSContentWindowBaseController][OnClearPresenterOfScreenIndexComplete] The return PrenseterAndWebViewOwnerData is null");
            }
            // Every step below touches this window's own UI, so all are skipped once the window is
            // destroyed.
            if (!IsDestroyed) // Double check
            {
                // The headset move and the 1x scale reset happen together only when asked.
                // QuickUnPublishAndUnCastToBigScreen asks for neither.
                if (inNeedToMoveBackToHmd)
                {
                    MoveToInFrontOfHmd();
                    statusBar.StatusBarView.SetCloseScaleMenuBtnEnable(true);
                    statusBar.StatusBarView.SetScaleRatioSelected(PDSStatusBarBaseView.UiScaleRatio.ONE);
                    Debug.Log("[PDSContentWindowBaseController][OnClearPresenterOfScreenIndexComplete] Set UI transform to HMD");
                }
                // Restores the unpublished state of the status bar and makes the window draggable
                // again. OnSaveMeAsPresenterToScreenIndexComplete disables dragging while casting.
                statusBar.OnUnPublishBtnClick(); // disable unpublish button
                statusBar.StatusBarView.OnUnPublishBtnClick();
                statusBar.SetEnableDrag(true);
                IsFocus = true;
                if (inNeedToMoveBackToHmd) statusBar.On1XBtnClick();
            }
        }

        public virtual void MoveToInFrontOfHmd()
        {
            Debug.Log("[PDSContentWindowBaseController][MoveToInFrontOfHmd][Enter]");
            // The scale is reset because a cast window takes the big screen slot's scale.
            transform.localScale = Vector3.one;
            Transform tempHmd = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            // Parenting to the head camera lets the offset below be given in head space: 0.1 below
            // and 0.65 in front of the view.
            transform.SetParent(tempHmd);

            transform.localPosition = new Vector3(0, -0.1f, 0.65f);
            // LookAt points the window's forward axis at the head, and the half turn about its own
            // up axis reverses that facing.
            transform.LookAt(tempHmd);
            transform.Rotate(Vector3.up, 180);
            // Detaching keeps the world pose. With no parent, local rotation equals world
            // rotation.
            transform.SetParent(null, true);
            // Zeroes the pitch and keeps yaw and roll, so the window stands upright even when the
            // user is looking up or down.
            transform.localRotation = Quaternion.Euler(0, transform.localRotation.eulerAngles.y, transform.localRotation.eulerAngles.z);
            Debug.Log("[PDSContentWindowBaseController][MoveToInFrontOfHmd][Leave]");
        }

        public void SaveMeAsPresenterToScreenIndex(int inScreenIndex, VrMeetingWebServiceHelper.AccessRoomPrenseterDataRequestCb inCb,
        CallbackDefs.StringDelegate inErrCb, bool isImmediately)
        {
            Debug.Log("[PDSContentWindowBaseController][SaveMeAsPresenterToScreenIndex] Try to save myself as presenter to screen index : " + inScreenIndex);
            // Raises the save-presenter event before the request is built and sent.
            CommonComponent.EventBus.TriggerEvent(new SavePresenterRequestEvent());
            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
            UpdateContentRoomPresenterDataScreens tempData = new UpdateContentRoomPresenterDataScreens();
            tempData.version = Version.GetFullVersion();
            tempData.roomId = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.roomId;
            tempData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            // The local user's profile ID and name are what mark this user as the presenter of the
            // screen.
            tempData.presenterId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            tempData.presenterName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            tempData.screenIndex = inScreenIndex;
            tempHelper.SetContentRoomPresenterDataScreensRequest(tempData, inCb, inErrCb, isImmediately);
        }
        protected bool isSupportRefresh;
        /// <summary>
        /// Broadcast PDS content window share state to big screen to others
        /// Trigger PDSContentWindowShareToBigScreenEvent
        /// Call PDSStatusBarBaseView.OnPublishBtnClick
        /// </summary>
        /// <param name="inData"></param>
        public virtual void OnSaveMeAsPresenterToScreenIndexComplete(PresenterAndWebViewOwnerData inData)
        {
            // Runs only after the server accepted this user as presenter. Peers are told through
            // the multiplayer message and other local windows through the event bus.
            Debug.Log("[PDSContentWindowBaseController][OnSaveMeAsPresenterToScreenIndexComplete] inData.screenIndex: " + inData.screenIndex);
            if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
            {
                VRMeetingMultiplayerManager.instance.SendCastPDSScreenWithScreenIndexMessage(inData.screenIndex, inData.isOccupiedByRoomCreator);
            }
            

            // Carries this window's instance ID. Other windows casting to the same screen reset
            // their flag and button, while this window ignores its own event.
            CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.PDS.UI.ContentWindow.PDSContentWindowShareToBigScreenWithIndexEvent(gameObject.GetInstanceID(), inData.screenIndex));

            // Without a slot transform the window stays where it is, and the status bar and
            // published data are still updated below.
            Transform tempTrans = VRMeetingPDSBigScreenManager.instance.GetBigScreenSlotTransform(inData.screenIndex);
            if (null != tempTrans)
            {
                transform.position = tempTrans.position;
                transform.localScale = tempTrans.localScale;
                transform.rotation = tempTrans.rotation;
                statusBar.StatusBarView.ReEnableOwnerName();
                Debug.Log("[PDSContentWindowBaseController][OnSaveMeAsPresenterToScreenIndexComplete] Set UI transform to big screen");
            }
            else
            {
                Debug.LogError("[PDSContentWindowBaseController][OnSaveMeAsPresenterToScreenIndexComplete] unable to find big screen of index : " + inData.screenIndex);
            }
            
            // Records the new transform into the published data after the move, so the saved
            // transform is the screen slot's.
            RecordTransformAndUpdateToPublishedContentWindowData();
            statusBar.OnPublishBtnClick(); // disable publish button
            statusBar.StatusBarView.OnPublishBtnClick(); // set unpublish button enable
            statusBar.SetEnableDrag(false); // can't drag window if this is sharing to big screen
            statusBar.ShowOpenTutorialCardBtn(false);
        }
        public virtual void OnSaveMeAsPresenterToScreenIndexFailed(string inErr)
        {
            Debug.LogError("[PDSContentWindowBaseController][OnSaveMeAsPresenterToScreenIndexFailed] Err : " + inErr);
        }
        #endregion

        /// <summary>
        /// Quick set the content window to un publish, the content window will start to be deleted immediately
        /// But UI will be closed right after this function call, but delete server data actions still on...
        /// 
        /// </summary>
        public virtual void QuickUnPublishAndUnCastToBigScreen()
        {
            Debug.Log("[PDSContentWindowBaseController][QuickUnPublishAndUnCastToBigScreen][Enter] IsPublished : " + IsPublished);
            // Each screen this window holds is uncast immediately and without moving back to the
            // headset, since the window is closing.
            if (null != isCastingToBigScreens)
            {
                for (int i = 0; i < isCastingToBigScreens.Length; i++)
                {
                    if (isCastingToBigScreens[i])
                    {
                        Debug.Log("[PDSContentWindowPicMenuController][QuickUnPublishAndUnCastToBigScreen] Uncast screen : " + i);
                        UnCastToScreen(i, null, null, true, false);
                    }
                }
            }
            if (IsPublished)
            {
                // IsPublished is cleared before the delete goes out, so later checks see the
                // window as unpublished at once. IsUnPublishing stays true until the server delete
                // answers with success or error, which also holds back pending casts.
                IsPublished = false;
                // Peers are told to delete the window, with a millisecond timestamp, before the
                // server request starts.
                VRMeetingMultiplayerManager.instance.SendDeleteContentWindowMessage(MyPublishedContentWindowData.guid, GetTimeStampInMiliSec());
                Debug.Log("[PDSContentWindowBaseController][QuickUnPublishAndUnCastToBigScreen] try to delete window : " + MyPublishedContentWindowData.guid + ", owner : " + MyPublishedContentWindowData.ownerId);
                IsUnPublishing = true;
                VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
                tempHelper.DeleteContentWindowDataRequest(MyPublishedContentWindowData, (inStr) =>
                {
                    Debug.Log("[PDSContentWindowBaseController][QuickUnPublishAndUnCastToBigScreen] inStr : " + inStr);
                    IsUnPublishing = false;
                }, (inErr) =>
                {
                    Debug.Log("[PDSContentWindowBaseController][QuickUnPublishAndUnCastToBigScreen] inErr : " + inErr);
                    IsUnPublishing = false;
                }, true);
            }
            Debug.Log("[PDSContentWindowBaseController][QuickUnPublishAndUnCastToBigScreen][Leave]");
        }



        private void OnPDSSelfWindowStartToCastToBigScreenEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSSelfWindowStartToCastToBigScreenEvent inEvent)
        {
            Debug.Log("[PDSContentWindowBaseController][OnPDSSelfWindowStartToCastToBigScreenEvent] Window : " + inEvent.gameObjId + ", screen index : " + inEvent.screenIndex);
            if (inEvent.gameObjId != this.gameObject.GetInstanceID())
            {
                Debug.Log("[PDSContentWindowBaseController][OnPDSSelfWindowStartToCastToBigScreenEvent] Not self, show loading");
                this.uiView.SetBlockerActive(true);
            }
        }
        private void OnPDSSelfWindowEndToCastToBigScreenEvent(VRMeeting.Events.PDS.UI.ContentWindow.PDSSelfWindowEndToCastToBigScreenEvent inEvent)
        {
            Debug.Log("[PDSContentWindowBaseController][OnPDSSelfWindowEndToCastToBigScreenEvent] Window : " + inEvent.gameObjId + ", screen index : " + inEvent.screenIndex);
            if (inEvent.gameObjId != this.gameObject.GetInstanceID())
            {
                Debug.Log("[PDSContentWindowBaseController][OnPDSSelfWindowStartToCastToBigScreenEvent] Not self, hide loading");
                this.uiView.SetBlockerActive(false);
            }
        }

        public override void UpdateRequesterDataToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log("[PDSContentWindowBaseController][UpdateRequesterDataToServer][Enter]");
            // The blocker covers the window for the whole request and is hidden after either
            // callback. On success, peers are asked to refresh published window data before the
            // caller's callback runs.
            uiView.SetBlockerActive(true);
            VrMeetingWebServiceHelper tempHelper = new VrMeetingWebServiceHelper();
            tempHelper.UpdateContentWindowDataRequest(myPublishedContentWindowData, (inStr) =>
            {
                Debug.Log("[PDSContentWindowBaseController][UpdateRequesterDataToServer] UpdateContentWindowDataRequest complete");
                VRMeetingMultiplayerManager.instance.SendPDSAskToRefreshPublishedContentWindowDataMessage();
                if (null != inCb)
                {
                    inCb(inStr);
                }
                uiView.SetBlockerActive(false);
            }, (inErr) =>
            {
                Debug.LogError("[PDSContentWindowBaseController][UpdateRequesterDataToServer] inErr : " + inErr);
                if (null != inErrCb)
                {
                    inErrCb(inErr);
                }
                uiView.SetBlockerActive(false);
            }, false);
            Debug.Log("[PDSContentWindowBaseController][UpdateRequesterDataToServer][Leave]");
        }

        /// <summary>
        /// Unix epoch in UTC, the base for the millisecond timestamps sent with delete messages.
        /// </summary>
        readonly protected System.DateTime edf = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since the Unix epoch, truncated toward zero. For example, 1.5 seconds past
        /// the epoch gives 1500.
        /// </summary>
        protected long GetTimeStampInMiliSec()
        {
            var elapsedTime = System.DateTime.UtcNow - edf;
            return (long)elapsedTime.TotalMilliseconds;
        }

		/// <summary>
		/// Read-only view of isSupportRefresh. This class never assigns it, so it reads false
		/// unless a derived window sets it.
		/// </summary>
		public bool IsSupportRefresh
        {
            get { return isSupportRefresh; }
        }

        /// <summary>
        /// Empty hook that derived windows can override to reload their content.
        /// </summary>
        public virtual void RefreshContentWindow()
        {

        }

    }
}
