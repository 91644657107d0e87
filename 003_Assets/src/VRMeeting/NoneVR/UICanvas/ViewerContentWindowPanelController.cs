/*
 * Drives the non-VR viewer's content-window panel. It mirrors the windows published through
 * VRMeetingPDSContentWindowNumManager as a list of item controllers, lets the user select one, and
 * switches between the browser, content and hint views. The base class Awake calls SetMenuView,
 * which resets the lists, builds items for windows that already exist and subscribes to EventBus
 * events; OnDestroy undoes those subscriptions. Selecting a window moves its objects onto the
 * "2DBigScreen" layer, and deselecting it restores the normal layers, so every change of selection
 * has to go through SetSelectItem. A second tab offers desktop-monitor sharing through a
 * multi-screen controller whose callbacks are wired in SetMenuView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using CommonComponent;
using SmartLocalization;

using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.Whiteboard;
using VRMeeting.Events.VirtualDesktop;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.UI;
using VRMeeting.Events.ObjectThumbnail;
using VRMeeting.PDS.VirtualDesktop;
using VRMeeting.PDS.UI.VirtualDesktop;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.PDSBigScreen;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.ObjectThumbnail;
using VRMeeting.Dialog;
using VRMeeting.Menu;
using VRMeeting.Events.HostControl;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Inherits Open, Close and the Awake hook order from MenuController; this class overrides
    /// SetMenuView to do its setup.
    /// </summary>
    public class ViewerContentWindowPanelController : MenuController
    {
        /// <summary>
        /// Set in SetMenuView by casting the base class view. SetPanelMode, ResetMyShareView and
        /// several handlers call it directly, so they expect that cast to have succeeded.
        /// </summary>
        private ViewerContentWindowPanelView panelView;

        /// <summary>
        /// Instantiated under contentWindowItemsRoot once for each non-flat published window. The
        /// clone must carry a ViewerContentWindowItemController, or AddNewContentWindowItem
        /// destroys it again.
        /// </summary>
        [SerializeField]
        private GameObject contentWindowItemPrefab;

        [SerializeField]
        private GameObject virtualDesktopItemPrefab;

        /// <summary>
        /// Roots of the browser, content and hint views. SetViewMode activates the one matching the
        /// new mode and deactivates the others; ViewMode.None hides all three.
        /// </summary>
        [SerializeField]
        private GameObject browserViewRootObject;

        [SerializeField]
        private GameObject contentViewRootObject;

        [SerializeField]
        private GameObject hintViewRootObject;

        /// <summary>
        /// Its active state is flipped by ShowOrHideMwc2025QrCodeUi.
        /// </summary>
        [SerializeField]
        private GameObject mwc2025QrCodeUiObject;

        /// <summary>
        /// Parent of the View All item list. UpdatePanelItemList shows it only while
        /// currentPanelMode is ViewAll.
        /// </summary>
        [SerializeField]
        private GameObject contentWindowItemsRoot;

        /// <summary>
        /// Parent of the My Shared list, shown only while currentPanelMode is OpenMyShared.
        /// </summary>
        [SerializeField]
        private GameObject myShareItemsRoot;

        /// <summary>
        /// Tab toggles. Runtime listeners are attached to them only when isSupportToggleTab is
        /// true, and OnToggleValueChanged tells the two apart by instance id.
        /// </summary>
        [SerializeField]
        private Toggle openMySharedToggle;

        [SerializeField]
        private Toggle viewAllToggle;

        /// <summary>
        /// Builds and removes the per-monitor share buttons. SetMenuView assigns its change, open
        /// and close callbacks to this controller's handlers.
        /// </summary>
        [SerializeField]
        private PDSDesktopViewerMultiScreenViewerModeController pdsDesktopViewerMltScrnCtrl;

        /// <summary>
        /// Holds one entry per non-flat published window, in the order the entries were added. The
        /// arrow buttons cycle through it by index, and FindItemById searches it linearly by
        /// ItemId.
        /// </summary>
        private List<ViewerContentWindowItemController> contentWindowItemList = new List<ViewerContentWindowItemController>();

        /// <summary>
        /// Cleared in SetMenuView; its count is exposed through MyShareItemList.
        /// </summary>
        private List<ViewerMyShareItemController> myShareItemList = new List<ViewerMyShareItemController>();

        private PanelMode currentPanelMode;

        /// <summary>
        /// Reused by every GetCastingPresenterIds call. It is cleared at the start of each call,
        /// and the result is copied out with ToArray, so callers never hold this list.
        /// </summary>
        private List<string> tempCastingPresenterIds = new List<string>();

        /// <summary>
        /// A cached 0.1 second wait, used as the polling interval in
        /// DelayUpdatePdsVirtualDesktopObjects.
        /// </summary>
        private WaitForSeconds checkVirtualDesktopInterval = new WaitForSeconds(0.1f);

        /// <summary>
        /// Records whether the whiteboard line handlers are registered, so ListenWhiteBoardEvent
        /// subscribes or unsubscribes only when the requested state actually changes.
        /// </summary>
        private bool isWhiteBoardEventListening = false;

        /// <summary>
        /// Monitor picked for sharing, or -1 for none. OnViewerModePublishVirtualDesktopWinEvent
        /// sets it, ResetMyShareView clears it, and OnBrowserViewShareButtonClick refuses to share
        /// while it is -1.
        /// </summary>
        private int currentSelectShareMonitorId = -1;

        /// <summary>
        /// Read by isUnsharing and by UpdateMyShareMonitorItemStatus. The latter treats the first
        /// value as the monitor currently being shared.
        /// </summary>
        private Dictionary<string, int> sharingMonitorDict = new Dictionary<string, int>();

        /// <summary>
        /// Pending open and close actions keyed by window guid. HandleContentWindowActionQueue
        /// drains them into contentWindowNotifyDict.
        /// </summary>
        private Queue<ContentWindowAction> contentWindowOpenCloseQueue = new Queue<ContentWindowAction>();

        /// <summary>
        /// Maps a window guid to whether its "new shared content" dialog has been handled. False
        /// means it still waits to be shown; true means the dialog was answered or skipped.
        /// </summary>
        private Dictionary<string, bool> contentWindowNotifyDict = new Dictionary<string, bool>();

        /// <summary>
        /// Receives the camera pivot of the newly selected window, or null when the selection is
        /// cleared or the window has no pivot.
        /// </summary>
        public Action<GameObject> selectedItemCallback;

        /// <summary>
        /// Receives the x component of the selected window's lossyScale whenever that window's
        /// scale or info changes.
        /// </summary>
        public Action<float> scaleItemCallback;

        /// <summary>
        /// Receives the new item count after each add, remove or clear.
        /// </summary>
        public Action<int> itemsCountCallback;

        public Action<string> minimizeCallback;

        /// <summary>
        /// Receives a monitor id and true when the user starts sharing a desktop monitor.
        /// </summary>
        public Action<int, bool> shareVirtualDesktopCallback;

        private const float tryToShareTimeOut = 30f;

        /// <summary>
        /// Number of seconds after startUnshareTime during which isUnsharing keeps reporting true.
        /// </summary>
        private const float tryToUnShareTimeOut = 10f;

        /// <summary>
        /// The Time.time value at which an unshare was started; 0 means no unshare is pending.
        /// </summary>
        private float startUnshareTime = 0f;

        /// <summary>
        /// Chooses between the tab root and the plain title in SetMenuView and gates all three
        /// toggle-listener methods. While it is false, tabs change only through
        /// SwitchToViewAllShareMode and SwitchToViewMySharedMode.
        /// </summary>
        private bool isSupportToggleTab = false;

        /// <summary>
        /// Set from the host-list response. It lets this user unshare windows owned by others and
        /// shows their unshare buttons.
        /// </summary>
        private bool isCurrentRoomOwner = false;

        /// <summary>
        /// Time of the last refresh-button check. 0 turns the periodic check in
        /// HandlePdsContentWindowRefreshButtonStatus off; HandleMinimizeButtonVisible sets it when
        /// a refreshable window is selected.
        /// </summary>
        private float checkPdsWindowRefreshTimer = 0f;

        private float checkPdsWindowRefreshPeriod = 1f;

        private ViewMode currentViewMode;

        /// <summary>
        /// An empty string means nothing is selected. SelectItem looks this id up again on every
        /// access, so once the item is removed from the list, SelectItem returns null.
        /// </summary>
        private string selectedItemId = "";

        private enum PanelMode
        {
            OpenMyShared = 0,
            ViewAll = 1,
        }

        private enum ViewMode
        {
            None = 0,
            Browser = 1,
            Content = 2,
            Hint = 3,
        }

        public int ContentWindowItemsCount
        {
            get { return contentWindowItemList.Count; }
        }

        public int MyShareItemList
        {
            get { return myShareItemList.Count; }
        }

        /// <summary>
        /// True only while a sharing-monitor entry exists, an unshare start time is set, and no
        /// more than tryToUnShareTimeOut has passed. For example, with the start at Time.time 100,
        /// it reads true at 109 and false at 111. Setting it to true stamps the current time;
        /// setting it to false resets the stamp to 0.
        /// </summary>
        private bool isUnsharing
        {
            get
            {
                if(sharingMonitorDict.Count == 0) { return false; }
                if(startUnshareTime <= 0f) { return false; }
                if(Time.time > startUnshareTime + tryToUnShareTimeOut) { return false; }
                return true;
            }
            set
            {
                if(value)
                {
                    startUnshareTime = Time.time;
                }
                else
                {
                    startUnshareTime = 0f;
                }
            }
        }

        /// <summary>
        /// One queued open or close notice for a published window, identified by its guid.
        /// </summary>
        private class ContentWindowAction
        {
            public string guid = null;
            public bool isOpen = false;

            public ContentWindowAction(string guid, bool isOpen)
            {
                this.guid = guid;
                this.isOpen = isOpen;
            }
        }

        public string SelectedItemId
        {
            get { return selectedItemId; }
        }

        /// <summary>
        /// Resolved through FindItemById on every access instead of being cached, so it never
        /// returns an item that was removed from the list.
        /// </summary>
        ViewerContentWindowItemController SelectItem
        {
            get { return FindItemById(selectedItemId); }
        }

        /// <summary>
        /// True for the Browser and Hint modes as well as Content; only ViewMode.None counts as
        /// hidden.
        /// </summary>
        public bool IsContentViewUiVisible
        {
            get { return currentViewMode != ViewMode.None; }
        }

        public GameObject SelectedContentWindowGameObject
        {
            get
            {
                ViewerContentWindowItemController item = SelectItem;
                if (item != null && item.ContentWindowUiController != null)
                {
                    return item.ContentWindowUiController.gameObject;
                }

                return null;
            }
        }

        /// <summary>
        /// Returns null unless the selected item has both a content window and a viewer-mode camera
        /// pivot.
        /// </summary>
        public GameObject SelectedContentWindowAnchor
        {
            get
            {
                ViewerContentWindowItemController item = SelectItem;
                if (item != null && item.ContentWindowUiController != null
                    && item.ContentWindowUiController.GetViewerModeCamPivot() != null)
                {
                    return item.ContentWindowUiController.GetViewerModeCamPivot().gameObject;
                }

                return null;
            }
        }

        /// <summary>
        /// Walks up from the curved background to its parent Canvas. It needs a pivot and a
        /// background; otherwise it returns null, and CustomizeContentWindowCanvas then does
        /// nothing.
        /// </summary>
        Canvas SelectedContentWindowCavnas
        {
            get
            {
                ViewerContentWindowItemController item = SelectItem;
                if (item != null && item.ContentWindowUiController != null
                    && item.ContentWindowUiController.GetViewerModeCamPivot() != null
                    && item.ContentWindowUiController.GetCurvedBgGameObject() != null)
                {
                    return item.ContentWindowUiController.GetCurvedBgGameObject().GetComponentInParent<Canvas>();
                }

                return null;
            }
        }

        /// <summary>
        /// Depends on the pivot as well as the background, so a window without a pivot gets no
        /// mesh-layer change.
        /// </summary>
        GameObject SelectedContentWindowBG
        {
            get
            {
                ViewerContentWindowItemController item = SelectItem;
                if (item != null && item.ContentWindowUiController != null
                    && item.ContentWindowUiController.GetViewerModeCamPivot() != null)
                {
                    return item.ContentWindowUiController.GetCurvedBgGameObject();
                }

                return null;
            }
        }

        /// <summary>
        /// Write-only. When the selected window has no pivot, the value is dropped.
        /// </summary>
        private bool SelectedContentWindowFocusFrameVisible
        {
            set
            {
                ViewerContentWindowItemController item = SelectItem;
                if (item != null && item.ContentWindowUiController != null
                    && item.ContentWindowUiController.GetViewerModeCamPivot() != null)
                {
                    item.ContentWindowUiController.ShowFocusFrame(value);
                }
            }
        }

        #region MonoBehaviour       

        private void OnEnable()
        {

        }

        #endregion MonoBehaviour

        #region MenuController Interface

        protected override void CreateMenuModel()
        {

        }

        /// <summary>
        /// Runs from the base Awake once the view has been found. It configures the tab or the
        /// title, hooks up the monitor callbacks, clears all per-session state, builds items for
        /// windows that were published earlier, and only then subscribes to events. Everything
        /// after the null check uses panelView, which is why the method returns early when the cast
        /// fails.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            panelView = view as ViewerContentWindowPanelView;
            if (panelView == null)
            {
                Debug.LogError("[ViewerContentWindowPanelController::SetMenuView] View is null.");
                return;
            }

            panelView.SetBrowserViewTabRootVisible(isSupportToggleTab);
            panelView.SetBrowserViewTitleVisible(!isSupportToggleTab);
            panelView.SetContentViewUnshareButtonVisible(false);

            if(pdsDesktopViewerMltScrnCtrl != null)
            {
                pdsDesktopViewerMltScrnCtrl.monitorsChangeCallback = OnVirtualDesktopMonitorChangeCallback;
                pdsDesktopViewerMltScrnCtrl.monitorOpenCallback = OnVirtualDesktopMonitorOpenCallback;
                pdsDesktopViewerMltScrnCtrl.monitorCloseCallback = OnVirtualDesktopMonitorCloseCallback;
            }

            contentWindowItemList.Clear();
            myShareItemList.Clear();
            // Reports 0 right away, because the list has just been cleared;
            // UpdateContentWindowItemList below then reports each addition.
            itemsCountCallback?.Invoke(ContentWindowItemsCount);
            sharingMonitorDict.Clear();

            contentWindowOpenCloseQueue.Clear();
            contentWindowNotifyDict.Clear();

            ResetMyShareView();
            InitPanelData();
            // Catches up with windows published before this panel existed. Items that already
            // exist only get their thumbnail refreshed, and flat windows are skipped.
            UpdateContentWindowItemList();

            // Each StartListeningEvent here has a matching StopListeningEvent in OnDestroy. A
            // handler added here needs its removal added there too.
            EventBus.StartListeningEvent<PDSCreatePublishedWindowEvent>(OnPDSCreatePublishedWindowEvent);
            EventBus.StartListeningEvent<PDSCreatePublishedWindowFromOtherEvent>(OnPDSCreatePublishedWindowFromOtherEvent);
            EventBus.StartListeningEvent<PDSDestroyPublishedWindowEvent>(OnPDSDestroyPublishedWindowEvent);

            EventBus.StartListeningEvent<PDSOtherUserChangeUiScaleEvent>(OnPDSOtherUserChangeUiScaleEvent);
            EventBus.StartListeningEvent<ViewerModePublishVirtualDesktopWinEvent>(OnViewerModePublishVirtualDesktopWinEvent);
            EventBus.StartListeningEvent<PDSInformViewerModeContentWindowPublishFailedEvent>(OnPDSInformViewerModeContentWindowPublishFailedEvent);
            EventBus.StartListeningEvent<PDSCloseVirtualDesktopWindowEvent>(OnPDSCloseVirutalDesktopWindowEvent);
            EventBus.StartListeningEvent<PDSContentWindowUpdateFlatEvent>(OnPDSContentWindowUpdateFlatEvent);

            EventBus.StartListeningEvent<ViewerModeSetContentViewEvent>(OnViewerModeSetContentViewEvent);
            EventBus.StartListeningEvent<VfbHostControlResponseHostListEvent>(OnVfbHostControlResponseHostListEvent);
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<PDSCreatePublishedWindowEvent>(OnPDSCreatePublishedWindowEvent);
            EventBus.StopListeningEvent<PDSCreatePublishedWindowFromOtherEvent>(OnPDSCreatePublishedWindowFromOtherEvent);
            EventBus.StopListeningEvent<PDSDestroyPublishedWindowEvent>(OnPDSDestroyPublishedWindowEvent);

            EventBus.StopListeningEvent<PDSOtherUserChangeUiScaleEvent>(OnPDSOtherUserChangeUiScaleEvent);
            EventBus.StopListeningEvent<ViewerModePublishVirtualDesktopWinEvent>(OnViewerModePublishVirtualDesktopWinEvent);
            EventBus.StopListeningEvent<PDSInformViewerModeContentWindowPublishFailedEvent>(OnPDSInformViewerModeContentWindowPublishFailedEvent);
            EventBus.StopListeningEvent<PDSCloseVirtualDesktopWindowEvent>(OnPDSCloseVirutalDesktopWindowEvent);
            EventBus.StopListeningEvent<PDSContentWindowUpdateFlatEvent>(OnPDSContentWindowUpdateFlatEvent);

            EventBus.StopListeningEvent<ViewerModeSetContentViewEvent>(OnViewerModeSetContentViewEvent);
            EventBus.StopListeningEvent<VfbHostControlResponseHostListEvent>(OnVfbHostControlResponseHostListEvent);

            // Also removes the whiteboard line handlers if the content view was open at the time
            // of destruction.
            ListenWhiteBoardEvent(false);
        }

        #endregion MenuController Interface

        #region Toggle Function
        /// <summary>
        /// No toggle listener is attached yet at this point, so setting isOn fires nothing of ours.
        /// The direct SetPanelMode call is what applies the ViewAll layout and attaches the
        /// listener for the other tab.
        /// </summary>
        private void InitPanelData()
        {
            if (panelView != null)
            {
                currentPanelMode = PanelMode.ViewAll;
                SetToggleOnOff(openMySharedToggle, currentPanelMode == PanelMode.OpenMyShared);
                SetToggleOnOff(viewAllToggle, currentPanelMode == PanelMode.ViewAll);
                SetPanelMode(PanelMode.ViewAll); //Avoid not trigger toggle event, manual set to default.
            }
            else
            {
                Debug.LogWarning("[ViewerContentWindowPanelController::InitPanelData] Can't find view.");
            }
        }

        /// <summary>
        /// Attaches a listener only to the tab that is not active and strips listeners from the
        /// active one. Turning the inactive toggle on therefore reaches OnToggleValueChanged, while
        /// changes to the active toggle are ignored. After that it updates the title, hints, list
        /// roots and the two status icons for the new mode.
        /// </summary>
        private void SetPanelMode(PanelMode panelMode)
        {
            Debug.Log("[ViewerContentWindowPanelController::SetPanelMode] panel mode:" + panelMode.ToString());
            currentPanelMode = panelMode;

            if (panelMode == PanelMode.OpenMyShared)
            {
                // In OpenMyShared mode the ViewAll toggle is the one watched for a switch back.
                ListenToggleEvent(PanelMode.ViewAll);
                StopListenToggleEvent(PanelMode.OpenMyShared);
            }
            else
            {
                ListenToggleEvent(PanelMode.OpenMyShared);
                StopListenToggleEvent(PanelMode.ViewAll);
            }

            panelView.UpdatePanelModeTitle(panelMode == PanelMode.ViewAll);
            panelView.SetBrwoseViewAllFileHintVisible(panelMode == PanelMode.ViewAll);
            panelView.SetBrwoseViewShareErrorMessageVisible(panelMode != PanelMode.ViewAll);
            panelView.SetBrowseViewShareDeviceAudioToggleRootVisible(panelMode == PanelMode.OpenMyShared);

            UpdatePanelItemList();
            UpdateNoContentSharingIconVisible();
            UpdateNoPermissionIconVisible();
        }

        /// <summary>
        /// Returns when tabs are unsupported or either toggle is missing. Each call adds a new
        /// delegate that passes the toggle to OnToggleValueChanged.
        /// </summary>
        private void ListenToggleEvent(PanelMode panelMode)
        {
            if (!isSupportToggleTab)
            {
                return;
            }

            if (openMySharedToggle == null || viewAllToggle == null)
            {
                return;
            }

            if (panelMode == PanelMode.OpenMyShared)
            {
                openMySharedToggle.onValueChanged.AddListener(
                    delegate
                    {
                        OnToggleValueChanged(openMySharedToggle);
                    });
            }
            else if (panelMode == PanelMode.ViewAll)
            {
                viewAllToggle.onValueChanged.AddListener(
                    delegate
                    {
                        OnToggleValueChanged(viewAllToggle);
                    });
            }
        }

        /// <summary>
        /// RemoveAllListeners clears every runtime listener on that toggle, including ones added by
        /// other code; listeners set up in the Inspector remain.
        /// </summary>
        private void StopListenToggleEvent(PanelMode panelMode)
        {
            if (!isSupportToggleTab)
            {
                return;
            }

            if (openMySharedToggle == null || viewAllToggle == null)
            {
                return;
            }

            if (panelMode == PanelMode.OpenMyShared)
            {
                openMySharedToggle.onValueChanged.RemoveAllListeners();
            }
            else if (panelMode == PanelMode.ViewAll)
            {
                viewAllToggle.onValueChanged.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Reached only for the inactive tab's toggle, because SetPanelMode removes the active
        /// tab's listener. Switching to My Shared clears the chosen monitor and builds the monitor
        /// buttons. Switching to View All hides the share controls and removes those buttons.
        /// </summary>
        private void OnToggleValueChanged(Toggle changeToggle)
        {
            if (!isSupportToggleTab)
            {
                return;
            }

            if (openMySharedToggle == null || viewAllToggle == null)
            {
                return;
            }

            if (changeToggle.GetInstanceID() == openMySharedToggle.GetInstanceID())
            {
                Debug.Log("[ViewerContentWindowPanelController::OnToggleValueChanged] openMySharedToggle change");
                SetPanelMode(PanelMode.OpenMyShared);
                ResetMyShareView();
                CreateDesktopViewerMultiScreen();
            }
            else if (changeToggle.GetInstanceID() == viewAllToggle.GetInstanceID())
            {
                Debug.Log("[ViewerContentWindowPanelController::OnToggleValueChanged] viewAllToggle change");
                SetPanelMode(PanelMode.ViewAll);
                panelView.SetBrowserViewShareButtonVisible(false);
                panelView.SetBrowserViewUnShareButtonVisible(false);
                panelView.SetBrowseViewShareLoadingIconVisible(false);
                DestroyDesktopViewerMultiScreen();
            }
            else
            {
                Debug.LogError("[ViewerContentWindowPanelController::ToggleValueChanged] Unexpect toggle");
            }
        }
        #endregion Toggle Function

        #region Get Information
        /// <summary>
        /// Linear search that skips null entries and returns the first item with a matching ItemId,
        /// or null when none matches.
        /// </summary>
        private ViewerContentWindowItemController FindItemById(string id)
        {
            for (int i = 0; i < contentWindowItemList.Count; i++)
            {
                ViewerContentWindowItemController item = contentWindowItemList[i];
                if (item != null && item.ItemId == id)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the owner ids of items currently on a big screen. An owner with several casting
        /// windows appears once per window, and when nothing is casting the method returns null,
        /// not an empty array.
        /// </summary>
        public string[] GetCastingPresenterIds()
        {
            tempCastingPresenterIds.Clear();
            for (int i = 0; i < contentWindowItemList.Count; i++)
            {
                ViewerContentWindowItemController item = contentWindowItemList[i];
                if (item != null && item.ItemCasting)
                {
                    tempCastingPresenterIds.Add(item.ItemOwnerId);
                }
            }

            if (tempCastingPresenterIds.Count <= 0)
            {
                return null;
            }

            return tempCastingPresenterIds.ToArray();
        }
        #endregion

        #region Button Function
        /// <summary>
        /// The only per-frame work is the throttled refresh-button check, which returns at once
        /// unless the content view is open and its timer is set.
        /// </summary>
        private void Update()
        {
            HandlePdsContentWindowRefreshButtonStatus();
        }

        /// <summary>
        /// Moves to the next item and wraps around at the end. With three items, index 2 becomes 0.
        /// When WrapSetSelectItemLogic reports that a 360 window was sent to the sphere, the panel
        /// closes instead of staying open.
        /// </summary>
        public void OnRightArrowButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController::OnRightArrowButtonClick]");

            ViewerContentWindowItemController item = SelectItem;
            if (item == null)
            {
                Debug.LogError("[ViewerContentWindowPanelController::OnRightArrowButtonClick] Unexpected case. Target item is null.");
                return;
            }

            int curIndex = contentWindowItemList.IndexOf(item);
            int totalCount = contentWindowItemList.Count;
            // For example, curIndex 1 with totalCount 3 gives 2, and curIndex 2 gives 0.
            int newIndex = (curIndex + 1) >= totalCount ? 0 : curIndex + 1;

            if (WrapSetSelectItemLogic(contentWindowItemList[newIndex].ItemId))
            {
                SetViewMode(ViewMode.None);
            }
        }

        /// <summary>
        /// Mirror of the right arrow: index 0 wraps to the last item, so with three items 0 becomes
        /// 2.
        /// </summary>
        public void OnLeftArrowButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController::OnLeftArrowButtonClick]");

            ViewerContentWindowItemController item = SelectItem;
            if (item == null)
            {
                Debug.LogError("[ViewerContentWindowPanelController::OnLeftArrowButtonClick] Unexpected case. Target item is null.");
                return;
            }

            int curIndex = contentWindowItemList.IndexOf(item);
            int totalCount = contentWindowItemList.Count;
            int newIndex = (curIndex - 1) < 0 ? totalCount - 1 : curIndex - 1;

            if (WrapSetSelectItemLogic(contentWindowItemList[newIndex].ItemId))
            {
                SetViewMode(ViewMode.None);
            }
        }

        /// <summary>
        /// Clears the selection first, which puts the old window back on its default layers, and
        /// then hides every view.
        /// </summary>
        public void OnCloseButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController::OnCloseButtonClick]");
            ResetSelectedItem();
            SetViewMode(ViewMode.None);
        }

        /// <summary>
        /// Hides the views and puts the window back on its normal layers, but keeps selectedItemId.
        /// minimizeCallback gets that id, so ResumeContentWindowView can later reopen the same
        /// window.
        /// </summary>
        public void OnMinimizeButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController::OnMinimizeButtonClick]");
            SetViewMode(ViewMode.None);
            CustomizeContentWindowForViewerMode(true);
            minimizeCallback?.Invoke(selectedItemId);
        }

        public void OnUnshareButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController::OnUnshareButtonClick]");
            UnShareMyShareItem(selectedItemId);
        }

        public void StopShareTargetItem(string itemId)
        {
            Debug.Log("[ViewerContentWindowPanelController::StopShareTargetItem] itemId:" + itemId);
            UnShareMyShareItem(itemId);
        }

        /// <summary>
        /// Allowed only for the window's owner or the room owner. It marks the unshare start time
        /// and triggers the window's own status-bar close button instead of removing the item
        /// directly. The item is then removed through the destroy event, if one arrives.
        /// </summary>
        private void UnShareMyShareItem(string itemId)
        {
            ViewerContentWindowItemController item = FindItemById(itemId);
            if (item == null)
            {
                Debug.Log("[ViewerContentWindowPanelController::UnShareMyShareItem] Can't find target item:" + itemId);
                return;
            }
            Debug.Log("[ViewerContentWindowPanelController::UnShareMyShareItem] Try to unshare item:" + itemId);

            if (item.ItemOwnerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                || isCurrentRoomOwner)
            {
                if (item.ContentWindowUiController != null)
                {
                    isUnsharing = true;
                    item.ContentWindowUiController.StatusBar.OnCloseBtnClick();
                }
                else
                {
                    Debug.LogError("[ViewerContentWindowPanelController::UnShareMyShareItem] Can't find content window.");
                }
            }
            else
            {
                Debug.Log("[ViewerContentWindowPanelController::UnShareMyShareItem] Item owner not me:");
            }
        }

        /// <summary>
        /// Refreshes only PDSContentWindowBaseController windows that report IsSupportRefresh; any
        /// other case is logged as an error.
        /// </summary>
        public void OnRefreshContentWindowButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController::OnRefreshContentWindowButtonClick]");

            ViewerContentWindowItemController item = SelectItem;
            if (item != null && item.ContentWindowUiController != null)
            {
                PDSContentWindowBaseController contentWindow = item.ContentWindowUiController as PDSContentWindowBaseController;
                if (contentWindow != null && contentWindow.IsSupportRefresh)
                {
                    contentWindow.RefreshContentWindow();
                }
                else
                {
                    Debug.LogError("[ViewerContentWindowPanelController::OnRefreshContentWindowButtonClick] Unexpect case. This window doesn't support refresh.");
                }
            }
            else
            {
                Debug.LogError("[ViewerContentWindowPanelController::OnRefreshContentWindowButtonClick] Unexpect case. Item is null.");
            }
        }
        #endregion BUtton Function

        #region Menu Callback
        /// <summary>
        /// Used to bring back a window that was minimized. An unknown id is only logged.
        /// </summary>
        public void ResumeContentWindowView(string targetItemId)
        {
            Debug.Log("[ViewerContentWindowPanelController::ResumeContentWindowView] id:" + targetItemId);
            SwtichToContentWindowViewById(targetItemId);
        }

        /// <summary>
        /// Reads the guid stored as the dialog's goal argument. If that argument is not a string,
        /// id stays empty, and neither the switch nor the dictionary update happens. On confirm it
        /// opens that window. Confirm or cancel, the guid is marked as handled so
        /// HandleContentWindowNotifyLitst will not ask again, and then the dialog is closed.
        /// </summary>
        public void HandleCommonDialogNotifyButtonCallback(bool isConfirm, CommonMessageDlgCanvasController commonDialog)
        {
            Debug.Log("[ViewerContentWindowPanelController::HandleCommonDialogNotifyButtonCallback] isConfirm:" + isConfirm);

            if (commonDialog == null)
            {
                return;
            }

            string id = "";
            if (commonDialog.GetGoalArgus(commonDialog.DialogGoal).GetType() == typeof(string))
            {
                id = commonDialog.GetGoalArgus(commonDialog.DialogGoal) as string;
            }

            if (isConfirm && !string.IsNullOrEmpty(id))
            {
                SwtichToContentWindowViewById(id);
            }

            if (contentWindowNotifyDict != null && contentWindowNotifyDict.ContainsKey(id))
            {
                contentWindowNotifyDict[id] = true;
            }

            EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(commonDialog.DialogGoal));
        }

        /// <summary>
        /// The if relies on UnityEngine.Object's bool conversion, which is false for null or
        /// destroyed items. The content view is shown first and the item selected after, so the
        /// titles are filled in the visible view.
        /// </summary>
        private void SwtichToContentWindowViewById(string targetItemId)
        {
            if (FindItemById(targetItemId))
            {
                SetViewMode(ViewMode.Content);
                SetSelectItem(targetItemId);
            }
            else
            {
                Debug.Log("[ViewerContentWindowPanelController::SwtichToContentWindowViewById] Can't find target content window. id:" + targetItemId);
            }
        }
        #endregion Menu Callback

        /// <summary>
        /// Leaving the browser view for None while on the My Shared tab removes the monitor
        /// buttons. The three roots are then switched to match the new mode, and
        /// panelView.OnLanguageChange re-applies the localized texts.
        /// </summary>
        private void SetViewMode(ViewMode newMode)
        {
            Debug.Log("[ViewerContentWindowPanelController::SetViewMode] mode:" + newMode.ToString());

            if (currentViewMode == ViewMode.Browser && newMode == ViewMode.None && currentPanelMode == PanelMode.OpenMyShared)
            {
                DestroyDesktopViewerMultiScreen();
            }

            currentViewMode = newMode;
            SetGameObjectActive(browserViewRootObject, newMode == ViewMode.Browser);
            SetGameObjectActive(contentViewRootObject, newMode == ViewMode.Content);
            SetGameObjectActive(hintViewRootObject, newMode == ViewMode.Hint);

            // Enable/Disable highlight event on 2DMenu side only when content view mode shows
            ListenWhiteBoardEvent(newMode == ViewMode.Content);

            if (panelView != null)
            {
                panelView.OnLanguageChange();
            }
        }

        /// <summary>
        /// Returns true only when an Open360 request for a published mov or pic window was sent to
        /// the 360 sphere and the selection was cleared; callers then close the panel instead of
        /// opening the content view. An empty id clears the selection and returns false. An unknown
        /// id is logged, returns false and leaves the selection unchanged.
        /// </summary>
        private bool WrapSetSelectItemLogic(string id, ContentItemCallbackEnum cbEnum = ContentItemCallbackEnum.General)
        {
            if (string.IsNullOrEmpty(id))
            {
                ResetSelectedItem();
            }
            else
            {
                ViewerContentWindowItemController item = FindItemById(id);
                if (item != null)
                {
                    // The mov and pic branches differ only in the controller type and the sphere
                    // call. Any other type, or a request that is not Open360, simply selects the
                    // item.
                    if (item.ItemType == "mov")
                    {
                        if (cbEnum == ContentItemCallbackEnum.Open360)
                        {
                            Dictionary<string, PDSUiStackObj> windowList = VRMeetingPDSContentWindowNumManager.Instance.GetPublishedUis();
                            if (windowList.ContainsKey(id) && windowList[id] != null && windowList[id].MyPublishedContentWindowData != null)
                            {
                                Debug.Log("[ViewerContentWindowPanelController::WrapSetSelectItemLogic] Reset select item, due to it's mov in 360.");
                                PDSContentWindowMovMenuController temp = windowList[id] as PDSContentWindowMovMenuController;
                                if (temp != null)
                                {
                                    temp.On360ModeClick();
                                }
                                ResetSelectedItem();
                                return true;
                            }
                        }
                        SetSelectItem(id);
                    }
                    else if (item.ItemType == "pic")
                    {
                        if (cbEnum == ContentItemCallbackEnum.Open360)
                        {
                            Dictionary<string, PDSUiStackObj> windowList = VRMeetingPDSContentWindowNumManager.Instance.GetPublishedUis();
                            if (windowList.ContainsKey(id) && windowList[id] != null && windowList[id].MyPublishedContentWindowData != null)
                            {
                                Debug.Log("[ViewerContentWindowPanelController::WrapSetSelectItemLogic] Reset select item, due to it's image in 360.");
                                PDSContentWindowPicMenuController temp = windowList[id] as PDSContentWindowPicMenuController;
                                if (temp != null)
                                {
                                    temp.ShowImageOnSphere();
                                }
                                ResetSelectedItem();
                                return true;
                            }
                        }
                        SetSelectItem(id);
                    }
                    else
                    {
                        SetSelectItem(id);
                    }
                }
                else
                {
                    Debug.Log("[ViewerContentWindowPanelController::WrapSetSelectItemLogic] Can't find target object.");
                }
            }

            return false;
        }
        #region Content View Function
        /// <summary>
        /// First restores the previously selected window to its default layers, because
        /// CustomizeContentWindowForViewerMode reads selectedItemId before it changes. It then
        /// switches the id, reports the new pivot, fills in the titles, and moves the new window to
        /// big-screen display. For example, going from A to B puts A back on UI layers and B onto
        /// 2DBigScreen. An empty id only does the restore.
        /// </summary>
        private void SetSelectItem(string id)
        {
            Debug.Log("[ViewerContentWindowPanelController::SetSelectItem] Id:" + id);
            CustomizeContentWindowForViewerMode(true);
            selectedItemId = id;
            selectedItemCallback?.Invoke(SelectedContentWindowAnchor);

            ViewerContentWindowItemController item = SelectItem;
            if (item != null)
            {
                string userName;
                if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    == item.ItemOwnerId)
                {
                    // The owner name gets the localized suffix only when the item belongs to the
                    // local user.
                    userName = item.ItemOwner + " (" + SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Suffix_Me") + ")";
                }
                else
                {
                    userName = item.ItemOwner;
                }
                string title = item.GetViewerCustomizeItemDescription();

                panelView.SetContentViewTitle(title);
                panelView.SetContentViewSubTitle(userName);
            }

            // item == null gives isDefault true, but the customize method returns early for a null
            // item anyway, so a cleared selection leaves no layer change behind.
            CustomizeContentWindowForViewerMode(item == null);
            HandleMinimizeButtonVisible();
        }

        /// <summary>
        /// The empty id restores the old window, sends null to selectedItemCallback, and hides the
        /// minimize and refresh buttons.
        /// </summary>
        private void ResetSelectedItem()
        {
            SetSelectItem("");
        }
        #endregion Content View Function

        /// <summary>
        /// Opening the panel always shows the browser view, asks for the current host list
        /// (answered in OnVfbHostControlResponseHostListEvent), moves the toggle to View All, and
        /// adds items for any windows still missing.
        /// </summary>
        public void SetPanelActive(bool value)
        {
            ViewMode newMode = value ? ViewMode.Browser : ViewMode.None;
            SetViewMode(newMode);

            if (newMode == ViewMode.Browser)
            {
                // open the setting's browser page, request the updated status of the hosts
                EventBus.TriggerEvent(new VfbHostControlRequestHostListEvent());

                // set to ViewAll mode, when open the 2D menu
                SetToggleOnOff(viewAllToggle, true);
                UpdateContentWindowItemList();
            }
        }

        public void SwitchToViewAllShareMode()
        {
            Debug.Log("[ViewerContentWindowPanelController::SwitchToViewAllShareMode]");
            SetPanelMode(PanelMode.ViewAll);
        }

        public void SwitchToViewMySharedMode()
        {
            Debug.Log("[ViewerContentWindowPanelController::SwitchToViewMySharedMode]");
            SetPanelMode(PanelMode.OpenMyShared);
            ResetMyShareView();
            CreateDesktopViewerMultiScreen();
        }

        /// <summary>
        /// The minimize button is hidden on every call. The refresh button is shown only when the
        /// selected window is a webpage or virtualdesktop owned by someone else. In that case the
        /// timer is stamped so Update keeps the button's interactable state in sync; in every other
        /// case the timer is reset to 0 to stop the check.
        /// </summary>
        private void HandleMinimizeButtonVisible()
        {
            panelView.SetMinimizeButtonVisible(false);

            if (IsSelectMySharedItem() == false)
            {
                ViewerContentWindowItemController item = SelectItem;
                if (item != null && item.ContentWindowUiController != null)
                {
                    if (item.ItemType == "webpage" || item.ItemType == "virtualdesktop")
                    {
                        PDSContentWindowBaseController paintWindowUiController = item.ContentWindowUiController as PDSContentWindowBaseController;
                        bool isSupporRefreshContentWindow = paintWindowUiController.IsSupportRefresh;
                        checkPdsWindowRefreshTimer = Time.time;
                        panelView.SetContentViewRefreshButtonVisible(true);
                        panelView.SetContentViewRefreshButtonInteractable(isSupporRefreshContentWindow);
                    }
                    else
                    {
                        checkPdsWindowRefreshTimer = 0f;
                        panelView.SetContentViewRefreshButtonVisible(false);
                    }
                }
                else
                {
                    checkPdsWindowRefreshTimer = 0f;
                    panelView.SetContentViewRefreshButtonVisible(false);
                }
            }
            else
            {
                checkPdsWindowRefreshTimer = 0f;
                panelView.SetContentViewRefreshButtonVisible(false);
            }
        }

        /// <summary>
        /// Compares the selected item's owner with the local user. Room-owner status plays no part
        /// here.
        /// </summary>
        private bool IsSelectMySharedItem()
        {
            ViewerContentWindowItemController item = SelectItem;
            if (item != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile.Id == item.ItemOwnerId)
            {
                return true;
            }

            return false;
        }

        #region UI Visual Customize
        /// <summary>
        /// isDefault true puts the selected window back on its normal layers; false moves it to the
        /// 2DBigScreen layer for the viewer display. pic, pdf and virtualdesktop are Canvas-based;
        /// mov, webpage and ppt use a mesh background, and webpage also changes its web mesh layer;
        /// whiteboard has its own handling. Other types are only logged.
        /// </summary>
        private void CustomizeContentWindowForViewerMode(bool isDefault)
        {
            ViewerContentWindowItemController item = SelectItem;
            if (item == null)
            {
                return;
            }

            if (item.ItemType == "pic" || item.ItemType == "pdf" || item.ItemType == "virtualdesktop")
            {
                CustomizeContentWindowCanvas(isDefault);
            }
            else if (item.ItemType == "mov" || item.ItemType == "webpage" || item.ItemType == "ppt")
            {
                CustomizeContentWindowMeshRenderer(isDefault);

                if (item.ItemType == "webpage")
                {
                    CusotmizeWebContentWindowFunction(isDefault);
                }
            }
            else if (item.ItemType == "whiteboard")
            {
                CustomizeWhiteBoardContentWindow(isDefault);
            }
            else
            {
                Debug.Log("[ViewerContentWindowPanelController::CustomizeContentWindowForViewerMode] Unexpect case.");
            }
        }

        /// <summary>
        /// Only the canvas GameObject's own layer changes, not its children's. The CurvedUI angle
        /// is 30 in the default state and 0, meaning flat, on the big screen, and the focus frame
        /// is shown only in the default state.
        /// </summary>
        private void CustomizeContentWindowCanvas(bool isDefault)
        {
            Canvas canvas = SelectedContentWindowCavnas;
            if (canvas == null)
            {
                return;
            }

            RectTransform curRect = canvas.GetComponent<RectTransform>();

            if (isDefault)
            {
                canvas.gameObject.layer = LayerMask.NameToLayer("UI");
            }
            else
            {
                canvas.gameObject.layer = LayerMask.NameToLayer("2DBigScreen");
            }
            var curvedUi = canvas.GetComponent<CurvedUI.CurvedUISettings>();
            if(curvedUi) curvedUi.Angle = (isDefault ? 30 : 0);
            SelectedContentWindowFocusFrameVisible = isDefault;

        }

        /// <summary>
        /// Unlike the canvas case, the layer here is applied to the background and all of its
        /// children.
        /// </summary>
        private void CustomizeContentWindowMeshRenderer(bool isDefault)
        {
            GameObject curBG = SelectedContentWindowBG;
            if (curBG == null)
            {
                return;
            }

            if (isDefault)
            {
                LayerUtils.SetLayerRecursively(curBG, LayerMask.NameToLayer("UI"));
            }
            else
            {
                LayerUtils.SetLayerRecursively(curBG, LayerMask.NameToLayer("2DBigScreen"));
            }
            SelectedContentWindowFocusFrameVisible = isDefault;
        }

        private void CusotmizeWebContentWindowFunction(bool isDefault = false)
        {
            ViewerContentWindowItemController item = SelectItem;
            if (item == null || item.ContentWindowUiController == null)
            {
                return;
            }

            PDSContentWindowWebPageMenuController temp = item.ContentWindowUiController as PDSContentWindowWebPageMenuController;
            if (temp != null)
            {
                // -1 is what the default state passes; otherwise the web mesh goes to the
                // 2DBigScreen layer.
                temp.SetWebMeshLayer(isDefault ? -1 : LayerMask.NameToLayer("2DBigScreen"));
            }
            else
            {
                Debug.LogError("[ViewerContentWindowPanelController::CusotmizeWebContentWindowFunction] web controller is null");
            }
        }

        /// <summary>
        /// In the default state the board goes back to the Default layer and its lines to
        /// Draw3DLine. On the big screen both use 2DBigScreen. Lines drawn later while the board is
        /// selected are moved by OnWhiteboardAddLineEvent.
        /// </summary>
        private void CustomizeWhiteBoardContentWindow(bool isDefault)
        {
            ViewerContentWindowItemController item = SelectItem;
            if (item == null || item.ContentWindowUiController == null)
            {
                return;
            }

            PDSContentWindowWhiteboardController tempWhiteBoard = item.ContentWindowUiController as PDSContentWindowWhiteboardController;
            if (tempWhiteBoard != null)
            {
                if (isDefault)
                {
                    LayerUtils.SetLayerRecursively(tempWhiteBoard.BoardObj, LayerMask.NameToLayer("Default"));
                }
                else
                {
                    LayerUtils.SetLayerRecursively(tempWhiteBoard.BoardObj, LayerMask.NameToLayer("2DBigScreen"));
                }

                List<Draw3D.WhiteboardLine> curLines = tempWhiteBoard.GetAllLines();
                foreach (Draw3D.WhiteboardLine line in curLines)
                {
                    line.ChangeLineLayer(isDefault ? LayerMask.NameToLayer("Draw3DLine") : LayerMask.NameToLayer("2DBigScreen"));
                }

                SelectedContentWindowFocusFrameVisible = isDefault;
            }
            else
            {
                Debug.LogError("[ViewerContentWindowPanelController::CustomizeWhiteBoardContentWindow] Unexpect case.");
            }
        }
        #endregion UI Visual Customize

        #region Update Function
        private void UpdatePanelItemList()
        {
            SetGameObjectActive(contentWindowItemsRoot, currentPanelMode == PanelMode.ViewAll);
            SetGameObjectActive(myShareItemsRoot, currentPanelMode == PanelMode.OpenMyShared);
        }

        /// <summary>
        /// Calls AddNewContentWindowItem for every published id. That method decides whether to
        /// create, skip, remove or refresh, so calling it again is harmless for ids that are
        /// already listed.
        /// </summary>
        private void UpdateContentWindowItemList()
        {
            Dictionary<string, PDSUiStackObj> windowList = VRMeetingPDSContentWindowNumManager.Instance.GetPublishedUis();
            if (windowList == null)
            {
                Debug.Log("[ViewerContentWindowPanelController::UpdateContentWindowItemList] List is null");
                return;
            }

            for (int i = 0; i < windowList.Count; i++)
            {
                string windowId = windowList.ElementAt(i).Key;
                AddNewContentWindowItem(windowId);
            }
            UpdateNoContentSharingIconVisible();
        }

        /// <summary>
        /// Destroys every item, clears the selection and reports the new count of 0.
        /// </summary>
        private void ClearContentWindowItemList()
        {
            Debug.Log("[ViewerContentWindowPanelController::ClearContentWindowItemList]");
            foreach (ViewerContentWindowItemController item in contentWindowItemList)
            {
                if (item != null)
                {
                    item.Destroy();
                }
            }
            contentWindowItemList.Clear();
            DumpContentWindowItemCountLog();
            ResetSelectedItem();

            itemsCountCallback?.Invoke(ContentWindowItemsCount); //Always invoke this callback.
            UpdateNoContentSharingIconVisible();
        }

        /// <summary>
        /// Refreshes type, owner, title and casting state for an item already in the list; an id
        /// not in the list is logged as an error. The unshare button is re-evaluated on each call.
        /// When UpdateInfos reports a change for the selected item, its scale is sent out again.
        /// </summary>
        private void UpdateContentWindowItem(string id)
        {
            Debug.Log("[ViewerContentWindowPanelController::UpdateContentWindowItem]" + id);
            ViewerContentWindowItemController item = FindItemById(id);
            if (item != null)
            {
                Dictionary<string, PDSUiStackObj> windowList = VRMeetingPDSContentWindowNumManager.Instance.GetPublishedUis();
                if (windowList.ContainsKey(id) && windowList[id] != null && windowList[id].MyPublishedContentWindowData != null)
                {
                    PDSContentWindowBaseController contentWindow = windowList[id] as PDSContentWindowBaseController;
                    string itemOwner = contentWindow.MyPublishedContentWindowData.ownerName;
                    string itemType = contentWindow.MyPublishedContentWindowData.contentType;
                    string itemTitle = (contentWindow.StatusBar != null) ? contentWindow.StatusBar.StatusBarView.GetTitleText() : "";
                    bool isCasting = IsContentWindowCasting(windowList[id]);
                    bool contentInfoUpdated = item.UpdateInfos(itemType, itemOwner, itemTitle, isCasting);
                    //Update unshare button visible status
                    bool isOwner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id == item.ItemOwnerId
                        || isCurrentRoomOwner;
                    item.SetUnShareButtonVisible(isOwner);

                    if (contentInfoUpdated)
                    {
                        if (SelectItem != null && id == selectedItemId)
                        {
                            scaleItemCallback?.Invoke(contentWindow.transform.lossyScale.x);
                        }
                    }
                }
                else
                {
                    Debug.LogError("[ViewerContentWindowPanelController::UpdateContentWindowItem] Unexpect case.");
                }
            }
            else
            {
                Debug.LogError("[ViewerContentWindowPanelController::UpdateContentWindowItem] Doesn't find target item. " + id);
            }
        }

        /// <summary>
        /// Four cases, keyed on whether the id is already listed and whether the window is flat. A
        /// new non-flat window gets an item; a new flat window is skipped; a listed window that
        /// became flat is removed; a listed non-flat window only gets its thumbnail refreshed.
        /// OnPDSContentWindowUpdateFlatEvent relies on this to move a window into or out of the
        /// list.
        /// </summary>
        private void AddNewContentWindowItem(string id)
        {
            Debug.Log("[ViewerContentWindowPanelController::AddNewContentWindowItem]" + id);
            if (contentWindowItemPrefab == null || contentWindowItemsRoot == null)
            {
                Debug.Log("[ViewerContentWindowPanelController::AddNewContentWindowItem] Prefab is null.");
                return;
            }

            Dictionary<string, PDSUiStackObj> windowList = VRMeetingPDSContentWindowNumManager.Instance.GetPublishedUis();
            if (windowList.ContainsKey(id) && windowList[id] != null && windowList[id].MyPublishedContentWindowData != null)
            {
                PDSContentWindowBaseController contentWindow = windowList[id] as PDSContentWindowBaseController;
                bool isDecoUi = contentWindow.MyPublishedContentWindowData.isFlat;
                ViewerContentWindowItemController item = FindItemById(id);
                if (item == null)
                {
                    if (isDecoUi == false)
                    {
                        GameObject go = Instantiate(contentWindowItemPrefab, contentWindowItemsRoot.transform);
                        ViewerContentWindowItemController itemController = go.GetComponent<ViewerContentWindowItemController>();
                        if (itemController != null)
                        {
                            string itemOwner = contentWindow.MyPublishedContentWindowData.ownerName;
                            string ownerId = contentWindow.MyPublishedContentWindowData.ownerId;
                            string itemType = contentWindow.MyPublishedContentWindowData.contentType;
                            string itemTitle = (contentWindow.StatusBar != null) ? contentWindow.StatusBar.StatusBarView.GetTitleText() : "";
                            bool isCasting = IsContentWindowCasting(windowList[id]);
                            bool isOwner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id == ownerId
                                || isCurrentRoomOwner;

                            go.name = itemOwner + "_" + itemType + "_" + id; //For debug
                            itemController.Init(id, itemType, itemOwner, ownerId, itemTitle, isCasting,
                                OnContentWindowItemOpenCallback, OnContentWindowItemCloseCallback);
                            // The item keeps a reference to the live window; later lookups such as
                            // SelectedContentWindowAnchor and UnShareMyShareItem go through it.
                            itemController.ContentWindowUiController = contentWindow;
                            itemController.SetContentWindowGenericData(contentWindow.MyPublishedContentWindowData.genericData);
                            itemController.SetUnShareButtonVisible(isOwner);
                            itemController.UpdateViewButtonsVisible();
                            //ContentWindow thumbnail for open and close content window dialog
                            Debug.Log("[ViewerContentWindowPanelController::AddNewContentWindowItem] set thumbnail");
                            SetContentWindowItemThumbnail(windowList[id].gameObject, itemController);

                            contentWindowItemList.Add(itemController);
                            itemsCountCallback?.Invoke(ContentWindowItemsCount);
                        }
                        else
                        {
                            Debug.LogError("[ViewerContentWindowPanelController::AddNewContentWindowItem] Generate item fail.");
                            Destroy(go);
                        }
                    }
                    else
                    {
                        Debug.Log("[ViewerContentWindowPanelController::AddNewContentWindowItem] It's deco UI, don't spawn item.");
                    }
                }
                else
                {
                    if (isDecoUi == true)
                    {
                        Debug.Log("[ViewerContentWindowPanelController::AddNewContentWindowItem] Remove deco UI item.");
                        RemoveContentWindowItem(id);
                    }
                    else
                    {
                        Debug.Log("[ViewerContentWindowPanelController::AddNewContentWindowItem] Already exists, ignore clone item.");
                        //ContentWindow thumbnail for open and close content window dialog
                        Debug.Log("[ViewerContentWindowPanelController::AddNewContentWindowItem] set this item thumbnail again");
                        SetContentWindowItemThumbnail(windowList[id].gameObject, item);
                    }
                }
            }
            else
            {
                Debug.LogError("[ViewerContentWindowPanelController::AddNewContentWindowItem] Unexpect case. Publish UI info have problem.");
            }

            // These run in every case, including failure, so the arrow buttons and the empty icon
            // always match the list.
            DumpContentWindowItemCountLog();
            UpdateContentSwitchButtonVisible();
            UpdateNoContentSharingIconVisible();
        }

        //ContentWindow Thumbnail for the open and close content window dialog
        private void SetContentWindowItemThumbnail(GameObject obj, ViewerContentWindowItemController itemController)
        {
            // Raises GenerateObjectThumbnailEvent for the window's capturable component and then
            // hands its Thumbnail to the item. A window without an IThumbnailCapturable leaves the
            // item's thumbnail unchanged.
            Debug.Log("[ViewerContentWindowPanelController::SetContentWindowItemThumbnail] get thumbnail");
            IThumbnailCapturable thumbnailCapturable = obj.GetComponent<IThumbnailCapturable>();
            if (thumbnailCapturable != null)
            {
                EventBus.TriggerEvent(new GenerateObjectThumbnailEvent(thumbnailCapturable));
                itemController.SetThumbnail(thumbnailCapturable.Thumbnail);
                Debug.Log("[ViewerContentWindowPanelController::SetContentWindowItemThumbnail] set thumbnail");
            }
            else
            {
                Debug.Log("[ViewerContentWindowPanelController::SetContentWindowItemThumbnail] IThumbnailCapturable is null");
            }
        }

        /// <summary>
        /// Even when the id is not found, a matching selectedItemId is cleared and the views are
        /// hidden, so a window destroyed while selected never leaves the content view pointing at
        /// nothing.
        /// </summary>
        private void RemoveContentWindowItem(string id)
        {
            Debug.Log("[ViewerContentWindowPanelController::RemoveContentWindowItem]" + id);
            ViewerContentWindowItemController item = FindItemById(id);
            if (item != null)
            {
                contentWindowItemList.Remove(item);
                item.Destroy();
                itemsCountCallback?.Invoke(ContentWindowItemsCount);
            }
            else
            {
                Debug.Log("[ViewerContentWindowPanelController::RemoveContentWindowItem] Can't find target object.");
            }

            //ContentWindow item is destroyed, save off the current status
            if (id == selectedItemId)
            {
                ResetSelectedItem();
                SetViewMode(ViewMode.None);
            }

            DumpContentWindowItemCountLog();
            UpdateContentSwitchButtonVisible();
            UpdateNoContentSharingIconVisible();
        }

        /// <summary>
        /// The left and right buttons are shown only with two or more items; with a single item
        /// both arrows would land on the same item.
        /// </summary>
        private void UpdateContentSwitchButtonVisible()
        {
            if (panelView == null || contentWindowItemList == null)
            {
                return;
            }

            bool isVisible = (contentWindowItemList.Count > 1);
            panelView.SetRightLeftButtonVisible(isVisible);
        }

        /// <summary>
        /// On the My Shared tab the "no content" icon is always hidden; on View All it is shown
        /// when the list is empty.
        /// </summary>
        private void UpdateNoContentSharingIconVisible()
        {
            if (panelView == null)
            {
                return;
            }

            if (currentPanelMode == PanelMode.OpenMyShared)
            {
                panelView.SetBrwoseViewNoContentSharingVisible(false);
                return;
            }

            panelView.SetBrwoseViewNoContentSharingVisible(contentWindowItemList.Count <= 0);
        }

        /// <summary>
        /// The warning appears only on the My Shared tab, when screen-capture permission is missing
        /// and no monitor is listed. If either manager is missing, the icon is left as it was.
        /// </summary>
        private void UpdateNoPermissionIconVisible()
        {
            if (panelView == null) 
            {
                return;
            }

            // Hide if not Owner tab
            if (currentPanelMode != PanelMode.OpenMyShared) 
            {
                Debug.Log("[ViewerContentWindowPanelController::UpdateNoPermissionIconVisible] currentPanelMode != PanelMode.OpenMyShared");
                panelView.SetBrwoseViewNoPermissionVisible(false);
                return;
            }

            if (DeviceInfoManager.instance == null) 
            {
                Debug.Log("[ViewerContentWindowPanelController::UpdateNoPermissionIconVisible] DeviceInfoManager NULL, return");
                return;
            }
            if (pdsDesktopViewerMltScrnCtrl == null)
            {
                Debug.Log("[ViewerContentWindowPanelController::UpdateNoPermissionIconVisible] pdsDesktopViewerMltScrnCtrl NULL, return");
                return;
            }

            var hasPermission = DeviceInfoManager.instance.GetPermissionHasScreenCaptureGranted();
            var hasMonitor = (pdsDesktopViewerMltScrnCtrl.Monitors.Count >= 1);

            Debug.Log($"[ViewerContentWindowPanelController::UpdateNoPermissionIconVisible] hasPermission: {hasPermission}, hasMonitor: {hasMonitor}");

            panelView.SetBrwoseViewNoPermissionVisible(!hasPermission && !hasMonitor);
        }

        /// <summary>
        /// Does nothing until VRMeeting2DMenuManager exists, which keeps actions queued for a later
        /// call. An open action queues a dialog entry, set to false, only for a window that someone
        /// else is casting to a big screen and that has no entry yet. A close action removes any
        /// pending entry. A null action or a missing manager stops the loop; the dequeued action is
        /// dropped and the rest stay queued.
        /// </summary>
        private void HandleContentWindowActionQueue()
        {
            if (contentWindowOpenCloseQueue.Count <= 0)
            {
                return;
            }

            if (VRMeeting2DMenuManager.instance == null)
            {
                return; //Wait for next time.
            }

            while (contentWindowOpenCloseQueue.Count > 0)
            {
                ContentWindowAction handle = contentWindowOpenCloseQueue.Dequeue();

                if (handle == null || VRMeetingPDSContentWindowNumManager.Instance == null
                    || VRMeetingDataManager.instance == null)
                {
                    return;
                }

                string contentId = handle.guid;
                if (handle.isOpen)
                {
                    //您在房間內有新的大屏同享內容，是否切換到同享大屏內容畫面？
                    Dictionary<string, PDSUiStackObj> windowList = VRMeetingPDSContentWindowNumManager.Instance.GetPublishedUis();
                    if (windowList.ContainsKey(contentId) && windowList[contentId] != null && windowList[contentId].MyPublishedContentWindowData != null)
                    {
                        bool isOwner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                            == windowList[contentId].MyPublishedContentWindowData.ownerId;
                        bool isCasting = IsContentWindowCasting(windowList[contentId]);

                        if (isCasting && !isOwner
                            && !contentWindowNotifyDict.ContainsKey(contentId))
                        {
                            contentWindowNotifyDict.Add(contentId, false);
                        }
                    }
                }
                else
                {
                    //If Open Item notify dialog haven't been clheck, remove from notify list.
                    if (contentWindowNotifyDict.ContainsKey(contentId))
                    {
                        contentWindowNotifyDict.Remove(contentId);
                    }
                }
            }
        }

        /// <summary>
        /// Three cases. If some other dialog is showing, every pending entry is marked handled so
        /// it will not appear later. If a content notification dialog is showing for a guid no
        /// longer in the dictionary, that dialog is force-closed. If no dialog is showing, the
        /// first unhandled entry is shown when its window is still casting, and dropped otherwise.
        /// </summary>
        private void HandleContentWindowNotifyLitst()
        {
            if (VRMeeting2DMenuManager.instance == null)
            {
                return;
            }

            //Collected the ID which are displaying on VRMeeting2DMenuManager.
            string displayDialogContentId = string.Empty;
            CommonMessageDlgCanvasController.DlgGoal displayDialogGoal = CommonMessageDlgCanvasController.DlgGoal.None;
            bool isOtherDialogDisplaying = false;
            CommonMessageDlgCanvasController viewerCommonDlg = VRMeeting2DMenuManager.instance.GetViewerCommonDialog();
            if (viewerCommonDlg != null)
            {
                isOtherDialogDisplaying = viewerCommonDlg.IsDialogDisplaying;
                displayDialogGoal = viewerCommonDlg.DialogGoal;
                if (displayDialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyBigScreenSharing
                    || displayDialogGoal == CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyNewBigScreenSharing)
                {
                    // The argument is checked to be a string before it is read as the dialog's
                    // content guid.
                    if (viewerCommonDlg.GetGoalArgus(displayDialogGoal).GetType() == typeof(string))
                    {
                        displayDialogContentId = viewerCommonDlg.GetGoalArgus(displayDialogGoal) as string;
                    }
                }
            }

            if (isOtherDialogDisplaying) //Others dialog able to display, not only Content Window notify.
            {
                if (string.IsNullOrEmpty(displayDialogContentId))
                {
                    //Because of other dialog is displaying, Ignore all content notify dialog.
                    foreach (string key in contentWindowNotifyDict.Keys.ToList())
                    {
                        if (contentWindowNotifyDict[key] == false)
                        {
                            Debug.Log("[ViewerContentWindowPanelController::HandleContentWindowNotifyLitst] Because other dialog is displaying, ignore this dialog notify. id:" + key);
                            contentWindowNotifyDict[key] = true;
                        }
                    }
                }
                else
                {
                    // A content dialog whose guid is still in the dictionary is left open for the
                    // user to answer.
                    if (contentWindowNotifyDict.Count <= 0 || !contentWindowNotifyDict.ContainsKey(displayDialogContentId))
                    {
                        Debug.Log("[ViewerContentWindowPanelController::HandleContentWindowNotifyLitst] The target content window have been remove from dict, force close dialog. id:" + displayDialogContentId);
                        EventBus.TriggerEvent(new CloseCommonMessageMenuEvent(CommonMessageDlgCanvasController.DlgGoal.None));
                        return;
                    }
                }
            }
            else
            {
                //Display unviewed content notify.
                if (contentWindowNotifyDict.Count <= 0)
                {
                    return;
                }

                string targetContentId = string.Empty;
                //Collect the ID which doesn't display, randomly pick one display.
                for (int i = 0; i < contentWindowNotifyDict.Count; i++)
                {
                    bool displayAccepted = false;
                    string tempContentId = contentWindowNotifyDict.ElementAt(i).Key;

                    // TryGetValue refills displayAccepted; the entry exists because its key came
                    // from the same dictionary.
                    contentWindowNotifyDict.TryGetValue(tempContentId, out displayAccepted);
                    if (displayAccepted == false)
                    {
                        targetContentId = tempContentId;
                        break;
                    }
                }

                if (string.IsNullOrEmpty(targetContentId))
                {
                    return;
                }

                Dictionary<string, PDSUiStackObj> windowList = VRMeetingPDSContentWindowNumManager.Instance.GetPublishedUis();
                if (windowList.ContainsKey(targetContentId)
                    && windowList[targetContentId] != null && windowList[targetContentId].MyPublishedContentWindowData != null)
                {
                    if (IsContentWindowCasting(windowList[targetContentId]) == false)
                    {
                        contentWindowNotifyDict.Remove(targetContentId);
                        return;
                    }
                    DisplayNewBigScreenNotifyDialog(windowList[targetContentId]);
                }
                else
                {
                    contentWindowNotifyDict.Remove(targetContentId);
                }
            }
        }

        /// <summary>
        /// The wording depends on whether the content view is open. Inside it, the dialog offers to
        /// switch to the new content; outside it, the dialog offers to view it full screen, and the
        /// goal differs to match. The guid travels as the dialog argument that
        /// HandleCommonDialogNotifyButtonCallback and HandleContentWindowNotifyLitst read back.
        /// </summary>
        private void DisplayNewBigScreenNotifyDialog(PDSUiStackObj uiObject)
        {
            if (uiObject == null || uiObject.MyPublishedContentWindowData == null)
            {
                Debug.LogError("[ViewerContentWindowPanelController::DisplayNewBigScreenNotifyDialog] Unexpected case, object is null.");
                return;
            }

            string concatNameString = uiObject.MyPublishedContentWindowData.ownerName;
            string id = uiObject.MyPublishedContentWindowData.guid;
            Debug.Log("[ViewerContentWindowPanelController::DisplayNewBigScreenNotifyDialog] id:" + id + ", owner:" + concatNameString);

            bool isInContentView = (currentViewMode == ViewMode.Content);
            string titleTextKey = isInContentView ? "STRING_Viewer_MessageMenu_Title_NotifyNewShareItem" : "STRING_Viewer_MessageMenu_Title_ViewShareItemInContentView";
            string titleText = LanguageManager.Instance.GetTextValue(titleTextKey);
            string messageTextKey = isInContentView ? "STRING_Viewer_MessageMenu_Message_NotifyNewShareItem" : "STRING_Viewer_MessageMenu_Message_ViewShareItemInContentView";
            // The owner name is passed as the format argument to the localized message.
            string messageText = string.Format(LanguageManager.Instance.GetTextValue(messageTextKey), concatNameString);
            string confirmBtnTextKey = isInContentView ? "STRING_Viewer_MessageMenu_Btn_SwitchToNewContent" : "STRING_Viewer_MessageMenu_Btn_ViewInFullScreen";
            string cancelBtnTextKey = isInContentView ? "STRING_Viewer_MessageMenu_Btn_KeepCurrentContent" : "STRING_MessageMenu_Btn_Cancel";
            CommonMessageDlgCanvasController.DlgGoal dlgGoal = isInContentView ? CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyNewBigScreenSharing : CommonMessageDlgCanvasController.DlgGoal.NonVrNotifyBigScreenSharing;
            EventBus.TriggerEvent(new OpenCommonMessageMenuEvent(
                                        titleText,
                                        messageText,
                                        messageTextKey,
                                        CommonMessageDlgCanvasController.DlgType.ConfirmCancel,
                                        dlgGoal,
                                        VRMeetingDialogManager.DialogType.ConfirmCancel,
                                        confirmBtnTextKey,
                                        cancelBtnTextKey,
                                        id));
        }
        //Coroutine or others function.
        private IEnumerator DelayUpdatePdsVirtualDesktopObjects()
        {
            // Raises the event that creates the virtual desktop manager, waits one frame, then
            // polls every 0.1 seconds until PDSVirtualDesktopManager.instance exists. Nothing else
            // runs once the wait ends.
            Debug.Log("[ViewerContentWindowPanelController::DelayUpdatePdsVirtualDesktopObjects] enter");
            EventBus.TriggerEvent(new InstantiatePdsVirtualDesktopManagerEvent());
            yield return null;

            while(PDSVirtualDesktopManager.instance == null)
            {
                yield return checkVirtualDesktopInterval;
            }

            Debug.Log("[ViewerContentWindowPanelController::DelayUpdatePdsVirtualDesktopObjects] exit");
        }
        #endregion Update Function

        #region Event Callback
        /// <summary>
        /// Opens the content view for the chosen item. If the item was a 360 mov or pic that went
        /// to the sphere, the panel closes instead.
        /// </summary>
        private void OnContentWindowItemOpenCallback(string id, ContentItemCallbackEnum callbackEnum = ContentItemCallbackEnum.General)
        {
            Debug.Log($"[ViewerContentWindowPanelController::OnContentWindowItemOpenCallback] id:{id}, cbEnum:{callbackEnum}");
            if (WrapSetSelectItemLogic(id, callbackEnum))
            {
                SetViewMode(ViewMode.None);
            }
            else
            {
                SetViewMode(ViewMode.Content);
            }
        }

        /// <summary>
        /// The item's close button uses the same owner and room-owner check as the content view's
        /// unshare button.
        /// </summary>
        private void OnContentWindowItemCloseCallback(string id)
        {
            Debug.Log("[ViewerContentWindowPanelController::OnContentWindowItemCloseCallback] id: " + id);
            UnShareMyShareItem(id);
        }

        /// <summary>
        /// Only refreshes an item that is already listed; an unknown id is logged as an error in
        /// UpdateContentWindowItem and is not added.
        /// </summary>
        private void OnPDSCreatePublishedWindowEvent(PDSCreatePublishedWindowEvent inEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController::OnPDSCreatePublishedWindowEvent] id: " + inEvent.guid);
            UpdateContentWindowItem(inEvent.guid);
        }

        /// <summary>
        /// Windows published by other users are added here if they are not yet listed.
        /// </summary>
        private void OnPDSCreatePublishedWindowFromOtherEvent(PDSCreatePublishedWindowFromOtherEvent inEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController::OnPDSCreatePublishedWindowFromOtherEvent] id: " + inEvent.guid);
            if (FindItemById(inEvent.guid) == null)
            {
                AddNewContentWindowItem(inEvent.guid);
            }
            else
            {
                Debug.Log("[ViewerContentWindowPanelController::OnPDSCreatePublishedWindowFromOtherEvent] Already in queue.");
            }
        }

        private void OnPDSDestroyPublishedWindowEvent(PDSDestroyPublishedWindowEvent inEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController::OnPDSDestroyPublishedWindowEvent] id: " + inEvent.guid);
            RemoveContentWindowItem(inEvent.guid);
        }

        /// <summary>
        /// Only the selected window's scale is forwarded.
        /// </summary>
        private void OnPDSOtherUserChangeUiScaleEvent(PDSOtherUserChangeUiScaleEvent inEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController::OnPDSOtherUserChangeUiScaleEvent] id: " + inEvent.guid);
            if (SelectItem != null && inEvent.guid == selectedItemId)
            {
                scaleItemCallback?.Invoke(inEvent.lossyScale.x);
            }
        }

        /// <summary>
        /// Registered only while the content view is open. A line added to the selected whiteboard,
        /// matched by board UID, is moved to 2DBigScreen so it appears alongside the board's other
        /// lines.
        /// </summary>
        private void OnWhiteboardAddLineEvent(WhiteboardAddLineEvent inEvent)
        {
            ViewerContentWindowItemController item = SelectItem;
            if (item != null && item.ContentWindowUiController != null && item.ItemType == "whiteboard" && inEvent.line != null)
            {
                PDSContentWindowWhiteboardController whiteboardController = item.ContentWindowUiController as PDSContentWindowWhiteboardController;
                if (whiteboardController != null && whiteboardController.UID == inEvent.boardId)
                {
                    inEvent.line.ChangeLineLayer(LayerMask.NameToLayer("2DBigScreen"));
                }
            }
        }

        private void OnWhiteboardRemoveLineEvent(WhiteboardRemoveLineEvent inEvent)
        {
            //Do nothing now, it should be enough.
        }

        /// <summary>
        /// Guarded by isWhiteBoardEventListening, so SetViewMode can call it on every mode change
        /// without registering the handlers twice.
        /// </summary>
        private void ListenWhiteBoardEvent(bool value)
        {
            if (isWhiteBoardEventListening != value)
            {
                isWhiteBoardEventListening = value;

                if (value)
                {
                    EventBus.StartListeningEvent<WhiteboardAddLineEvent>(OnWhiteboardAddLineEvent);
                    EventBus.StartListeningEvent<WhiteboardRemoveLineEvent>(OnWhiteboardRemoveLineEvent);
                }
                else
                {
                    EventBus.StopListeningEvent<WhiteboardAddLineEvent>(OnWhiteboardAddLineEvent);
                    EventBus.StopListeningEvent<WhiteboardRemoveLineEvent>(OnWhiteboardRemoveLineEvent);
                }
            }
        }
        #endregion Event Callback

        #region Util
        /// <summary>
        /// False when the big-screen manager is missing or reports zero screens.
        /// </summary>
        private bool IsSupportShareBigScreenInRoom()
        {
            if(VRMeetingPDSBigScreenManager.instance == null)
            {
                return false;
            }

            if(VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// A window counts as casting when its position, its Euler rotation and its local scale are
        /// each within a squared difference of 0.1 of the same big screen. For example, a position
        /// offset of (0.3, 0, 0) gives 0.09 and passes, while (0.4, 0, 0) gives 0.16 and fails.
        /// </summary>
        private bool IsContentWindowCasting(PDSUiStackObj tempWin)
        {
            if (null != tempWin)
            {
                int nBigScreenNumber = VRMeetingPDSBigScreenManager.instance.GetBigScreenNumber();
                for (int i = 0; i < nBigScreenNumber; i++)
                {
                    GameObject bigScreen = VRMeetingPDSBigScreenManager.instance.GetBigScreenObject(i);
                    if (bigScreen != null)
                    {
                        if (Vector3.SqrMagnitude(bigScreen.transform.position - tempWin.transform.position) < 0.1f)
                        {
                            if (Vector3.SqrMagnitude(bigScreen.transform.rotation.eulerAngles - tempWin.transform.rotation.eulerAngles) < 0.1f
                                && Vector3.SqrMagnitude(bigScreen.transform.localScale - tempWin.transform.localScale) < 0.1f)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        private void DumpContentWindowItemCountLog()
        {
            if (contentWindowItemList != null)
            {
                Debug.Log("[ViewerContentWindowPanelController::DumpItemCountLog] Item total count:" + contentWindowItemList.Count);
            }
        }

        /// <summary>
        /// Skips the call when the object already has the requested state.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        private void SetToggleInteractable(Toggle theToggle, bool value)
        {
            if (theToggle != null && theToggle.interactable != value)
            {
                theToggle.interactable = value;
            }
        }

        /// <summary>
        /// Assigns isOn only when it differs, so onValueChanged is not raised for a toggle that is
        /// already in the requested state.
        /// </summary>
        private void SetToggleOnOff(Toggle theToggle, bool value)
        {
            if (theToggle != null && theToggle.isOn != value)
            {
                theToggle.isOn = value;
            }
        }

        private void UpdateRectSizeDelta(RectTransform rect, Vector2 size)
        {
            if (rect != null)
            {
                rect.sizeDelta = size;
            }
        }

        /// <summary>
        /// Same lookup as FindItemById, reported as a bool.
        /// </summary>
        public bool IsItemExist(string targetItemId)
        {
            ViewerContentWindowItemController item = FindItemById(targetItemId);
            if(item == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void SetMySharedToggleInteractable(bool value)
        {
            Debug.Log($"[ViewerContentWindowPanelController][SetMySharedToggleInteractable] value : {value.ToString()}, isCreatedDesktopBtns : {isCreatedDesktopBtns.ToString()}");
            SetToggleInteractable(openMySharedToggle, value);
        }

        #endregion Util

        #region Public Functions

        /// <summary>
        /// Makes CreateDesktopViewerMultiScreen and DestroyDesktopViewerMultiScreen idempotent. It
        /// stays false when the multi-screen controller is missing, so a later call tries again.
        /// </summary>
        private bool isCreatedDesktopBtns = false;

        private void CreateDesktopViewerMultiScreen()
        {
            if (!isCreatedDesktopBtns)
            {
                if (null != pdsDesktopViewerMltScrnCtrl)
                {
                    pdsDesktopViewerMltScrnCtrl.CreateMultiScreen();
                    isCreatedDesktopBtns = true;
                }
                else
                {
                    Debug.LogError("[ViewerContentWindowPanelController][CreateDesktopViewerMultiScreen] pdsDesktopViewerMltScrnCtrl is null, please assign it in prefab");
                }
            }         
        }

        private void DestroyDesktopViewerMultiScreen()
        {
            Debug.Log("[ViewerContentWindowPanelController::DestroyDesktopViewerMultiScreen]");

            if (isCreatedDesktopBtns)
            {
                if (null != pdsDesktopViewerMltScrnCtrl)
                {
                    pdsDesktopViewerMltScrnCtrl.DestroyMultiScreen();
                    isCreatedDesktopBtns = false;
                }
                else
                {
                    Debug.LogError("[ViewerContentWindowPanelController][DestroyDesktopViewerMultiScreen] pdsDesktopViewerMltScrnCtrl is null, please assign it in prefab");
                }
            }
        }

        /// <summary>
        /// Records the picked monitor and shows the share button, which stays disabled while the id
        /// is -1.
        /// </summary>
        private void OnViewerModePublishVirtualDesktopWinEvent(ViewerModePublishVirtualDesktopWinEvent inEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController][OnViewerModePublishVirtualDesktopWinEvent] id : " + inEvent.id.ToString());
            currentSelectShareMonitorId = inEvent.id;

            panelView.SetBrowserViewShareButtonVisible(true);
            panelView.SetBrowserViewShareButtonInteractable(currentSelectShareMonitorId != -1);
        }

        private void OnPDSInformViewerModeContentWindowPublishFailedEvent(PDSInformViewerModeContentWindowPublishFailedEvent theEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController][OnPDSInformViewerModeContentWindowPublishFailedEvent] error : " + theEvent.error);
        }

        private void OnPDSCloseVirutalDesktopWindowEvent(PDSCloseVirtualDesktopWindowEvent inEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController][OnPDSCloseVirutalDesktopWindowEvent]");
        }

        /// <summary>
        /// Re-running AddNewContentWindowItem removes the item when the window became flat and adds
        /// one when it stopped being flat.
        /// </summary>
        private void OnPDSContentWindowUpdateFlatEvent(PDSContentWindowUpdateFlatEvent theEvent)
        {
            Debug.Log($"[ViewerContentWindowPanelController][OnPDSContentWindowUpdateFlatEvent] id:{theEvent.guid}, is flat:{theEvent.isFlat}");
            AddNewContentWindowItem(theEvent.guid);
        }

        /// <summary>
        /// Opens the content view for the window named in the event, provided the panel already has
        /// an item for it.
        /// </summary>
        private void OnViewerModeSetContentViewEvent(ViewerModeSetContentViewEvent theEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController][OnViewerModeSetContentViewEvent]");

            if (theEvent == null || theEvent.uiObj == null)
            {
                Debug.Log("[ViewerContentWindowPanelController][OnViewerModeSetContentViewEvent] Unexpected case.");
                return;
            }

            if (theEvent.uiObj.MyPublishedContentWindowData != null
                && !string.IsNullOrEmpty(theEvent.uiObj.MyPublishedContentWindowData.guid))
            {
                string id = theEvent.uiObj.MyPublishedContentWindowData.guid;
                SwtichToContentWindowViewById(id);
            }
            else
            {
                Debug.LogError("[ViewerContentWindowPanelController][OnViewerModeSetContentViewEvent] Unexpected content window data.");
            }
        }

        /// <summary>
        /// When the local user's id is a key in the host table, the user becomes room owner, and
        /// every item's unshare button is re-evaluated before returning. Otherwise the flag is set
        /// to false and the buttons are left unchanged.
        /// </summary>
        private void OnVfbHostControlResponseHostListEvent(VfbHostControlResponseHostListEvent theEvent)
        {
            Debug.Log("[ViewerContentWindowPanelController::OnVfbHostControlResponseHostListEvent]");
            if (VRMeetingDataManager.instance == null) return;

            string myId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;

            foreach (KeyValuePair<string, VfbOwnerInfoBasic> pair in theEvent.vfbHostTable)
            {
                if (myId == pair.Key)
                {
                    Debug.Log("[ViewerContentWindowPanelController::OnVfbHostControlResponseHostListEvent] User is current room owner.");
                    isCurrentRoomOwner = true;

                    foreach (ViewerContentWindowItemController item in contentWindowItemList)
                    {
                        if (item != null)
                        {
                            bool isOwner = VRMeetingDataManager.instance.UsersData.Me.Profile.Id == item.ItemOwnerId
                                    || isCurrentRoomOwner;
                            item.SetUnShareButtonVisible(isOwner);
                        }
                    }

                    return;
                }
            }

            isCurrentRoomOwner = false;
        }

        /// <summary>
        /// Ignored while no monitor is listed. Otherwise it refreshes each monitor's buttons and
        /// highlight and re-evaluates the permission icon.
        /// </summary>
        private void OnVirtualDesktopMonitorChangeCallback()
        {
            if(pdsDesktopViewerMltScrnCtrl == null)
            {
                return;
            }

            if(pdsDesktopViewerMltScrnCtrl.Monitors.Count <= 0)
            {
                return;
            }

            Debug.Log("[ViewerContentWindowPanelController][OnVirtualDesktopMonitorChangeCallback]");
            UpdateMyShareItemsInteractable();
            UpdateNoPermissionIconVisible();
        }

        /// <summary>
        /// Starting to share a monitor clears the selection and hides the panel before the id is
        /// reported through shareVirtualDesktopCallback.
        /// </summary>
        private void OnVirtualDesktopMonitorOpenCallback(int monitorId)
        {
            Debug.Log($"[ViewerContentWindowPanelController][OnVirtualDesktopMonitorOpenCallback] monitorId:{monitorId}");
            ResetSelectedItem();
            SetViewMode(ViewMode.None);
            shareVirtualDesktopCallback.Invoke(monitorId, true);
        }

        /// <summary>
        /// Raises the close event for the monitor and then hides the overlay and highlight on its
        /// button. Monitor controllers are cast to PDSContentWindowMonitorControllerForViewerMode,
        /// so the multi-screen controller has to hold that type.
        /// </summary>
        private void OnVirtualDesktopMonitorCloseCallback(int monitorId)
        {
            Debug.Log($"[ViewerContentWindowPanelController][OnVirtualDesktopMonitorCloseCallback] monitorId:{monitorId}");
            EventBus.TriggerEvent(new CloseVirtualDesktopContentWindowEvent(monitorId));

            foreach (PDSDesktopViewerMultiScreenController.MonitorClass v in pdsDesktopViewerMltScrnCtrl.Monitors)
            {

                if (v.monitorController != null && v.monitorController.GetMonitorId() == monitorId)
                {
                    ((PDSContentWindowMonitorControllerForViewerMode)v.monitorController).SetOverlayUiObjectVisible(false);
                    ((PDSContentWindowMonitorControllerForViewerMode)v.monitorController).SetHighlightHintVisible(false);
                }
            }
        }

        /// <summary>
        /// The highlight hint follows IsMonitorDisplaying on each monitor.
        /// </summary>
        private void UpdateMyShareItemsInteractable()
        {
            if (pdsDesktopViewerMltScrnCtrl == null)
            {
                return;
            }

            foreach (PDSDesktopViewerMultiScreenController.MonitorClass v in pdsDesktopViewerMltScrnCtrl.Monitors)
            {
                if (v.monitorController != null)
                {
                    PDSContentWindowMonitorControllerForViewerMode viewerMonitorController = (PDSContentWindowMonitorControllerForViewerMode)v.monitorController;
                    viewerMonitorController.UpdateOpenCloseButtonVisible();
                    viewerMonitorController.SetHighlightHintVisible(viewerMonitorController.IsMonitorDisplaying());
                }
            }
        }

        /// <summary>
        /// Gives each monitor the localized title built with monitorId + 1, so monitor 0 shows as
        /// 1. The current-sharing suffix is added to the monitor equal to the first value in
        /// sharingMonitorDict; with an empty dictionary the id stays -1 and no monitor matches.
        /// </summary>
        private void UpdateMyShareMonitorItemStatus()
        {
            if(pdsDesktopViewerMltScrnCtrl == null)
            {
                return;
            }

            int shareMonitorId = -1;
            if (sharingMonitorDict.Count > 0 || sharingMonitorDict.Values.Count > 0)
            {
                shareMonitorId = sharingMonitorDict.Values.ToArray()[0];
            }

            foreach (PDSDesktopViewerMultiScreenController.MonitorClass v in pdsDesktopViewerMltScrnCtrl.Monitors)
            {
                if (v.monitorController != null)
                {
                    int monitorId = ((PDSContentWindowMonitorControllerForViewerMode)v.monitorController).GetMonitorId();
                    string deviceName = string.Format(LanguageManager.Instance.GetTextValue("STRING_DesktopScreen_Title"), monitorId + 1);
                    if (monitorId == shareMonitorId)
                    {
                        deviceName += " " + LanguageManager.Instance.GetTextValue("STRING_DesktopScreen_Title_CurrentSharing");
                        ((PDSContentWindowMonitorControllerForViewerMode)v.monitorController).SetItemNameText(deviceName);

                    }
                    else
                    {
                        ((PDSContentWindowMonitorControllerForViewerMode)v.monitorController).SetItemNameText(deviceName);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the picked monitor and empties the share error text.
        /// </summary>
        private void ResetMyShareView()
        {
            currentSelectShareMonitorId = -1;
            panelView.SetBrwoseViewShareErrorMessageText("");
        }

        /// <summary>
        /// Needs a monitor picked through OnViewerModePublishVirtualDesktopWinEvent. It clears the
        /// selection, hides the panel, and reports the monitor for sharing.
        /// </summary>
        public void OnBrowserViewShareButtonClick()
        {
            if (currentSelectShareMonitorId == -1)
            {
                Debug.LogError("[ViewerContentWindowPanelController][OnBrowserViewShareButtonClick] Unexpect case.");
                return;
            }
            ResetSelectedItem();
            SetViewMode(ViewMode.None);

            shareVirtualDesktopCallback.Invoke(currentSelectShareMonitorId, true);
        }

        public void OnBrowserViewUnShareButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController][OnBrowserViewUnShareButtonClick]");
        }

        public void OnHintViewCloseButtonClick()
        {
            Debug.Log("[ViewerContentWindowPanelController][OnHintViewCloseButtonClick]");
            SetViewMode(ViewMode.None);
        }

        /// <summary>
        /// While the content view is open and the timer is set, this re-reads IsSupportRefresh
        /// about once per checkPdsWindowRefreshPeriod. For example, with the timer stamped at 10.0,
        /// the first frame after 11.0 checks and restamps. The interactable state is updated only
        /// while the refresh button is visible.
        /// </summary>
        private void HandlePdsContentWindowRefreshButtonStatus()
        {
            if (panelView == null)
            {
                return;
            }

            if (currentViewMode == ViewMode.Content && checkPdsWindowRefreshTimer != 0f
                && Time.time - checkPdsWindowRefreshTimer > checkPdsWindowRefreshPeriod)
            {
                checkPdsWindowRefreshTimer = Time.time;
                ViewerContentWindowItemController item = SelectItem;

                if (panelView.IsContentViewRefreshButtonVisible() && item != null && item.ContentWindowUiController != null)
                {
                    PDSContentWindowBaseController paintWindowUiController = item.ContentWindowUiController as PDSContentWindowBaseController;
                    bool isSupporRefreshContentWindow = paintWindowUiController.IsSupportRefresh;
                    panelView.SetContentViewRefreshButtonInteractable(isSupporRefreshContentWindow);
                }
            }
        }

        public void HideConentViewTitle()
        {
            if (panelView != null)
                panelView.HideConentViewTitle();
        }

        public void ShowConentViewTitle()
        {
            if (panelView != null)
                panelView.ShowConentViewTitle();
        }

        /// <summary>
        /// Flips the object's active state on each call and does nothing when the object is not
        /// assigned.
        /// </summary>
        public void ShowOrHideMwc2025QrCodeUi()
        {
            if (null != mwc2025QrCodeUiObject)
            {
                if (mwc2025QrCodeUiObject.gameObject.activeSelf){
                    mwc2025QrCodeUiObject.gameObject.SetActive(false);
                }
                else{
                    mwc2025QrCodeUiObject.gameObject.SetActive(true);
                }
            }
        }
        #endregion Public Functions
    }
}
