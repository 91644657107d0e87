/*
 * Drives the version-check overlay of the non-VR viewer. It listens on the EventBus for
 * NewLobbyVersionCheckEvent, stores the event's display type in latestDisplayType, fills the
 * view's texts and button visibility for that type, and shows or hides the UI root. The button
 * handlers read the same latestDisplayType to choose a download link, or to raise the Mac updater
 * event, and they close the overlay by broadcasting a Close event that comes back through the same
 * listener. Every visibility change is rebroadcast as ViewerModeVersionCheckCanvasUiVisibleEvent.
 * With isPortrait set, version-check events are ignored and only the canvas scaler follows
 * orientation changes.
 */
using CommonComponent;
using RenderHeads.Media.AVProVideo;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.NewLobby.Events.UI;
using VRMeeting.NewLobby.Events.UI.Group;
using VRMeeting.NoneVR;
using VRMeeting.NoneVR.Nameplate;
using VRMeeting.NoneVR.ViewerModeGesture;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// Concrete canvas controller whose view arrives through SetMenuView; it keeps its state in
    /// latestDisplayType and the cached view, so it needs no menu model.
    /// </summary>
    public class VersionCheckCavnasController : ViewerModeCanvasController
    {
        // Serialized fields
        [SerializeField] bool isPortrait = false;
        /// <summary>
        /// Scaler whose reference resolution UpdateCanvasScaleMatch swaps; if it is left
        /// unassigned, orientation changes have no effect on this canvas.
        /// </summary>
        [SerializeField] CanvasScaler uiCanvasScaler;

        // Cached references
        VersionCheckCavnasView versionCheckView = null;

        // Local runtime states
        VersionCheckOverlayDisplayType latestDisplayType;

        /// <summary>
        /// Read in this class only by the log lines of the confirm and cancel handlers.
        /// </summary>
        public bool IsToggleChecked { get; set; } = false;

        /// <summary>
        /// Caches the view cast to VersionCheckCavnasView. If the view is of another type the cast
        /// yields null, and the event handler then logs an error instead of opening anything. It
        /// also sets the fixed uiId that the base class exposes.
        /// </summary>
        protected override void SetMenuView(Menu.MenuView view)
        {
            versionCheckView = view as VersionCheckCavnasView;

            uiId = 13;
        }

        /// <summary>
        /// Left empty on purpose: there is no model to build for this canvas.
        /// </summary>
        protected override void CreateMenuModel() { }

        /// <summary>
        /// Listeners exist only while the component is enabled, paired with OnDisable. The scale
        /// match also runs here, so a canvas enabled after an orientation change still gets the
        /// right reference resolution without waiting for the next change event.
        /// </summary>
        private void OnEnable()
        {
            // Register event listeners
            EventBus.StartListeningEvent<NewLobbyVersionCheckEvent>(OnNewLobbyVersionCheckEvent);
            EventBus.StartListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
            UpdateCanvasScaleMatch();
        }

        /// <summary>
        /// Removes the same two handlers, so a disabled or destroyed canvas no longer reacts to bus
        /// events or touches its view.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<NewLobbyVersionCheckEvent>(OnNewLobbyVersionCheckEvent);
            EventBus.StopListeningEvent<ViewerModeUiOrientationChangeEvent>(OnViewerModeUiOrientationChangeEvent);
        }

        /// <summary>
        /// Adds a broadcast to the base toggle. The event fires on every call with the requested
        /// value, even when the root object was already in that state and the base call changed
        /// nothing.
        /// </summary>
        public override void SetUiRootActive(bool value)
        {
            Debug.Log("[VersionCheckCavnasController::SetUiRootActive] value:" + value);

            base.SetUiRootActive(value);

            // Broadcast version check UI visibility
            EventBus.TriggerEvent(new ViewerModeVersionCheckCanvasUiVisibleEvent(value));
        }

        /// <summary>
        /// Confirm button entry point. It always takes the PC confirm path, whatever the layout or
        /// runtime platform.
        /// </summary>
        public void OnConfirmdClick()
        {
            Debug.Log("[VersionCheckCavnasController::OnConfirmdClick] isPortrait:" + isPortrait + ", isChecked:" + IsToggleChecked);
            OnPcConfirmClick();
        }

        /// <summary>
        /// Cancel button entry point. It delegates to OnPcCancelClick, which closes the overlay
        /// through the bus rather than hiding it directly.
        /// </summary>
        public void OnCancelClick()
        {
            Debug.Log("[VersionCheckCavnasController::OnCancelClick] isPortrait:" + isPortrait + ", isChecked:" + IsToggleChecked);
            OnPcCancelClick();
        }

        /// <summary>
        /// Opens the general download link, choosing the China link when Version.IsChinaSku is
        /// true. It does not close the overlay.
        /// </summary>
        public void OnLinkClick()
        {
            Debug.Log("[VersionCheckCavnasController::OnLinkClick] isPortrait:" + isPortrait);
            if (Version.IsChinaSku)
            {
                Debug.Log("[VersionCheckCavnasController::OnLinkClick] : CN");
                Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
            }
            else
            {    
                Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFB);
            }
        }

        public void OnCheckBoxSelect(bool isCheck)
        {
            Debug.Log("[VersionCheckCavnasController::OnCheckBoxSelect] isCheck:" + isCheck);
        }

        /// <summary>
        /// Central handler. Open fills the view for the event's type and then shows the root; Close
        /// hides it. Events are dropped in portrait layout or when null. The display type is stored
        /// before the view check, so the click handlers act on it even when the view is missing.
        /// </summary>
        private void OnNewLobbyVersionCheckEvent(NewLobbyVersionCheckEvent theEvent)
        {
            if (!IsTargetPlatform() || theEvent == null)
            {
                return;
            }

            // Backup latest status
            latestDisplayType = theEvent.overlayDisplayType;

            Debug.Log("[VersionCheckCavnasController::OnNewLobbyVersionCheckEvent] type:" + theEvent.overlayDisplayType
                + ", method:" + theEvent.overlayDisplayMethod);

            // With no cached view nothing is shown or hidden and only an error is logged. Display
            // methods other than Open and Close match no case and have no effect.
            if (versionCheckView != null && theEvent != null)
            {
                switch (theEvent.overlayDisplayMethod)
                {
                    // The view is filled before the root is activated, so the overlay shows the
                    // texts for the new type rather than those of the previous one.
                    case VersionCheckOverlayDisplayMethod.Open:
                        // Set up the window content
                        HandleVersionCheckPcUi();
                        SetUiRootActive(true);
                        break;

                    // Closing the ServerVersion overlay stores today's date as the "maybe later"
                    // date. Both confirm and cancel reach this path, because each of them closes
                    // by sending a Close event that carries latestDisplayType. Closing IconHint or
                    // ClientVersion saves nothing.
                    case VersionCheckOverlayDisplayMethod.Close:

                        // Save date if maybe later click
                        if (theEvent.overlayDisplayType == VersionCheckOverlayDisplayType.ServerVersion)
                        {
                            VersionCheckMaybeLaterSave();
                        }

                        SetUiRootActive(false);
                        break;
                }
            }
            else
            {
                Debug.LogError("[VersionCheckCavnasController::OnNewLobbyVersionCheckEvent] Unexpect case.");
            }
        }

        // Save date if maybe later click
        private void VersionCheckMaybeLaterSave()
        {
            Debug.Log("[VersionCheckCavnasController::VersionCheckMaybeLaterSave]");
            // Writes only when both the personal saved data and its TotalData exist; otherwise the
            // date is not stored and nothing is logged beyond the entry line.
            if (VRMeetingDataManager.instance.PersonalSavedData != null 
                && VRMeetingDataManager.instance.PersonalSavedData.TotalData != null)
            {
                Debug.Log("[VersionCheckCavnasController::VersionCheckMaybeLaterSave]: SaveDataToServer");
                // The date is taken from the local clock and formatted as a four-digit year, a
                // two-digit month and a two-digit day separated by slashes.
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.VersionCheckLaterDate = System.DateTime.Now.ToString("yyyy/MM/dd");
                // Pushes the updated saved data to the server, passing null as the sole argument.
                VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(null);
            }            
        }

        /// <summary>
        /// Configures the view from latestDisplayType. ClientVersion shows the blocking title and
        /// message with only the update button, so the user has no way to dismiss it here.
        /// ServerVersion and IconHint show the non-blocking texts with both the update and "not
        /// now" buttons. The link and "don't show again" parts are hidden in every listed case. The
        /// texts come from LanguageManager keys, so changing the wording means editing the
        /// localization data, not this code.
        /// </summary>
        private void HandleVersionCheckPcUi()
        {
            if (versionCheckView == null)
            {
                Debug.LogError("[VersionCheckCavnasController::HandleVersionCheckPcUi] View is null.");
                return;
            }

            // An unlisted type only logs a warning and leaves the view holding whatever it showed
            // before.
            switch (latestDisplayType)
            {
                // The cancel button is hidden here, and confirm sends no Close for this type, so
                // the overlay stays up after the link opens.
                case VersionCheckOverlayDisplayType.ClientVersion:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_Block"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_Block"));                    
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(false, "");
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                // ServerVersion and IconHint are filled identically. They differ only in that
                // closing from ServerVersion saves the later date, and in that confirm on macOS
                // takes the updater path only for ServerVersion.
                case VersionCheckOverlayDisplayType.ServerVersion:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_NonBlock"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_NonBlock"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_NotNow"));
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                case VersionCheckOverlayDisplayType.IconHint:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_NonBlock"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_NonBlock"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_NotNow"));
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                default:
                    Debug.LogWarning("[VersionCheckCavnasController::HandleVersionCheckPcUi] Unexpect case.");
                    break;
            }
        }

        /// <summary>
        /// Acts on the stored display type, not on anything read from the view. ClientVersion opens
        /// the download link and leaves the overlay open. ServerVersion opens the link, or on macOS
        /// requests the Mac updater, and then closes. IconHint opens the link and then closes. Any
        /// other type does nothing.
        /// </summary>
        private void OnPcConfirmClick()
        {
            if (latestDisplayType == VersionCheckOverlayDisplayType.ClientVersion)
            {
                // China SKU builds get the CN download link; every other build gets the general
                // one. The same choice is repeated in each branch below.
                if (Version.IsChinaSku)
                {
                    Debug.Log("[VersionCheckCavnasController::OnPcConfirmClick]:ClientVersion : CN");
                    Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
                }
                else
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFB);
                }    
            }
            else if (latestDisplayType == VersionCheckOverlayDisplayType.ServerVersion)
            {
                // On Mac, request the Mac updater instead of opening the download link
                if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
                {                   
                    // Both the macOS player and the macOS editor take this path, so running in the
                    // editor on a Mac raises the updater event instead of opening a browser.
                    Debug.Log("[VersionCheckCavnasController::OnPcConfirmClick] Mac platform.");
                    Events.ViewerMode.ViewerModeOpenMacUpdaterDmgEvent macUpdaterDmgEvent = new Events.ViewerMode.ViewerModeOpenMacUpdaterDmgEvent();
                    EventBus.TriggerEvent(macUpdaterDmgEvent);
                }
                else
                {
                    // Windows and other non-macOS players open a download link, with the same
                    // China SKU choice as the other branches.
                    if (Version.IsChinaSku)
                    {
                        Debug.Log("[VersionCheckCavnasController::OnPcConfirmClick] CN");
                        Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
                    }
                    else
                    {
                        Debug.Log("[VersionCheckCavnasController::OnPcConfirmClick] Global");
                        Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFB);
                    }
                }
                // Close current UI process
                EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType, VersionCheckOverlayDisplayMethod.Close, VersionCheckOverlayTarget.All));
            }
            else if (latestDisplayType == VersionCheckOverlayDisplayType.IconHint)
            {
                // IconHint never takes the Mac updater path, even on macOS; it always opens a link
                // before closing.
                if (Version.IsChinaSku)
                {
                    Debug.Log("[VersionCheckCavnasController::OnPcConfirmClick]:IconHint : CN");
                    Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
                }
                else
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFB);
                }
                // Close current UI process
                EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType, VersionCheckOverlayDisplayMethod.Close, VersionCheckOverlayTarget.All));
            }
        }

        /// <summary>
        /// Closes by broadcasting a Close event for all targets instead of hiding the root. The
        /// listener in this class, and any other listener of that event, handles it. For
        /// ServerVersion this also stores the "maybe later" date.
        /// </summary>
        public void OnPcCancelClick()
        {
            EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType,
                                                                    VersionCheckOverlayDisplayMethod.Close,
                                                                    VersionCheckOverlayTarget.All));
        }

        private void HandleVersionCheckAndroidUi()
        {
            if (versionCheckView == null)
            {
                Debug.LogError("[VersionCheckCavnasController::HandleVersionCheckAndroidUi] View is null.");
                return;
            }

            switch (latestDisplayType)
            {
                case VersionCheckOverlayDisplayType.ClientVersion:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_Block"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_Block"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(false, "");
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                case VersionCheckOverlayDisplayType.ServerVersion:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_NonBlock"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_NonBlock"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_NotNow"));
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                case VersionCheckOverlayDisplayType.IconHint:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_NonBlock"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_NonBlock"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_NotNow"));
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                default:
                    Debug.LogWarning("[VersionCheckCavnasController::HandleVersionCheckAndroidUi] Unexpect case.");
                    break;
            }
        }

        private void OnAndroidConfirmClick()
        {
            if (latestDisplayType == VersionCheckOverlayDisplayType.ClientVersion)
            {
                if (Version.IsChinaSku)
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
                }
                else
                {
                    Application.OpenURL(NoneVRPlayerUtils.IsInstallFromGoogleStore() ?
                                                      UrlUtils.VersionCheckDownloadGoogleStoreLinkVFB :
                                                      UrlUtils.VersionCheckDownloadGeneralLinkVFB);
                }                
            }
            else if (latestDisplayType == VersionCheckOverlayDisplayType.ServerVersion ||
                     latestDisplayType == VersionCheckOverlayDisplayType.IconHint)
            {
                if (Version.IsChinaSku)
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadGeneralLinkVFBCN);
                }
                else
                {
                    Application.OpenURL(NoneVRPlayerUtils.IsInstallFromGoogleStore() ?
                                                      UrlUtils.VersionCheckDownloadGoogleStoreLinkVFB :
                                                      UrlUtils.VersionCheckDownloadGeneralLinkVFB);
                }

                // Close current UI process
                EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType, VersionCheckOverlayDisplayMethod.Close, VersionCheckOverlayTarget.All));
            }
            else 
            {
                EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType,
                                                                        VersionCheckOverlayDisplayMethod.Close,
                                                                        VersionCheckOverlayTarget.All));
            }  
        }

        /// <summary>
        /// Broadcasts the same Close event as OnPcCancelClick, with the same later-date save when
        /// the stored type is ServerVersion.
        /// </summary>
        public void OnAndroidCancelClick()
        {
            EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType,
                                                                    VersionCheckOverlayDisplayMethod.Close,
                                                                    VersionCheckOverlayTarget.All));
        }

        private void HandleVersionCheckIosUi()
        {
            if (versionCheckView == null)
            {
                Debug.LogError("[VersionCheckCavnasController::HandleVersionCheckIosUi] View is null.");
                return;
            }

            switch (latestDisplayType)
            {
                case VersionCheckOverlayDisplayType.ClientVersion:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_Block"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_Block"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(false, "");
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                case VersionCheckOverlayDisplayType.ServerVersion:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_NonBlock"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_NonBlock"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_NotNow"));
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                case VersionCheckOverlayDisplayType.IconHint:
                    versionCheckView.SetTitle(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_VersionCheck_Title_NonBlock"));
                    versionCheckView.SetInfo(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Message_VersionCheck_NonBlock"));
                    versionCheckView.SetLink(false, "");
                    versionCheckView.SetConfirmButton(true, LanguageManager.Instance.GetTextValue("STRING_Viewer_VersionCheck_UpdateButton"));
                    versionCheckView.SetCancelButton(true, LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_NotNow"));
                    versionCheckView.SetDontShowAgain(false, "");
                    break;

                default:
                    Debug.LogWarning("[VersionCheckCavnasController::HandleVersionCheckIosUi] Unexpect case.");
                    break;
            }
        }

        private void OnIosConfirmClick()
        {
            if (latestDisplayType == VersionCheckOverlayDisplayType.ClientVersion)
            {
                if (Version.IsChinaSku)
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadIOSLinkVFBCN);
                }
                else
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadIOSLinkVFB);
                }
            }
            else if (latestDisplayType == VersionCheckOverlayDisplayType.ServerVersion ||
                     latestDisplayType == VersionCheckOverlayDisplayType.IconHint)
            {
                if (Version.IsChinaSku)
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadIOSLinkVFBCN);
                }
                else
                {
                    Application.OpenURL(UrlUtils.VersionCheckDownloadIOSLinkVFB);
                }

                // Close current UI process
                EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType, VersionCheckOverlayDisplayMethod.Close, VersionCheckOverlayTarget.All));
            }
            else 
            {
                EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType,
                                                                        VersionCheckOverlayDisplayMethod.Close,
                                                                        VersionCheckOverlayTarget.All));
            }
        }

        /// <summary>
        /// Sends the same Close broadcast as the other cancel handlers, so hiding and saving go
        /// through the shared event listener.
        /// </summary>
        public void OnIosCancelClick()
        {
            EventBus.TriggerEvent(new NewLobbyVersionCheckEvent(latestDisplayType,
                                                                    VersionCheckOverlayDisplayMethod.Close,
                                                                    VersionCheckOverlayTarget.All));
        }

        /// <summary>
        /// Re-runs the scale match on every orientation change. Nothing from the event itself is
        /// used; the current orientation is read from VRMeeting2DMenuManager.
        /// </summary>
        private void OnViewerModeUiOrientationChangeEvent(ViewerModeUiOrientationChangeEvent theEvent)
        {
            UpdateCanvasScaleMatch();
        }

        /// <summary>
        /// Acts only for the portrait layout, on a mobile phone, with a scaler in Expand mode. It
        /// then swaps the reference resolution to follow the orientation: 640x360 in landscape and
        /// 360x640 otherwise, which keeps the same 16:9 aspect with the axes swapped. In every
        /// other case the scaler is left untouched.
        /// </summary>
        private void UpdateCanvasScaleMatch()
        {
            if (uiCanvasScaler == null)
            {                
                return;
            }

            // Non-portrait layouts keep the reference resolution set in the inspector.
            if (!isPortrait)
            {
                return;
            }

            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone &&
                uiCanvasScaler.screenMatchMode == CanvasScaler.ScreenMatchMode.Expand)
            {
                // In Expand mode the canvas scales by the smaller of the width and height ratios.
                // A 1920x1080 landscape screen against 640x360 gives min(3, 3) = 3. The same
                // screen held upright at 1080x1920 against 360x640 also gives 3.
                uiCanvasScaler.referenceResolution = (VRMeeting2DMenuManager.UiOrientation == ViewerModeUiOrientation.Landscape) ?
                    new Vector2(640, 360) : new Vector2(360, 640);
            }
        }

        /// <summary>
        /// Gate for version-check events. It returns false for the portrait layout and true
        /// otherwise; it never tests the runtime platform.
        /// </summary>
        private bool IsTargetPlatform()
        {
            if (isPortrait)
            {
                // Not needed in portrait layout
                return false;
            }

            // Both for PC/android/IoS
            return true;
        }
    }
}
