/*
 * Controls the settings-state canvas in viewer mode. Start points the companion camera controller
 * at the headset's head camera so the canvas renders as its child. When a user-name panel event
 * reports visible, the login menu's parent and local pose are saved. A FaceTransformPositioner
 * then keeps the menu 1.25 units in front of the head camera, and the login web view is hidden.
 * Each handled event toggles VR UI interaction to match the panel's visibility. On destroy, the
 * saved parent and pose are restored and the positioner is removed.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.Helper;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SettingStateCanvasController : ViewerModeCanvasController
    {
        [SerializeField]
        private ViewerCommonCanvasCameraController cameraActionController = null;

        private SettingStateCanvasView canvasView = null;
        private GameObject vrUserInputNameObject = null;
        private FaceTransformPositioner inPutNameHelper = null;
        /// <summary>
        /// The saved pose is filled only when the panel becomes visible and is restored in
        /// OnDestroy.
        /// </summary>
        private Transform vrUserInputOldParent = null;
        private Vector3 vrUserInputOldPos = Vector3.zero;
        private Vector3 vrUserInputOldEuler = Vector3.zero;

        protected override void SetMenuView(MenuView view)
        {
            canvasView = view as SettingStateCanvasView;
            // Assigns this canvas's UI id alongside the view.
            uiId = 15;
        }

        protected override void CreateMenuModel()
        {

        }

        void Start()
        {
            if (cameraActionController != null)
            {
                cameraActionController.SetViewCameraParameters(CommonCanvasCameraRenderType.Default, CommonCanvasCameraMode.Child, CameraClearFlags.Depth);
                if (VRSystem.instance != null &&
                    VRSystem.instance.HmdManager.CameraHeadObj != null)
                {
                    cameraActionController.TargetCameraRootTrans = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                }
            }
        }

        private void OnDestroy()
        {
            if (vrUserInputNameObject != null)
            {
                // Restoration runs only if some panel event carried a non-null uiObj. The
                // transform is fetched again from the login manager rather than from the stored
                // object.
                Transform vrUserInputTrans = VRMeetingUserLoginManager.instance.GetLoginMenuTransform();
                vrUserInputTrans.SetParent(vrUserInputOldParent);
                vrUserInputTrans.localPosition = vrUserInputOldPos;
                vrUserInputTrans.localEulerAngles = vrUserInputOldEuler;
            }

            if (inPutNameHelper != null)
            {
                // Removes the positioner even when it was already present on the menu before this
                // controller found it.
                Destroy(inPutNameHelper);
                inPutNameHelper = null;
            }
        }

        void OnEnable()
        {
            // Language is refreshed on both enable and disable.
            canvasView.ChangeLanguage();

            EventBus.StartListeningEvent<AltatroUserNamePanelOpenClosedEvent>(OnAltatroUserNamePanelOpenClosedEvent);
        }

        void OnDisable()
        {
            canvasView.ChangeLanguage();

            EventBus.StopListeningEvent<AltatroUserNamePanelOpenClosedEvent>(OnAltatroUserNamePanelOpenClosedEvent);
        }

        private void OnAltatroUserNamePanelOpenClosedEvent(AltatroUserNamePanelOpenClosedEvent theEvent)
        {
            Debug.Log($"[SettingStateCanvasController::OnAltatroUserNamePanelOpenClosedEvent] value:{theEvent.isVisible}");

            // Events without a UI object are ignored entirely, including the interaction toggle
            // below.
            if (theEvent.uiObj == null)
            {
                return;
            }

            vrUserInputNameObject = theEvent.uiObj;

            if (theEvent.isVisible)
            {
                Transform vrUserInputTrans = VRMeetingUserLoginManager.instance.GetLoginMenuTransform();

                if (vrUserInputTrans != null)
                {
                    vrUserInputOldParent = vrUserInputTrans.parent;
                    vrUserInputOldPos = vrUserInputTrans.localPosition;
                    vrUserInputOldEuler = vrUserInputTrans.localEulerAngles;

                    inPutNameHelper = vrUserInputTrans.gameObject.GetComponent<FaceTransformPositioner>();
                    if (inPutNameHelper == null)
                    {
                        inPutNameHelper = vrUserInputTrans.gameObject.AddComponent<FaceTransformPositioner>();
                    }
                    // Places the menu 1.25 units along the forward axis from the head camera and
                    // makes it face back toward it.
                    inPutNameHelper.SetOffset(Vector3.forward * 1.25f);
                    inPutNameHelper.SetBackFace(true);
                    inPutNameHelper.SetTargetTransform(VRSystem.instance.HmdManager.CameraHeadObj.transform);
                    //輸入用戶名前要先隱藏網頁
                    VRMeetingUserLoginManager.instance.DisableLoginWebView();
                }
                else
                {
                    Debug.LogError("[SettingStateCanvasController::OnAltatroUserNamePanelOpenClosedEvent] Unexpected case. Can't find menu.");
                }
            }

            // Enables VR UI interaction while the panel is visible and disables it when hidden.
            // Hiding does not restore the pose here; only OnDestroy does.
            cameraActionController.SetInteractVrUiContollerActive(theEvent.isVisible);
        }
    }
}
