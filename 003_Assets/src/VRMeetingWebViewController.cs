/*
 * Drives one shared big-screen web view in a multiplayer meeting, both for the local sharer and
 * for viewers of someone else's share. A local share runs as a chain:
 * OpenUrlAndSendShareMessagesAndEvents, then MenuUtil.SaveMeAsWebViewPresenter, then
 * SaveExtraBigScreenData, then OnSaveExtraBigScreenDataComplete, which shows the page, picks
 * capture and broadcasts the share. Viewers react to event-bus messages; they either load the same
 * URL themselves (streaming mode) or receive the sharer's captured images through the renderer.
 * The flags isShareOwner, isPlaying, isStreamingMode, isCapture and isRender are shared by every
 * handler and decide what is shown, which mesh layer is used and which material is reported. A
 * coroutine restarts capture or rendering once per second when either stops acknowledging.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using SelteRen;
using CommonComponent;
using VRMeeting;
using VRMeeting.Events;
using VRMeeting.Menu;
using VRMeeting.Events.WebView;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;

public class VRMeetingWebViewController : IWebViewController
{
    /// <summary>
    /// Awake copies this into id. Every share, unshare and material message sent carries it, and
    /// incoming events with another webviewId are ignored.
    /// </summary>
    [SerializeField] public static readonly string VRmeetingWebViewId = "bigscreenWebview";

    //
    // properties
    //

    [SerializeField]
    private bool isCurveScreen;

    /// <summary>
    /// Sending side of the image stream. It is started and stopped only through EnableCapture and
    /// is polled by CheckIsAlive.
    /// </summary>
    [SerializeField]
    private SyncImage.SyncImageCapture capture;
    /// <summary>
    /// Receives the current web view in EnableCapture just before capture starts sending.
    /// </summary>
    [SerializeField]
    private SyncImage.WebViewSyncImageRenderTexture captureRT;

    /// <summary>
    /// Receiving side of the image stream. Its enableEncryption flag is used both when sending and
    /// when receiving.
    /// </summary>
    [SerializeField]
    private SyncImage.SyncImageRenderer webViewRenderer;

    /// <summary>
    /// OnExtraScreenClose compares the closed screen id with this value and ignores close events
    /// for any other screen.
    /// </summary>
    int targetScreenId;
    
    /// <summary>
    /// isCapture and isRender mirror whether the sender and the receiver are running. EnableCapture
    /// and EnableRenderer return early when the value does not change, so these flags must always
    /// match the real stream state.
    /// </summary>
    bool isCapture;
    bool isRender;

    WebViewContentHandler contentHandler;

    /// <summary>
    /// Set by ShowScreenTutorial. It makes the always-show or demo-mode branch of
    /// ShouldShowScreenTutorial fire only once per instance.
    /// </summary>
    private bool hasShowTutorial = false;

    private GameObject webViewObj;
    /// <summary>
    /// True only while the local user is the presenter. Unshare messages are sent only when it is
    /// set.
    /// </summary>
    private bool isShareOwner = false;
    /// <summary>
    /// True while any share is active, whether local or remote. OnWebViewMonitorReady does nothing
    /// while it is false.
    /// </summary>
    private bool isPlaying = false;
    /// <summary>
    /// Set from WebViewActionsUtil.IsVideoUrl. When true, every client loads the URL itself instead
    /// of using the image stream.
    /// </summary>
    private bool isStreamingMode = false;
    /// <summary>
    /// Mirrors the host's lock request. When it becomes true while sharing, the share is withdrawn.
    /// </summary>
    private bool isHostLocked = false;
    /// <summary>
    /// The URL, provider, live flag and play time of the current share. Late joiners are sent this
    /// data. ClearStatusAndUpdateUI sets it to null, so readers of it must check for null.
    /// </summary>
    private WebViewContentHandler.WebViewData nowSharedBookMarkData;

    /// <summary>
    /// Set first thing in OnDestroy, so ShowWebview, OnReceiveUnShareWebView and
    /// OnWebViewMonitorReady return early if they fire during teardown.
    /// </summary>
    private bool isDestroy = false;

    /// <summary>
    /// Replaced with area + RoomId each time capture or rendering starts. The same string with
    /// "share" appended becomes the cursor sync id on both sides.
    /// </summary>
    [SerializeField]
    private string room = "BEAR";

    /// <summary>
    /// Passed unchanged to both StartSendImage and StartGetTexture.
    /// </summary>
    [SerializeField]
    private string token = "test";

    // restore original WebViewObj
    private GameObject oriWebViewObj = null;

    /// <summary>
    /// Always taken from the current webViewObj. It is used for Show, hide and curve settings.
    /// </summary>
    private WebViewActionsController webViewActionsController;

    [SerializeField]
    private GameObject debugPanel;
    private TextMeshPro debugText;

    // override IWebViewController
    protected override void Awake()
    {
        // The id is assigned before base.Awake, so any use of id during base setup already sees
        // this value.
        id = VRmeetingWebViewId;
        base.Awake();

        // Empty share data (provider, URL, third field, not live, play time 0, last field 0), so
        // Url and PlayTime can be read before the first share.
        nowSharedBookMarkData = new WebViewContentHandler.WebViewData(string.Empty
                                                                     ,string.Empty
                                                                     ,string.Empty
                                                                     ,false
                                                                     ,0
                                                                     ,0);
        contentHandler = GetComponent<WebViewContentHandler>();
        // Adopts the inspector-assigned web view as both the current object and the original
        // object.
        ReplaceWebViewObj(webView.gameObject);
        webViewRenderer.SetIsCurveScreen(isCurveScreen);
        // The streaming service address is set globally from the current room data before any page
        // is loaded.
        GrpcServiceUtils.WebViewHttpServiceAddress = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.webViewStreamingUrl;
        Debug.Log("[VRMeetingWebViewController::Awake] webView www streaming server is " + GrpcServiceUtils.WebViewHttpServiceAddress);
    }

    void Start()
    {
        // Every subscription here has a matching unsubscription in OnDestroy. Add or remove
        // handlers in both places together.
        EventBus.StartListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
        EventBus.StartListeningEvent<VRMeetingMultiplayerExtraScreenCloseEvent>(OnExtraScreenClose);
        EventBus.StartListeningEvent<ExtraScreenOwnerSetByOtherEvent>(OnExtraScreenOwnerSetByOtherEvent);
        EventBus.StartListeningEvent<VRMeetingMultiplayerShareWebViewEvent>(OnReceiveShareWebView);
        EventBus.StartListeningEvent<VRMeetingMultiplayerUnShareWebViewEvent>(OnReceiveUnShareWebView);
        EventBus.StartListeningEvent<SetBigScreenPresenterEvent>(OnSetBigScreenPresenter);
        EventBus.StartListeningEvent<WebViewMonitorReadyEvent>(OnWebViewMonitorReady);
        EventBus.StartListeningEvent<SetExtraBigScreenDataEvent>(OnGetCurrentExtraBigScreenDataResult);
        EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
        EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
        EventBus.StartListeningEvent<GetWebViewMaterialEvent>(OnGetWebViewMaterial);

        // Registered at WebViewController priority; OnDestroy unregisters it at the same priority.
        VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.WebViewController, WebViewOnApplicationPause);

        Debug.Log("VRMeetingWebViewController Enable GetCurrentPresenterState");
        // These requests are made after the listeners above are in place, so any answer delivered
        // through them reaches this instance.
        VRMeetingMultiplayerManager.instance.GetCurrentPresenterState();
        VRMeetingMultiplayerManager.instance.GetCurrentExtraBigScreenData();

        // The liveness loop runs for the object's lifetime until StopAllCoroutines in OnDestroy.
        StartCoroutine(CheckIsAlive());
    }

    protected override void OnDestroy()
    {
        // Set before anything else, so callbacks triggered by the teardown below see the object as
        // gone.
        isDestroy = true;
        base.OnDestroy();

        
        // An active sharer tells the others at once. The immediate path skips the local UI reset,
        // which is not needed on destroy.
        if (isShareOwner)
        {
            SendUnShareMessagesAndEvents(true);
        }

        // Stops CheckIsAlive and any pending delayed sends before the handlers are removed.
        StopAllCoroutines();

        EventBus.StopListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
        EventBus.StopListeningEvent<VRMeetingMultiplayerExtraScreenCloseEvent>(OnExtraScreenClose);
        EventBus.StopListeningEvent<ExtraScreenOwnerSetByOtherEvent>(OnExtraScreenOwnerSetByOtherEvent);
        EventBus.StopListeningEvent<VRMeetingMultiplayerShareWebViewEvent>(OnReceiveShareWebView);
        EventBus.StopListeningEvent<VRMeetingMultiplayerUnShareWebViewEvent>(OnReceiveUnShareWebView);
        EventBus.StopListeningEvent<SetBigScreenPresenterEvent>(OnSetBigScreenPresenter);
        EventBus.StopListeningEvent<WebViewMonitorReadyEvent>(OnWebViewMonitorReady);
        EventBus.StopListeningEvent<SetExtraBigScreenDataEvent>(OnGetCurrentExtraBigScreenDataResult);
        EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
        EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
        EventBus.StopListeningEvent<GetWebViewMaterialEvent>(OnGetWebViewMaterial);

        // The lifecycle manager instance may already be null during teardown, so it is checked
        // before unregistering.
        if (null != VRMeetingAppLifeCycleManager.instance){
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.WebViewController, WebViewOnApplicationPause);
        }
    }

    //
    // public function
    //
    public bool IsPlaying()
    {
        return isPlaying;
    }

    public bool IsShareOwner()
    {
        return isShareOwner;
    }

    public bool IsStreamingMode()
    {
        return isStreamingMode;
    }

    public bool IsHostLocked()
    {
        return isHostLocked;
    }

    public void ReplaceWebViewObj(GameObject newWebviewObj)
    {
        // The previous object is destroyed here, unlike UseWebViewObj, which only deactivates it
        // so it can be restored.
        Destroy(webViewObj);

        webViewObj = newWebviewObj;
        webViewObj.transform.SetParent(gameObject.transform);
        webViewObj.transform.localPosition = Vector3.zero;
        webViewObj.transform.localRotation = Quaternion.identity;
        // Scale is set to zero, so the object renders nothing at this transform until something
        // rescales it.
        webViewObj.transform.localScale = new Vector3(0, 0, 0);

        webViewObj.GetComponent<CursorPresenter>().SetCursorSize(4.0f);
        webViewObj.GetComponent<ScreenContentDraggable>().SetDragFactor(new Vector2(0.2f, 0.2f));
        webViewActionsController = webViewObj.GetComponent<WebViewActionsController>();
        webViewActionsController.SetIsCurveScreen(isCurveScreen);

        webView = webViewObj.GetComponent<WebView>();
        // ActiveWebView is static. CheckWebViewLayer, the volume and time queries and the pause
        // handler all read it rather than the webView field.
        WebViewActionsController.SetActiveWebView(webView);
        WebViewActionsUtil.SetWebViewToFreedomMode(webView, false);
        WebViewActionsUtil.SetWebViewToPreviewMode(webView, false);

        // titleChanged is hooked only if the view is already initialized; otherwise ShowWebview's
        // initialized handler hooks it later.
        if (webView.IsInitialized())
        {
            webView.titleChanged += OnTitleChanged;
        }

        // Reapplies the screen layer for the current capture and streaming state to the new view.
        CheckWebViewLayer();
        // Recorded as the original, so a later UseWebViewObj followed by ResetWebViewObj returns
        // to this object.
        oriWebViewObj = webViewObj;
    }

    public void UseWebViewObj(GameObject newWebviewObj)
    {
        // The current object is only deactivated, and oriWebViewObj is left unchanged, so
        // ResetWebViewObj can bring it back.
        webViewObj.SetActive(false);

        webViewObj = newWebviewObj;
        webViewObj.transform.SetParent(gameObject.transform);
        webViewObj.transform.localPosition = Vector3.zero;
        webViewObj.transform.localRotation = Quaternion.identity;
        webViewObj.transform.localScale = new Vector3(0, 0, 0);

        webViewObj.GetComponent<CursorPresenter>().SetCursorSize(4.0f);
        webViewObj.GetComponent<ScreenContentDraggable>().SetDragFactor(new Vector2(0.2f, 0.2f));
        webViewActionsController = webViewObj.GetComponent<WebViewActionsController>();
        webViewActionsController.SetIsCurveScreen(isCurveScreen);

        webView = webViewObj.GetComponent<WebView>();
        WebViewActionsController.SetActiveWebView(webView);
        WebViewActionsUtil.SetWebViewToFreedomMode(webView, false);
        WebViewActionsUtil.SetWebViewToPreviewMode(webView, false);

        if (webView.IsInitialized())
        {
            webView.titleChanged += OnTitleChanged;
        }

        CheckWebViewLayer();
    }

    public GameObject ResetWebViewObj()
    {
        // The temporary object is handed back to the caller, who then owns it. Only the active
        // view and the controller are rebound; the transform, modes and title handler are not
        // reapplied.
        GameObject curWebViewObj = webViewObj;
        webViewObj = oriWebViewObj;
        webViewObj.SetActive(true);
        webViewActionsController = webViewObj.GetComponent<WebViewActionsController>();
        webView = webViewObj.GetComponent<WebView>();
        WebViewActionsController.SetActiveWebView(webView);

        return curWebViewObj;
    }

    IEnumerator CheckIsAlive()
    {
        while (true)
        {
            // Only components that are currently enabled are checked. A stopped renderer or
            // capture never triggers a restart.
            bool restart = false;

            if(isRender && webViewRenderer.IsNotAckTooLong())
            {
                Debug.Log("[VRMeetingWebViewController::checkIsAlive] webViewRenderer IsNotAckTooLong is ture");
                restart = true;
            }

            if (isCapture && capture.IsNotAckTooLong())
            {
                Debug.Log("[VRMeetingWebViewController::checkIsAlive] capture IsNotAckTooLong is ture");
                restart = true;
            }

            if(restart)
            {
                Debug.Log("[VRMeetingWebViewController::checkIsAlive] restartAll renderer/capture");
                // The states are saved first, because the disabling calls below clear isRender and
                // isCapture.
                bool isEnableRender = isRender;
                bool isEnableCapture = isCapture;

                Debug.Log("[VRMeetingWebViewController::checkIsAlive] isEnableCapture isEnableRender, " + isEnableCapture + ", " + isEnableRender);
                // set false then set true
                EnableRenderer(false);
                EnableCapture(false);
                // The forced false calls above are needed because EnableCapture and EnableRenderer
                // ignore unchanged values. For example, with capture on and stale,
                // EnableCapture(false) stops it and EnableCapture(true) restarts it with a freshly
                // built room.
                EnableCapture(isEnableCapture);
                EnableRenderer(isEnableRender);
                
            }
            // Checked once per second.
            yield return new WaitForSeconds(1.0f);
        }
    }

    public void SendUnShareMessagesAndEvents(bool immediatelyRequest = false)
    {
        Debug.Log("VRMeetingWebViewController::SendUnShareMessagesAndEvents isCapture " + isCapture + ", isShareOwner:" + isShareOwner);
        // Only the presenter sends unshare messages. Viewers must use ClearStatusAndUpdateUI or
        // the unshare event path instead.
        if (!isShareOwner)
        {
            Debug.Log("VRMeetingWebViewController::SendUnShareMessagesAndEvents isShareOwner is false");
            return;
        }

        // The unshare message and the presenter-state cleanup each check the manager instance
        // separately.
        if (VRMeetingMultiplayerManager.instance != null)
        {
            VRMeetingMultiplayerManager.instance.SendUnShareWebViewMessage(id);
        }

        if (null != VRMeetingMultiplayerManager.instance)
        {
            VRMeetingMultiplayerManager.instance.CleanCurrentWebViewPresenterState(immediatelyRequest);
        }

        Debug.Log("VRMeetingWebViewController::SendUnShareMessagesAndEvents send WebViewActiveEvent is false");
        // Null transform and URL accompany the inactive state.
        EventBus.TriggerEvent(new WebViewActiveEvent(false, id, null, null));

        // On the immediate path (quit, destroy, or a stop event asking for it), only network and
        // presenter state are cleared; local flags, streams and UI stay as they are.
        if (!immediatelyRequest)
        {
            ClearStatusAndUpdateUI();
        }

        Debug.Log("VRMeetingWebViewController::SendUnShareMessagesAndEvents isPlaying -- " + isPlaying);

        // Removes the quit callback that OnSaveExtraBigScreenDataComplete registers, so a later
        // quit does not unshare a second time.
        if (null != VRMeetingAppLifeCycleManager.instance)
        {
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.WwwBookMarkMenuController, UnShareWebViewImmediately);
        }
    }

    public void ClearStatusAndUpdateUI()
    {
        Debug.Log("VRMeetingWebViewController::ClearStatusAndUpdateUI isCapture " + isCapture + ", isShareOwner " + isShareOwner);

        // Resets every share flag. nowSharedBookMarkData becomes null here, which is why
        // OnOtherPlayerJoinedRoom checks for null.
        isShareOwner = false;
        isPlaying = false;
        nowSharedBookMarkData = null;

        // Hides through ShowWebview, which returns early after destruction.
        ShowWebview(false, null);

        Debug.Log("[VRMeetingWebViewController::ClearStatusAndUpdateUI] EnableCapture false");
        // Both directions of the image stream are stopped; each call is a no-op if that direction
        // is already off.
        EnableCapture(false);

        EnableRenderer(false);

        isStreamingMode = false;
        // Listeners are told that streaming mode is off.
        EventBus.TriggerEvent(new VRMeeting.Events.WebViewStreamingModeChangedEvent(isStreamingMode));

        EventBus.TriggerEvent(new WwwUpdatePreviewUIEvent());
        EventBus.TriggerEvent(new WebViewUnShareEvent(id));
        // Sent after the flags are cleared. With capture and streaming off, GetShareMaterial uses
        // the renderer branch and returns null once the renderer has stopped.
        SendWebViewMaterialUpdatedEvent();

    }

    public void OpenUrlAndSendShareMessagesAndEvents(WebViewContentHandler.WebViewData nowShareBookmarkData)
    {
        Debug.Log("VRMeetingWebViewController::OpenUrlAndSendShareMessagesAndEvents " + nowShareBookmarkData.Url);
        // State is set before the server confirms the presenter role. Both failure callbacks undo
        // it through ClearStatusAndUpdateUI.
        nowSharedBookMarkData = nowShareBookmarkData;

        isShareOwner = true;
        isPlaying = true;

        isStreamingMode = WebViewActionsUtil.IsVideoUrl(webView, nowSharedBookMarkData);

        // Starts the asynchronous chain that continues in OnSaveMeAsPresenterSuceed.
        MenuUtil.SaveMeAsWebViewPresenter(OnSaveMeAsPresenterSuceed, OnSaveMeAsPresenterFail);
    }

    public void SendNowSharedWebViewMessageToSpecialUser(string targetUserId)
    {
        Debug.Log("VRMeetingWebViewController::SendNowSharedWebViewMessageToSpecialUser to user: " + targetUserId);

        // An empty target would not address any user, so nothing is sent.
        if (string.IsNullOrEmpty(targetUserId))
        {
            Debug.LogWarning("VRMeetingWebViewController::SendNowSharedWebViewMessageToSpecialUser targetUserId is null");
            return;
        }

        // Uses the current PlayTime, which WaitFewSecondToSendNowSharedWebViewMessageToSpecialUser
        // advances just before calling this.
        VRMeetingMultiplayerManager.instance.SendShareWebViewMessage(
            id,
            nowSharedBookMarkData.Url,
            nowSharedBookMarkData.ContentProvider,
            nowSharedBookMarkData.IsLive,
            nowSharedBookMarkData.PlayTime,
            targetUserId);
    }

    void OnSaveMeAsPresenterSuceed()
    {
        // Second step of the share chain; it continues in OnSaveExtraBigScreenDataComplete or
        // OnSaveExtraBigScreenDataError.
        string meId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
        VRMeetingMultiplayerManager.instance.SaveExtraBigScreenData(1, meId, OnSaveExtraBigScreenDataComplete, OnSaveExtraBigScreenDataError);

    }

    void OnSaveMeAsPresenterFail(string data)
    {
        Debug.Log("[VRMeetingWebViewController::OnSaveMeAsPresenterFail] " + data);

        // A failed presenter claim undoes the optimistic state set in
        // OpenUrlAndSendShareMessagesAndEvents.
        ClearStatusAndUpdateUI();
    }

    void OnSaveExtraBigScreenDataComplete()
    {
        Debug.Log("[VRMeetingWebViewController][OnSaveExtraBigScreenDataComplete]");

        // The sharer loads the page locally before anything is broadcast.
        ShowWebview(true, nowSharedBookMarkData.Url);

        // The content provider decides whether viewers get an image stream or load the URL
        // themselves.
        EnableCaptureByContentProvider(nowSharedBookMarkData.ContentProvider);

        // Broadcasts the share to the room and fires the local share events.
        SendShareMessagesAndEvents(nowSharedBookMarkData);

        Debug.Log("VRMeetingWebViewController::SendShareMessagesAndEvents IsShareOwner -- " + isPlaying);


        // Makes sure quitting the app withdraws the share. SendUnShareMessagesAndEvents removes
        // this callback again.
        VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.WwwBookMarkMenuController, UnShareWebViewImmediately);
    }

    // presenter is me already
    public void SendShareMessagesAndEvents(WebViewContentHandler.WebViewData nowShareBookmarkData)
    {
        // Can be called directly when the local user is already presenter, so it sets the owner
        // flags itself instead of relying on the chain.
        nowSharedBookMarkData = nowShareBookmarkData;

        isShareOwner = true;
        isPlaying = true;

        isStreamingMode = WebViewActionsUtil.IsVideoUrl(webView, nowSharedBookMarkData);

        // Sent without a target user, unlike SendNowSharedWebViewMessageToSpecialUser, which
        // addresses one user.
        VRMeetingMultiplayerManager.instance.SendShareWebViewMessage(
            id,
            nowShareBookmarkData.Url,
            nowShareBookmarkData.ContentProvider,
            nowShareBookmarkData.IsLive,
            nowShareBookmarkData.PlayTime);

        EventBus.TriggerEvent(new WebViewShareEvent(
            id,
            nowShareBookmarkData.Url,
            nowShareBookmarkData.ContentProvider,
            nowShareBookmarkData.IsLive));

        EventBus.TriggerEvent(new WebViewSharedBySelfEvent());
        EventBus.TriggerEvent(new VRMeeting.Events.WebViewStreamingModeChangedEvent(isStreamingMode));
        // Reports the material after isStreamingMode is set, because GetShareMaterial branches on
        // it.
        SendWebViewMaterialUpdatedEvent();
        
    }

    void OnSaveExtraBigScreenDataError(string data)
    {
        Debug.LogError("[VRMeetingWebViewController][SaveExtraBigScreenDataError] ret: " + data);
        // A failed screen-data save ends the share attempt the same way a failed presenter claim
        // does.
        ClearStatusAndUpdateUI();
    }

    public void SendEmptyShareEventsAndUpdateUI()
    {
        Debug.Log("WwwPreviewController::SendEmptyShareEventsAndUpdateUI");
        // A share with no URL: capture is forced on and every field sent is empty, with play time
        // 0. The presenter-save round trip is skipped.
        isShareOwner = true;
        isPlaying = true;
        isStreamingMode = false;

        Debug.Log("[VRMeetingWebViewController::SendEmptyShareEventsAndUpdateUI] EnableCapture true");
        // Capture starts before the share is announced.
        EnableCapture(true);

        VRMeetingMultiplayerManager.instance.SendShareWebViewMessage(
            id,
            string.Empty,
            string.Empty,
            false,
            0);

        EventBus.TriggerEvent(new WebViewShareEvent(
            id,
            string.Empty,
            string.Empty,
            false));

        EventBus.TriggerEvent(new WebViewSharedBySelfEvent());
        EventBus.TriggerEvent(new WebViewStreamingModeChangedEvent(false));
        SendWebViewMaterialUpdatedEvent();

    }

    
    void OnStopAllMySharing(StopAllMySharingEvent theEvent)
    {
        Debug.Log("VRMeetingWebViewController::OnStopAllMySharing isCapture " + isCapture);
        // The event's immediately flag decides whether the local UI and state are reset too.
        SendUnShareMessagesAndEvents(theEvent.immediately);
    }

    void UnShareWebViewImmediately()
    {
        Debug.Log("[VRMeetingWebViewController::UnShareWebViewImmediately] isCapture " + isCapture);
        // Registered as the quit callback; it uses the immediate path, which skips the local
        // reset.
        SendUnShareMessagesAndEvents(true);
    }

    void OnExtraScreenClose(VRMeetingMultiplayerExtraScreenCloseEvent theEvent)
    {
        Debug.Log("VRMeetingWebViewController::OnExtraScreenClose");
        // Close events for other screens are ignored.
        if (theEvent.screenId != targetScreenId)
        {
            return;
        }

        // The presenter also notifies the others; a viewer only resets locally.
        if (isShareOwner)
        {
            SendUnShareMessagesAndEvents();
        }else
        {
            ClearStatusAndUpdateUI();
        }
    }

    void OnExtraScreenOwnerSetByOtherEvent(ExtraScreenOwnerSetByOtherEvent theEvent)
    {
        // Only logs; no state changes.
        Debug.Log("VRMeetingWebViewController::OnExtraScreenOwnerSetByOtherEvent: screenId: " + theEvent.screenId.ToString());
    }

    public void OnSetBigScreenPresenter(SetBigScreenPresenterEvent theEvent)
    {
        Debug.Log("[VRMeetingWebViewController::OnSetBigScreenPresenter] - webViewOwnerId:" + theEvent.data.webViewOwnerId);
        // An empty owner id means no presenter. The view is hidden and both streams stop, but
        // isPlaying and the other flags are left unchanged.
        if (theEvent.data.webViewOwnerId == string.Empty)
        {
            webViewActionsController.Show(false, true);

            EnableRenderer(false);

            //stop capture
            EnableCapture(false);
            return;
        }

        // Another user is presenter, so this client is a viewer. When the presenter id is the
        // local user's, nothing is done here because the share chain has already handled it.
        if(theEvent.data.webViewOwnerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
        {
            Debug.Log("[VRMeetingWebViewController::OnSetBigScreenPresenter] - me id:" + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            // If the share message arrived first, isPlaying is already true and the screen is
            // already open, so it is not opened again.
            if (!isPlaying)
            {
                Debug.Log("[VRMeetingWebViewController::OnSetBigScreenPresenter] - enable bigscreen and enable renderer");
                isPlaying = true;
                EventBus.TriggerEvent(new EnableDisableWebViewBigScreenObjEvent(true));
                EventBus.TriggerEvent(new SetExtraBigScreenFoldUnFoldEvent(true));
                EventBus.TriggerEvent(new WebViewActiveEvent(true, id, null, null));
            }
            else
            {
                Debug.Log("[VRMeetingWebViewController::OnSetBigScreenPresenter] - already receive the shareWebView message skip it");
            }
        }
    }

    public void OnReceiveShareWebView(VRMeetingMultiplayerShareWebViewEvent eventArg)
    {
        // Shares for other web view ids are ignored.
        if (!eventArg.webviewId.Equals(id))
        {
            return;
        }
        Debug.Log("[VRMeetingWebViewController::OnReceiveShareWebView] " + eventArg.Url + ", " + eventArg.ContentProvider + ", " + eventArg.IsLive + ", " + eventArg.playTime);

        // The constructor takes the provider first and the URL second; the third field is empty
        // and the last is 0.
        WebViewContentHandler.WebViewData shareData = new WebViewContentHandler.WebViewData(eventArg.ContentProvider
                                                                                            ,eventArg.Url
                                                                                            ,String.Empty
                                                                                            ,eventArg.IsLive
                                                                                            ,eventArg.playTime
                                                                                            ,0);
        nowSharedBookMarkData = shareData;
        
        // A received share always makes this client a viewer.
        isShareOwner = false;
        isPlaying = true;
        isStreamingMode = WebViewActionsUtil.IsVideoUrl(webView, nowSharedBookMarkData);

        // In streaming mode the viewer loads the URL itself. Otherwise the screen is only opened,
        // and OnWebViewMonitorReady later enables the renderer to receive the sharer's images.
        if (isStreamingMode)
        {
            ShowWebview(true, nowSharedBookMarkData.Url);
        }
        else
        {
            EventBus.TriggerEvent(new EnableDisableWebViewBigScreenObjEvent(true));
            EventBus.TriggerEvent(new SetExtraBigScreenFoldUnFoldEvent(true));
            EventBus.TriggerEvent(new WebViewActiveEvent(true, id, transform, nowSharedBookMarkData.Url));
            EventBus.TriggerEvent(new WwwUpdatePreviewUIEvent());
        }
    }

    public void UpdateUIMeterial()
    {
        // The work is deferred to a coroutine so it runs one frame later.
        StartCoroutine(UpdateUIMeterialImpl());
    }

    IEnumerator UpdateUIMeterialImpl()
    {
        // Waits one frame before announcing the material change.
        yield return null;
        // change material 
        EventBus.TriggerEvent(new WwwUpdatePreviewUIEvent());
        SendWebViewMaterialUpdatedEvent();
    }

    public void OnReceiveUnShareWebView(VRMeetingMultiplayerUnShareWebViewEvent eventArg)
    {
        // Ignored after destruction begins.
        if (isDestroy)
        {
            Debug.Log("[VRMeetingWebViewController::OnReceiveUnShareWebView] already destroyed return");
            return;
        }
        // The id "ALL" matches every controller as well as this one.
        if (!eventArg.webviewId.Equals(id) && !eventArg.webviewId.Equals("ALL"))
        {
            return;
        }

        // -1 means no layer was saved by CheckWebViewLayer, so the layer is left unchanged.
        if (oriWebViewLayer != -1)
        {
            webView.SetMeshLayer(oriWebViewLayer);
        }

        // isShareOwner and nowSharedBookMarkData are not touched here, and capture is not stopped;
        // only viewing state is cleared.
        isPlaying = false;
        isStreamingMode = false;
        Debug.Log("[VRMeetingWebViewController::OnReceiveUnShareWebView] EnableRenderer false");
        EnableRenderer(false);
        webViewActionsController.Show(false, true);
        
        EventBus.TriggerEvent(new WebViewActiveEvent(false, id, null, null));

        EventBus.TriggerEvent(new WwwUpdatePreviewUIEvent());
        SendWebViewMaterialUpdatedEvent();
    }

    
    private void EnableCaptureByContentProvider(string contentProvider)
    {
        // A known provider means viewers load the URL themselves, so capture stays off. An empty
        // provider turns capture on, and viewers receive images.
        if (!string.IsNullOrEmpty(contentProvider))
        {
            Debug.Log("[VRMeetingWebViewController::EnableCaptureByContentProvider] ContentProvider is " + contentProvider + " disable capture");
            EnableCapture(false);
        }
        else
        {
            Debug.Log("[VRMeetingWebViewController::EnableCaptureByContentProvider] ContentProvider cannot identify, EnableCapture true");
            EnableCapture(true);
        }
    }

    public void ShowWebview(bool isShow, string url)
    {
        if (isDestroy)
        {
            Debug.Log("[VRMeetingWebViewController::OnWebViewShow] already destroyed return");
            return;
        }
        
        Debug.Log("[VRMeetingWebViewController::OnWebViewShow]");

        // Hiding needs no initialized view, so it is done directly.
        if (!isShow)
        {
            webViewActionsController.Show(false, true);
            return;
        }
        
        // An uninitialized view is initialized first. The handler captures isShow and url, and
        // shows the view once initialization completes.
        if (!webView.IsInitialized())
        {
            webView.initialized += new EventHandler((sender, e) =>
            {
                Debug.Log("[VRMeetingWebViewController::initialized] on initailized");
                webView.titleChanged += OnTitleChanged;
                ShowWebViewImpl(isShow, url);
            });
            webView.Init(null);
        }
        else
        {
            ShowWebViewImpl(isShow, url);
        }
    }

    private bool ShouldShowScreenTutorial()
    {
        bool IN_MEETING_WEBVIEW_INTERACTION = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.alwaysShowTutorial;
        bool DEMO_MODE_ON = VRMeetingDataManager.instance.PersonalSavedData.CurrentData.setting.demoMode;
        // True when the saved progress flag is unset, or when the tutorial has not been shown yet
        // in this instance and always-show or demo mode is on. For example, progress set,
        // hasShowTutorial false and demo on gives true.
        return !VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingWebviewInteraction ||
               (!hasShowTutorial && (IN_MEETING_WEBVIEW_INTERACTION || DEMO_MODE_ON));
    }

    private void ShowScreenTutorial()
    {
        Debug.Log("Show webview screen Overlay Tutorial on " + gameObject);
        // The interactable is searched for among the children; if none is found, only an error is
        // logged.
        ScreenContentInteractable screenContentInteractable = GetComponentInChildren<ScreenContentInteractable>();
        if (null == screenContentInteractable) { Debug.LogError("Cannot find ScreenContentInteractable inside"); return; }
        screenContentInteractable.SetOverlayTutorialActive(true);

        hasShowTutorial = true;
        // The progress flag is saved to the server only the first time it is set.
        if (!VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingWebviewInteraction)
        {
            VRMeetingDataManager.instance.PersonalSavedData.CurrentData.progress.progressInMeetingWebviewInteraction = true;
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer();
        }
    }

    private void ShowWebViewImpl(bool isShow, string url)
    {
        Debug.Log("[VRMeetingWebViewController::ShowWebViewImpl]");
        // Opens and unfolds the big screen, then announces the active view with its transform and
        // URL.
        EventBus.TriggerEvent(new EnableDisableWebViewBigScreenObjEvent(true));
        EventBus.TriggerEvent(new SetExtraBigScreenFoldUnFoldEvent(true));
        EventBus.TriggerEvent(new WebViewActiveEvent(isShow, id, transform, url));
        EventBus.TriggerEvent(new WwwUpdatePreviewUIEvent());

        SendWebViewMaterialUpdatedEvent();

        // Applies the screen layer after showing, in case capture or streaming mode is on.
        CheckWebViewLayer();
    }

    public bool IsCapture()
    {
        return isCapture;
    }

    public bool IsRendererOpen()
    {
        return isRender;
    }

    public void EnableCapture(bool isCapture)
    {
        // Unchanged values return at once. CheckIsAlive depends on this and forces false before
        // true to restart.
        if (this.isCapture == isCapture)
        {
            Debug.Log("[VRMeetingWebViewController::EnableCapture] not change value return!!" + isCapture);
            return;
        }
        this.isCapture = isCapture;

        // Runs after the flag is set, because CheckWebViewLayer reads isCapture.
        CheckWebViewLayer();
        
        if (isCapture)
        {
            // The room is rebuilt on each start, so it follows the current meeting room.
            string area = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.area;
            room = area + VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;

            Debug.Log("[VRMeetingWebViewController::EnableCapture] RoomId: " + room);

            // The capture render texture gets the current view before sending starts.
            captureRT.SetWebView(webView);
            capture.StartSendImage(room, token, webViewRenderer.enableEncryption);
            // The cursor sync id is the room plus "share"; EnableRenderer uses the same id on the
            // receiving side.
            webView.GetComponent<CursorPresenter>().SetSyncId(room + "share");
            webView.GetComponent<CursorPresenter>().SetStartSync(true);
        }
        else
        {
            webView.GetComponent<CursorPresenter>().SetStartSync(false);
            capture.StopSendImage();
        }
    }

    void CheckWebViewLayer()
    {
        // With neither capture nor streaming, the saved layer is restored if one was recorded. -1
        // means none has been saved yet.
        if ((!isCapture) && (!isStreamingMode))
        {
            if (oriWebViewLayer != -1)
            {
                webView.SetMeshLayer(oriWebViewLayer);
            }
            return;
        }

        // Saves the current layer from the webView field, then moves the static active view onto
        // the named "WebViewScreen" layer.
        oriWebViewLayer = webView.GetMeshLayer();
        
        int layer = LayerMask.NameToLayer("WebViewScreen");
        if (WebViewActionsController.ActiveWebView != null)
        {
            WebViewActionsController.ActiveWebView.SetMeshLayer(layer);
        }
    }

    public void EnableRenderer(bool isRender)
    {
        // Unchanged values return at once, like EnableCapture.
        if (this.isRender == isRender)
        {
            Debug.Log("[VRMeetingWebViewController::EnableRenderer] not change value return!!" + isRender);
            return;
        }
        this.isRender = isRender;

        if (isRender)
        {
            // Uses the same room as capture, so a viewer receives what the sharer sends.
            string area = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.area;
            room = area + VRMeetingDataManager.instance.SessionData.CurrentMeetingRoomData.RoomId;

            Debug.Log("[VRMeetingWebViewController::EnableRenderer] RoomId: " + room);

            webViewRenderer.StartGetTexture(room, token, webViewRenderer.enableEncryption);
            webViewRenderer.GetComponent<CursorPresenter>().SetSyncId(room + "share");
            webViewRenderer.GetComponent<CursorPresenter>().SetStartSync(true);

            // Saves the web view's layer before the renderer is moved to the screen layer.
            // Disabling puts that saved value on the renderer.
            this.oriWebViewRendererLayer = webView.GetMeshLayer();
            int layer = LayerMask.NameToLayer("WebViewScreen");
            webViewRenderer.SetMeshLayer(layer);
        }
        else
        {
            if (oriWebViewRendererLayer != -1)
            {
                webViewRenderer.SetMeshLayer(oriWebViewRendererLayer);
            }
            // Restores the renderer layer before stopping the texture and the cursor sync.
            webViewRenderer.StopGetTexture(false);
            webViewRenderer.GetComponent<CursorPresenter>().SetStartSync(false);
        }
    }

    void OnTitleChanged(object sender, string title)
    {
        // Only logs the new title.
        Debug.Log("[VRMeetingWebViewController::OnTitleChanged] title: " + title);
    }

    private void OnWebViewMonitorReady(WebViewMonitorReadyEvent theEvent)
    {
        Debug.Log("[VRMeetingWebViewController][OnWebViewMonitorReady]");
        if (isDestroy)
        {
            Debug.Log("[VRMeetingWebViewController::OnWebViewMonitorReady] already destroyed return");
            return;
        }

        // Nothing is shown unless a share is active.
        if (!isPlaying)
        {
            Debug.Log("[VRMeetingWebViewController::OnWebViewMonitorReady] not in isPlaying mode return");
            return;
        }

        Debug.Log("[VRMeetingWebViewController::OnWebViewMonitorReady] show isStreamingMode:" + isStreamingMode);

        ShouldShowScreenTutorial();

        // A presenter without a web view falls back to receiving through the renderer.
        if (isShareOwner && webView == null)
        {
            EnableRenderer(true);
            return;
        }

        // Rebinds to the current object's view and makes it the static active view.
        webView = webViewObj.GetComponent<WebView>();
        WebViewActionsController.SetActiveWebView(webView);

        // The curve flag is set to true here whatever isCurveScreen holds.
        webViewActionsController.SetIsCurveScreen(true);
        
        // Streaming: every client shows the page and the renderer is off. Otherwise the presenter
        // shows the page and does not render, while a viewer hides it and turns the renderer on.
        if (isStreamingMode)
        {
            webViewActionsController.Show(true, true);
            EnableRenderer(false);
        }else
        {
            webViewActionsController.Show(isShareOwner, true);
            EnableRenderer(!isShareOwner);
        }

        // The presenter, or any client in streaming mode, loads the shared URL at the shared play
        // time with zoom reset to 1.
        if (isShareOwner || isStreamingMode)
        {
            WebViewActionsUtil.SetWebViewToFreedomMode(webView, false);
            WebViewActionsUtil.SetWebViewToPreviewMode(webView, false);
            WebViewActionsUtil.SetWebViewVideoPlayTime(webView, nowSharedBookMarkData.PlayTime);
            webView.SetInteractive(true);
            webView.SetUrl(nowSharedBookMarkData.Url, false);
            webView.Zoom(1f);
        }
    }

    private void OnGetCurrentExtraBigScreenDataResult(SetExtraBigScreenDataEvent theEvent)
    {
        Debug.Log("[VRMeetingWebViewController][OnGetCurrentExtraBigScreenDataResult] data.status" + theEvent.data.status + ", curStatus:");
        // Only status 1 opens the screen. Other statuses are ignored.
        if (theEvent.data.status == 1)
        {
            EventBus.TriggerEvent(new EnableDisableWebViewBigScreenObjEvent(true));
            // Unfolding is sent a frame after the enable event.
            StartCoroutine(SendWebViewBigScreenStatusEvent(true));
        }
    }

    IEnumerator SendWebViewBigScreenStatusEvent(bool unfold)
    {
        // The unfold argument is not read; unfolding is always requested.
        yield return null; // wait for next frame
        EventBus.TriggerEvent(new SetExtraBigScreenFoldUnFoldEvent(true));
    }

    private void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent inEvent)
    {
        Debug.Log("[VRMeetingWebViewController][OnOtherPlayerJoinedRoom] userId: " + inEvent.userId);

        // Only the presenter answers new players.
        if (!isShareOwner)
        {
            return;
        }

        // only really WebView need to send
        if (!isStreamingMode)
        {
            return;
        }

        // Null after ClearStatusAndUpdateUI.
        if (nowSharedBookMarkData == null)
        {
            return;
        }

        // An empty time counts as 0. Non-empty text goes through float.Parse, which uses the
        // current culture and throws on text that is not a number.
        Action<string> getCurrentYouTubeVideoTimeCallback = (string strCurrentTime) =>
        {
            float curr_time = 0;
            if (string.IsNullOrEmpty(strCurrentTime))
            {
                Debug.Log("getCurrentYouTubeVideoTimeCallback strCurrentTime is null");
            } else
            {
                curr_time = float.Parse(strCurrentTime);
            }
            Debug.Log("getCurrentYouTubeVideoTimeCallback strCurrentTime is " + curr_time);
            // wait few second to send message to new login user
            StartCoroutine(WaitFewSecondToSendNowSharedWebViewMessageToSpecialUser(inEvent.userId, curr_time));
        };

        // The callback runs only while streaming mode holds, which the checks above already
        // require.
        GetCurrentYouTubeVideoTime(getCurrentYouTubeVideoTimeCallback);

    }

    IEnumerator WaitFewSecondToSendNowSharedWebViewMessageToSpecialUser(string userId, float seekTime)
    {
        // Waits 3 s before sending to the new user.
        yield return new WaitForSeconds(3.0f);

        Debug.Log("[VRMeetingWebViewController][WaitFewSecondToSendNowSharedWebViewMessageToSpecialUser] 3 second after - userId: " + userId);
        // Adds 5 s to the owner's time; for example, 120 becomes 125. This changes the shared
        // data, so later sends also carry the new value.
        nowSharedBookMarkData.PlayTime = seekTime + 5; // few seconds after after seek time from owner
        SendNowSharedWebViewMessageToSpecialUser(userId);
    }

    //
    //  volume number integer (0 ~ 100)
    //  if (player.setVolume) player.setVolume(someNumberBetween0and100);
    //
    // js for youtube video player as a reference
    public void SetVolume(int volume)
    {
        // The static active view is used, not the webView field.
        if (WebViewActionsController.ActiveWebView == null)
        {
            Debug.Log("[VRMeetingWebViewController::SetVolume] webView is null");
            return;
        }

        // Only video content is adjusted; otherwise nothing happens.
        if (isStreamingMode)
        {
            Debug.Log("[VRMeetingWebViewController::SetVolume] is video content");
            WebViewActionsUtil.SetWebViewVideoVolume(WebViewActionsController.ActiveWebView, volume);
        }
    }

    //
    // volume number integer (0 ~ 100)
    // if (player.getVolume) return player.getVolume();
    //
    // js for youtube video player as a reference
    public void GetVolume(Action<string> resultCallback)
    {
        // A missing view answers the callback with an empty string.
        if (webView == null)
        {
            Debug.Log("[VRMeetingWebViewController::GetVolume] webView is null");
            resultCallback(string.Empty);
            return;
        }

        // When not in streaming mode, the callback is never invoked, so callers must not wait on
        // it.
        if (isStreamingMode)
        {
            string evalJS = string.Format("getVolume();");

            Debug.Log("[VRMeetingWebViewController::GetVolume] isStreamingMode, evalJS: " + evalJS);
            // youtube video player support
            WebViewActionsUtil.GetWebViewVideoVolume(WebViewActionsController.ActiveWebView, resultCallback);
        }
    }

    //
    // time number integer (second)
    // if (player.getCurrentTime) return player.getCurrentTime();
    //
    // js for youtube video player as a reference
    public void GetCurrentYouTubeVideoTime(Action<string> resultCallback)
    {
        // With no active view, the callback gets an empty string, which OnOtherPlayerJoinedRoom
        // treats as time 0.
        if (WebViewActionsController.ActiveWebView == null)
        {
            Debug.Log("[VRMeetingWebViewController::GetCurrentYouTubeVideoTime] webView is null");
            resultCallback(string.Empty);
            return;
        }
        
        // Outside streaming mode, the callback is not called.
        if (isStreamingMode)
        {
            Debug.Log("[VRMeetingWebViewController::GetCurrentYouTubeVideoTime] is Video content");
            // youtube video player support
            WebViewActionsUtil.GetWebViewCurrentVideoTime(WebViewActionsController.ActiveWebView, resultCallback);
        }
    }

    private void OnHostControlBeRequestedToLockShareEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent inEvent)
    {
        Debug.Log("[VRMeetingWebViewController::OnHostControlBeRequestedToLockShareEvent] isLock: " + inEvent.isLock);
        // The lock state is stored even when this client is not sharing, so IsHostLocked reflects
        // it.
        isHostLocked = inEvent.isLock;

        // A presenter under a lock stops sharing with a full local reset.
        if (isShareOwner && isHostLocked)
        {
            SendUnShareMessagesAndEvents();
        }

        // The preview UI is refreshed whether or not anything was unshared.
        EventBus.TriggerEvent(new VRMeeting.Events.WwwUpdatePreviewUIEvent());
    }

    void WebViewOnApplicationPause(bool pause)
    {
        // Runs the same way whatever the pause value is.
        if (WebViewActionsController.ActiveWebView == null)
        {
            Debug.Log("[VRMeetingWebViewController::WebViewOnApplicationPause] webView is null");
            return;
        }

        webView = webViewObj.GetComponent<WebView>();
        WebViewActionsController.SetActiveWebView(webView);

        // Loads a blank page on the active view before unsharing.
        WebViewActionsController.ActiveWebView.SetUrl("about:blank", false);

        // Does nothing beyond the blank page unless this client is presenter.
        SendUnShareMessagesAndEvents();
    }

    public Material GetShareMaterial()
    {
        // With capture or streaming on, the material comes from the web view. Otherwise it comes
        // from the renderer, and only once it has started; in every other case the result is null.
        if (isCapture || isStreamingMode)
        {
            if (WebViewActionsController.ActiveWebView == null)
            {
                Debug.Log("[VRMeetingWebViewController::GetShareMaterial][isCapture] webView is null, return null");
                return null;
            }
            return webView.GetShareMaterial();
        }
        else
        {
            if (!webViewRenderer.IsStarted())
            {
                Debug.Log("[VRMeetingWebViewController::GetShareMaterial][isRender] webViewRenderer is not started, return null");
                return null;
            }
            return webViewRenderer.GetShareMaterial();
        }
    }

    private void SendWebViewMaterialUpdatedEvent()
    {
        // The material may be null, and the event is sent anyway.
        Material myMaterial = GetShareMaterial();
        EventBus.TriggerEvent(new WebViewMaterialUpdatedEvent(id, myMaterial));
    }

    private void OnGetWebViewMaterial(GetWebViewMaterialEvent theEvent)
    {
        // Requests for other web view ids are ignored.
        if (!theEvent.webviewId.Equals(id))
        {
            Debug.Log("[VRMeetingWebViewController::OnGetWebViewMaterial] webViewid is not equal, event id: " + theEvent.webviewId + ", this:" + id);
            return;
        }
        SendWebViewMaterialUpdatedEvent();
    }

    //test
    public bool isShowTest;
    bool show;
    public bool isRendererTest = false;
    bool renderTo = false;
    public bool isCaptureTest = false;
    bool isCaptured = false;
    int count = 0;

    /// <summary>
    /// -1 means no layer has been saved; the restore steps skip it.
    /// </summary>
    private int oriWebViewLayer = -1;
    /// <summary>
    /// Set when the renderer starts and put back on the renderer when it stops; -1 means not yet
    /// saved.
    /// </summary>
    private int oriWebViewRendererLayer = -1;
    /// <summary>
    /// Inspector test toggles: changing isCaptureTest or isRendererTest calls EnableCapture or
    /// EnableRenderer once per change, and isShowTest only logs.
    /// </summary>
    void Update()
    {
        if(isShowTest != show)
        {
            Debug.Log("TriggerEvent OnWebViewShow show:" + isShowTest);
            show = isShowTest;
        }
        if ((isCaptureTest != isCaptured))
        {
            Debug.Log("capture:" + isCaptureTest);
            EnableCapture(isCaptureTest);
            isCaptured = isCaptureTest;
        }

        if (isRendererTest != renderTo)
        {
            Debug.Log("renderTo:" + isRendererTest);
            EnableRenderer(isRendererTest);
            renderTo = isRendererTest;
        }
    }
}
