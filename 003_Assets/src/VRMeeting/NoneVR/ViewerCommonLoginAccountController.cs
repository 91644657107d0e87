/*
 * Runs the non-VR login canvas. It sizes and scales the web view root for each canvas mode and
 * shows or hides the view's buttons to match. It also shares one view camera among the settings,
 * upload-log and loading-progress panels, whose show and hide events arrive through EventBus.
 * Event handlers store those panels in fields, and HandleViewerCameraActive works out the camera
 * state from them. Update polls every 0.1 s so it can close the loading camera if a common dialog
 * or version-check UI appears. OnSettingButtonClick creates the temporary roots that the
 * upload-log handler later parents its panel under.
 */
using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Events.PDS;
using VRMeeting.Events.UserLoginEvent;
using VRMeeting.Events.Log;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonLoginAccountController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned, because ChangeLanguage and UpdateUiMode call it without a null check.
        /// </summary>
        [SerializeField] private ViewerCommonLoginAccountView loginAccountView = null;
        /// <summary>
        /// Owns the shared view camera. Every event handler logs an error and returns if this is
        /// unassigned.
        /// </summary>
        [SerializeField] private ViewerCommonCanvasCameraController cameraActionController = null;
        /// <summary>
        /// Its activeSelf is what IsUiVisible reports. Settings and upload-log show events are
        /// ignored while it is inactive.
        /// </summary>
        [SerializeField] private GameObject uiRoot = null;
        [SerializeField] private RectTransform backgroundRectTrans = null;
        /// <summary>
        /// Resized and rescaled by UpdateUiMode and adjusted step by step by the ControlWebRect
        /// methods.
        /// </summary>
        [SerializeField] private RectTransform uiWebViewRootRectTrans = null;
        /// <summary>
        /// Its planeDistance is dropped to 0 while a settings or upload-log panel is active, then
        /// restored from uiCanvasDefaultPlaneDistance.
        /// </summary>
        [SerializeField] private Canvas uiCanvas = null;
        [SerializeField] private CanvasScaler uiCanvasScaler = null;

        /// <summary>
        /// Applied once in Awake to the background rect.
        /// </summary>
        private Vector2 backgroundSize = new Vector2(960f, 540f);
        private Vector3 loginUiScale = new Vector3(1f, 1f, 1f);
        /// <summary>
        /// Web view size for the login, create-account, legal and privacy modes. Avatar mode
        /// replaces it with 1920x1080.
        /// </summary>
        private Vector2 loginUiSize = new Vector2(400f, 392f);
        private ViewerCommonLoginWebViewCanvasMode currentMode;
        /// <summary>
        /// Captured in Awake. It stays 0 if uiCanvas is unassigned, so restoring it then has no
        /// effect.
        /// </summary>
        private float uiCanvasDefaultPlaneDistance = 0f;
        /// <summary>
        /// Set when a show event is accepted and cleared on hide. HandleViewerCameraActive reads
        /// whether it is non-null and active.
        /// </summary>
        private GameObject settingPanelObject = null;
        private GameObject uploadLogPanelObject = null;
        /// <summary>
        /// Non-null while the loading panel owns the view camera. The Update poll clears it when a
        /// dialog or version check takes over.
        /// </summary>
        private GameObject vrLoadingProgressPanelObject = null;
        /// <summary>
        /// Time.time recorded when the version-check UI appears during loading. A value of 0 means
        /// nothing is pending, and the poll resets it to 0 after acting.
        /// </summary>
        private float lastViewerVersionCheckUiVisibleTime = 0f;
        /// <summary>
        /// Created on the first settings click and reused afterwards. The upload-log panel is
        /// parented here.
        /// </summary>
        private GameObject tempSettingUiRootObj = null;
        private GameObject tempViewCameraRoot = null;
        /// <summary>
        /// Minimum number of seconds between runs of HandleLoadingProgressUiVisible.
        /// </summary>
        private float CheckLoadingProgressPeriod = 0.1f;
        private float lastHandleLoadingProgressUiTime = 0f;

        /// <summary>
        /// Returns false only when a VRSystem exists and is in VR mode. It returns true when
        /// VRSystem.instance is null.
        /// </summary>
        private bool IsSupportSettingButton
        {
            get
            {
                if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode == false)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Awake runs before OnEnable subscribes. The default plane distance is therefore read
        /// before any handler can set it to 0.
        /// </summary>
        private void Awake()
        {
            if (uiCanvas != null)
            {
                uiCanvasDefaultPlaneDistance = uiCanvas.planeDistance;
            }
            UpdateRectTransformSize(backgroundRectTrans, backgroundSize);
            UpdateRectTransformScale(uiWebViewRootRectTrans, loginUiScale);
        }

        /// <summary>
        /// Refreshes the texts first, then subscribes. Each subscription has a matching unsubscribe
        /// in OnDisable, so a disabled controller receives none of these events.
        /// </summary>
        private void OnEnable()
        {
            ChangeLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<ViewerModeUpdateWebViewCanvasModeEvent>(OnViewerModeUpdateWebViewCanvasModeEvent);
            EventBus.StartListeningEvent<PDSSettingsPanelVisibleEvent>(OnPDSSettingsPanelVisibleEvent);
            EventBus.StartListeningEvent<UploadLogMenuVisibleEvent>(OnUploadLogMenuVisibleEvent);
            EventBus.StartListeningEvent<LoadingProgressUiVisibleEvent>(OnLoadingProgressUiVisibleEvent);
            EventBus.StartListeningEvent<ViewerModeVersionCheckCanvasUiVisibleEvent>(OnViewerModeVersionCheckCanvasUiVisibleEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<ViewerModeUpdateWebViewCanvasModeEvent>(OnViewerModeUpdateWebViewCanvasModeEvent);
            EventBus.StopListeningEvent<PDSSettingsPanelVisibleEvent>(OnPDSSettingsPanelVisibleEvent);
            EventBus.StopListeningEvent<UploadLogMenuVisibleEvent>(OnUploadLogMenuVisibleEvent);
            EventBus.StopListeningEvent<LoadingProgressUiVisibleEvent>(OnLoadingProgressUiVisibleEvent);
            EventBus.StopListeningEvent<ViewerModeVersionCheckCanvasUiVisibleEvent>(OnViewerModeVersionCheckCanvasUiVisibleEvent);
        }

        private void ChangeLanguage()
        {
            loginAccountView.ChangeLanguage();
        }

        /// <summary>
        /// Only the Language setting triggers a refresh. Other setting changes are ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }

        private void OnViewerModeUpdateWebViewCanvasModeEvent(ViewerModeUpdateWebViewCanvasModeEvent theEvent)
        {
            UpdateUiMode(theEvent.uiMode, theEvent.loginPageType);
        }

        /// <summary>
        /// Rejects null input and VR mode. A show event while uiRoot is hidden returns early and
        /// leaves settingPanelObject as it was. A hide event always clears it. Either accepted case
        /// then recomputes the camera state.
        /// </summary>
        private void OnPDSSettingsPanelVisibleEvent(PDSSettingsPanelVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null || cameraActionController == null)
            {
                Debug.LogError("[ViewerCommonLoginAccountController::OnPDSSettingsPanelVisibleEvent] Unexpected case.");
                return;
            }
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode == false)
            {
                Debug.LogError("[ViewerCommonLoginAccountController::OnPDSSettingsPanelVisibleEvent] Don't handle this event for VR mode.");
                return;
            }
            Debug.Log(string.Format("[ViewerCommonLoginAccountController::OnPDSSettingsPanelVisibleEvent] is visible:{0}", theEvent.isVisible));
            if (theEvent.isVisible)
            {
                if (!IsUiVisible())
                {
                    Debug.Log("[ViewerCommonLoginAccountController::OnPDSSettingsPanelVisibleEvent] Don't handle this event, because UI isn't visible.");
                    return;
                }
                // HandleViewerCameraActive checks this panel's activeSelf, so the camera turns on
                // only if the panel is already active.
                settingPanelObject = theEvent.uiObject;
            }
            else
            {
                settingPanelObject = null;
            }
            HandleViewerCameraActive();
        }

        /// <summary>
        /// Follows the same accept, reject and recompute rules as the settings handler. On show it
        /// also re-parents and places the panel under the temporary settings root.
        /// </summary>
        private void OnUploadLogMenuVisibleEvent(UploadLogMenuVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null || cameraActionController == null)
            {
                Debug.LogError("[ViewerCommonLoginAccountController::OnUploadLogMenuVisibleEvent] Unexpected case.");
                return;
            }
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode == false)
            {
                Debug.LogError("[ViewerCommonLoginAccountController::OnUploadLogMenuVisibleEvent] Don't handle this event for VR mode.");
                return;
            }
            Debug.Log(string.Format("[ViewerCommonLoginAccountController::OnUploadLogMenuVisibleEvent] is visible:{0}", theEvent.isVisible));
            if (theEvent.isVisible)
            {
                if (!IsUiVisible())
                {
                    Debug.Log("[ViewerCommonLoginAccountController::OnUploadLogMenuVisibleEvent] Don't handle this event, because UI isn't visible.");
                    return;
                }
                uploadLogPanelObject = theEvent.uiObject;
                // This root exists only after OnSettingButtonClick has run. Before that, the panel
                // keeps its own placement and only a log line is written.
                if (tempSettingUiRootObj != null)
                {
                    uploadLogPanelObject.transform.SetParent(tempSettingUiRootObj.transform);
                    uploadLogPanelObject.transform.localEulerAngles = Vector3.zero;
                    Vector3 uiSpawnPos = Vector3.zero;
                    if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                    {
                        // On phones the panel sits closer to the camera. Its local position
                        // becomes (0, 0.05, 0.25) instead of the origin.
                        uiSpawnPos += Vector3.forward * 0.25f + Vector3.up * 0.05f;
                    }
                    uploadLogPanelObject.transform.localPosition = uiSpawnPos;
                }
                else
                {
                    Debug.Log("[ViewerCommonLoginAccountController::OnUploadLogMenuVisibleEvent] Unexpected case, can't find the root.");
                }
                // Reached whether or not the root was found, so TrackCameraRig(false) is applied
                // in both cases.
                UploadLogMenuController uploadLogController = uploadLogPanelObject.GetComponent<UploadLogMenuController>();
                if (uploadLogController != null)
                {
                    uploadLogController.TrackCameraRig(false);
                }
            }
            else
            {
                uploadLogPanelObject = null;
            }
            HandleViewerCameraActive();
        }

        /// <summary>
        /// Unlike the other panel handlers, this one drives the camera directly and does not call
        /// HandleViewerCameraActive. On hide it turns the camera off, whatever the state of the
        /// settings and upload-log panels.
        /// </summary>
        private void OnLoadingProgressUiVisibleEvent(LoadingProgressUiVisibleEvent theEvent)
        {
            if (theEvent == null || theEvent.uiObject == null || cameraActionController == null)
            {
                Debug.LogError("[ViewerCommonLoginAccountController::OnLoadingProgressUiVisibleEvent] Unexpected case.");
                return;
            }
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode == false)
            {
                Debug.Log("[ViewerCommonLoginAccountController::OnLoadingProgressUiVisibleEvent] Don't handle this event for VR mode.");
                return;
            }
            Debug.Log(string.Format("[ViewerCommonLoginAccountController::OnLoadingProgressUiVisibleEvent] is visible:{0}", theEvent.isVisible));
            if (theEvent.isVisible)
            {
                // A dialog already on screen blocks the loading camera. If a dialog appears later,
                // the Update poll closes the camera instead.
                if (IsCommonDialogDisplaying())
                {
                    Debug.Log("[ViewerCommonLoginAccountController::OnLoadingProgressUiVisibleEvent] Don't handle this event because common dialog displaying.");
                    return;
                }
                vrLoadingProgressPanelObject = theEvent.uiObject;
                // Transform.Find with a plain name searches only direct children of the panel.
                var footerRootObj = vrLoadingProgressPanelObject.transform.Find("FooterBt");
                if (footerRootObj != null)
                {
                    Debug.Log("[ViewerCommonLoginAccountController::OnLoadingProgressUiVisibleEvent] Hide the footer button root in viewer mode.");
                    footerRootObj.gameObject.SetActive(false);
                }
                cameraActionController.SetViewCameraParameters(CommonCanvasCameraRenderType.Default, 
                    CommonCanvasCameraMode.WorldPos, CameraClearFlags.Skybox);
                cameraActionController.SetViewCameraActive(true);
                if (cameraActionController.ViewCamera != null)
                {
                    // Places the camera 1.5 units behind the panel's forward direction, facing it.
                    // For a panel at (0,0,5) facing +z, the camera goes to (0,0,3.5) and LookAt
                    // turns it toward the panel.
                    Vector3 faceCamOffset = -vrLoadingProgressPanelObject.transform.forward * 1.5f;
                    cameraActionController.ViewCamera.transform.position = vrLoadingProgressPanelObject.transform.position + faceCamOffset;
                    cameraActionController.ViewCamera.transform.LookAt(vrLoadingProgressPanelObject.transform);
                }
            }
            else
            {
                vrLoadingProgressPanelObject = null;
                // Shut off the view camera when the loading dialog close.
                cameraActionController.SetViewCameraActive(false);
            }
        }

        /// <summary>
        /// Only records a timestamp, and only while a loading panel is tracked. The camera is
        /// switched off on the next poll, and hide events are ignored.
        /// </summary>
        private void OnViewerModeVersionCheckCanvasUiVisibleEvent(ViewerModeVersionCheckCanvasUiVisibleEvent theEvent)
        {
            if (theEvent == null || cameraActionController == null)
            {
                Debug.LogError("[ViewerCommonLoginAccountController::OnViewerModeVersionCheckCanvasUiVisibleEvent] Unexpected case.");
                return;
            }
            if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode == false)
            {
                Debug.Log("[ViewerCommonLoginAccountController::OnViewerModeVersionCheckCanvasUiVisibleEvent] Don't handle this event for VR mode.");
                return;
            }
            Debug.Log(string.Format("[ViewerCommonLoginAccountController::OnViewerModeVersionCheckCanvasUiVisibleEvent] is visible:{0}", theEvent.isVisible));
            if (theEvent.isVisible && vrLoadingProgressPanelObject != null)
            {
                lastViewerVersionCheckUiVisibleTime = Time.time;
            }
        }

        /// <summary>
        /// The camera is active if either stored panel is non-null and activeSelf. For example, an
        /// active settings panel with no upload-log panel gives planeDistance 0 and turns on the
        /// view camera. The interact controller is toggled only while uiRoot is visible, but the
        /// view camera is toggled every time.
        /// </summary>
        private void HandleViewerCameraActive()
        {
            bool settingsPanelVisible = (settingPanelObject != null) ? settingPanelObject.activeSelf : false;
            bool uploadLogPanelVisible = (uploadLogPanelObject != null) ? uploadLogPanelObject.activeSelf : false;
            bool cameraActive = settingsPanelVisible || uploadLogPanelVisible;
            SetCanvasPlaneDistance(cameraActive ? 0f : uiCanvasDefaultPlaneDistance);
            if (cameraActionController != null)
            {
                if (IsUiVisible())
                {
                    cameraActionController.SetInteractVrUiContollerActive(cameraActive);
                }
                cameraActionController.SetViewCameraActive(cameraActive);
            }
        }

        /// <summary>
        /// Refreshes the texts on every show but not on hide. Nothing happens to the object if it
        /// is already in the requested state.
        /// </summary>
        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
            if (value)
            {
                ChangeLanguage();
            }
        }

        /// <summary>
        /// Returns false when uiRoot is unassigned. Because it uses activeSelf, a uiRoot under an
        /// inactive parent still counts as visible.
        /// </summary>
        public bool IsUiVisible()
        {
            if (uiRoot != null)
            {
                return uiRoot.activeSelf;
            }
            return false;
        }

        public void SetCanvasRenderCamera(Camera theCamera)
        {
            if (uiCanvas != null)
            {
                uiCanvas.worldCamera = theCamera;
            }
        }

        /// <summary>
        /// Each listed mode sets the background and button visibility and the web view rect. Any
        /// other mode only updates currentMode and leaves the view and rect unchanged.
        /// </summary>
        public void UpdateUiMode(ViewerCommonLoginWebViewCanvasMode theMode, eLoginPageType theLoginPageType)
        {
            Debug.Log(string.Format("[ViewerCommonLoginAccountController::UpdateUiMode] mode:{0}", theMode));
            currentMode = theMode;
            if (theMode == ViewerCommonLoginWebViewCanvasMode.LoginAccount)
            {
                loginAccountView.SetBackgroundVisible(true);
                loginAccountView.SetCreateAccountButtonVisible(true);
                loginAccountView.SetSettingIconButtonVisible(IsSupportSettingButton);
                // The home button is hidden for the two listed page types and shown for every
                // other page type in login mode.
                if(theLoginPageType == eLoginPageType.RemberListOrProviderSelection ||
                   theLoginPageType == eLoginPageType.UsernameAndPasswordInput)
                {
                    loginAccountView.SetHomeIconButtonVisible(false);
                }
                else
                {
                    loginAccountView.SetHomeIconButtonVisible(true);
                }

                UpdateRectTransformSize(uiWebViewRootRectTrans, loginUiSize);
                UpdateRectTransformScale(uiWebViewRootRectTrans, loginUiScale);
            }
            else if (theMode == ViewerCommonLoginWebViewCanvasMode.CreateAccount)
            {
                loginAccountView.SetBackgroundVisible(true);
                loginAccountView.SetCreateAccountButtonVisible(false);
                loginAccountView.SetSettingIconButtonVisible(false);
                loginAccountView.SetHomeIconButtonVisible(true);

                UpdateRectTransformSize(uiWebViewRootRectTrans, loginUiSize);
                UpdateRectTransformScale(uiWebViewRootRectTrans, loginUiScale);
            }
            else if (theMode == ViewerCommonLoginWebViewCanvasMode.LegalAgreement || theMode == ViewerCommonLoginWebViewCanvasMode.Privacy)
            {
                loginAccountView.SetBackgroundVisible(true);
                loginAccountView.SetCreateAccountButtonVisible(false);
                loginAccountView.SetSettingIconButtonVisible(false);
                loginAccountView.SetHomeIconButtonVisible(true);

                UpdateRectTransformSize(uiWebViewRootRectTrans, loginUiSize);
                UpdateRectTransformScale(uiWebViewRootRectTrans, loginUiScale);
            }
            else if(theMode == ViewerCommonLoginWebViewCanvasMode.AvatarCreate)
            {
                loginAccountView.SetBackgroundVisible(false);
                loginAccountView.SetCreateAccountButtonVisible(false);
                loginAccountView.SetSettingIconButtonVisible(false);
                loginAccountView.SetHomeIconButtonVisible(false);

                // Uses full size and then shrinks it when a scaler is assigned. The scale is 960 /
                // 1920 = 0.5 on x and y, so the width matches the 960 background. The scale
                // depends only on whether the scaler is present, not on its settings.
                Vector2 fullScreenSize = new Vector2(1920f, 1080f);
                uiWebViewRootRectTrans.sizeDelta = fullScreenSize;
                Vector3 result_scale = Vector3.one;
                if (uiCanvasScaler != null)
                {
                    float stander_scaleX = 960f / uiWebViewRootRectTrans.sizeDelta.x;
                    result_scale = new Vector3(stander_scaleX, stander_scaleX, 1f);
                }
                uiWebViewRootRectTrans.localScale = result_scale;
            }
        }

        /// <summary>
        /// Only publishes the action event. No local state changes here.
        /// </summary>
        public void OnCreateNewAccountButtonClick()
        {
            Debug.Log("[ViewerCommonLoginAccountController::OnCreateNewAccountButtonClick]");
            EventBus.TriggerEvent(new ViewerModeWebViewActionEvent(ViewerWebViewActionEnum.CreateAccount));
        }

        public void OnHomeButtonClick()
        {
            Debug.Log("[ViewerCommonLoginAccountController::OnHomeButtonClick]");
            EventBus.TriggerEvent(new ViewerModeWebViewActionEvent(ViewerWebViewActionEnum.BackToHome));
        }

        /// <summary>
        /// If either temporary root is missing, both are replaced with new objects. When the camera
        /// rig is known, the camera root goes 200 units above it with the same rotation and the
        /// settings root goes in front. The settings menu then opens on the Help page at that fixed
        /// root.
        /// </summary>
        public void OnSettingButtonClick()
        {
            Debug.Log("[ViewerCommonLoginAccountController::OnSettingButtonClick]");
            {
                if (tempSettingUiRootObj == null || tempViewCameraRoot == null)
                {
                    tempSettingUiRootObj = new GameObject("temp setting ui spawn root");
                    tempViewCameraRoot = new GameObject("temp view camera root");
                }

                // Handling position for view camera root
                if (VRSystem.instance != null && VRSystem.instance.CameraRigRoot != null)
                {
                    // Example on a phone with the rig at the origin facing +z: the camera root
                    // goes to (0,200,0) and the settings root to (0,200,0.63). On other platforms
                    // the settings root is at (0,200,0.93).
                    tempViewCameraRoot.transform.position = VRSystem.instance.CameraRigRoot.transform.position + Vector3.up * 200f;
                    tempViewCameraRoot.transform.eulerAngles = VRSystem.instance.CameraRigRoot.transform.eulerAngles;
                    if (cameraActionController != null)
                    {
                        // Child mode with depth clear, targeting the temporary camera root, unlike
                        // the world-position and skybox setup used for loading.
                        cameraActionController.SetViewCameraParameters(CommonCanvasCameraRenderType.Default,
                            CommonCanvasCameraMode.Child, CameraClearFlags.Depth);
                        cameraActionController.TargetCameraRootTrans = tempViewCameraRoot.transform;
                    }

                    // Handling position for setting ui root
                    Transform cameraRootTrans = tempViewCameraRoot.transform;
                    Vector3 faceCamOffset = cameraRootTrans.forward;
                    faceCamOffset *= (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone) ?  0.63f : 0.93f;
                    Vector3 uiRootPosition = tempViewCameraRoot.transform.position + faceCamOffset;
                    tempSettingUiRootObj.transform.position = uiRootPosition;
                    // Neither temporary root has a parent, so local angles equal world angles.
                    tempSettingUiRootObj.transform.localEulerAngles = tempViewCameraRoot.transform.localEulerAngles;
                }
            }

            // If VRSystem or its rig is missing, the roots keep their earlier position, or the
            // origin when just created.
            PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.Help,
            LaunchSettingsMenuMethod.Manually,
            PDSGlobalSettingsMenuController.SpawnPosType.FixedPos,
            tempSettingUiRootObj.transform);

        }

        /// <summary>
        /// Ignores a null object and skips SetActive when the state already matches.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null)
            {
                if (obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }

        public RectTransform GetRootRectTrans()
        {
            return uiWebViewRootRectTrans;
        }

        private void UpdateRectTransformSize(RectTransform rect, Vector2 theSize)
        {
            if (rect != null)
            {
                rect.sizeDelta = theSize;
            }
        }

        private void UpdateRectTransformScale(RectTransform rect, Vector3 theScale)
        {
            if (rect != null)
            {
                rect.localScale = theScale;
            }
        }

        /// <summary>
        /// Adds to the current size rather than setting it. For example, width 400 with value 20
        /// becomes 420 and the height is unchanged.
        /// </summary>
        private void ControlWebRectWidth(int value)
        {
            RectTransform theRect = GetRootRectTrans();
            if (theRect != null)
            {
                UpdateRectTransformSize(theRect, new Vector2(theRect.sizeDelta.x + value, theRect.sizeDelta.y));
            }
        }

        private void ControlWebRectHeight(int value)
        {
            RectTransform theRect = GetRootRectTrans();
            if (theRect != null)
            {
                UpdateRectTransformSize(theRect, new Vector2(theRect.sizeDelta.x, theRect.sizeDelta.y + value));
            }
        }

        /// <summary>
        /// Adds to the current x scale. For example, 1 with value 0.1 becomes 1.1, leaving y and z
        /// as they are.
        /// </summary>
        private void ControlWebRectScaleX(float value)
        {
            RectTransform theRect = GetRootRectTrans();
            if (theRect != null)
            {
                UpdateRectTransformScale(theRect, new Vector3(theRect.localScale.x + value, theRect.localScale.y, theRect.localScale.z));
            }
        }

        private void ControlWebRectScaleY(float value)
        {
            RectTransform theRect = GetRootRectTrans();
            if (theRect != null)
            {
                UpdateRectTransformScale(theRect, new Vector3(theRect.localScale.x, theRect.localScale.y + value, theRect.localScale.z));
            }
        }

        private void SetCanvasPlaneDistance(float value)
        {
            if (uiCanvas != null)
            {
                uiCanvas.planeDistance = value;
            }
        }

        /// <summary>
        /// Requires VRMeeting2DMenuManager.instance to exist. Returns false when it has no viewer
        /// dialog.
        /// </summary>
        private bool IsCommonDialogDisplaying()
        {
            CommonMessageDlgCanvasController commonDialog = VRMeeting2DMenuManager.instance.GetViewerCommonDialog();
            if (commonDialog != null && commonDialog.IsDialogDisplaying)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs at most once per period. For example, with the last run at 2.0 the next runs once
        /// Time.time passes 2.1. It acts only while a loading panel is tracked and the view camera
        /// is on. A displaying dialog is checked before a pending version check, and the
        /// version-check timestamp is reset only on its own branch.
        /// </summary>
        private void HandleLoadingProgressUiVisible()
        {
            if (lastHandleLoadingProgressUiTime + CheckLoadingProgressPeriod < Time.time)
            {
                lastHandleLoadingProgressUiTime = Time.time;
                if (vrLoadingProgressPanelObject != null &&
                    cameraActionController != null &&
                    cameraActionController.IsViewCameraActive == true)
                {
                    if (IsCommonDialogDisplaying())
                    {
                        Debug.Log("[ViewerCommonLoginAccountController::HandleLoadingProgressUiVisible] Force close common view camera due to common dialog");
                        vrLoadingProgressPanelObject = null;
                        // Shut off the view camera force when the loading dialog close.
                        cameraActionController.SetViewCameraActive(false);
                    }
                    else if (lastViewerVersionCheckUiVisibleTime != 0f)
                    {
                        Debug.Log("[ViewerCommonLoginAccountController::HandleLoadingProgressUiVisible] Force close common view camera due to version check UI.");
                        lastViewerVersionCheckUiVisibleTime = 0f;
                        vrLoadingProgressPanelObject = null;
                        // Shut off the view camera when the loading dialog close.
                        cameraActionController.SetViewCameraActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Polls every frame, and the period in HandleLoadingProgressUiVisible limits the actual
        /// work.
        /// </summary>
        private void Update()
        {
            HandleLoadingProgressUiVisible();
        }
    }
}
