/*
 * Chooses which of three pre-login canvases is shown (login, settings or send-log), and keeps at
 * most one of them active at a time. Awake wires the child controllers' callbacks to this object's
 * page handlers. While login has not succeeded, enabling shows the login page and subscribes to
 * the login-success event. That event hides all three canvases and marks login done, so later
 * enables neither subscribe again nor show the login page.
 */
using UnityEngine;
using VRMeeting.Events.Log;

using VRMeeting.NewLobby.UICanvas;
using VRMeeting.NoneVR.UICanvas;

using VRMeeting.Events.UI;
using VRMeeting.Menu;

using CommonComponent;

namespace VRMeeting.NoneVR.UICanvas
{
    public class WaitLoginStateCanvasController : MonoBehaviour
    {

        /// <summary>
        /// None matches no page, so SetPage(None) hides all three controllers.
        /// </summary>
        private enum UIPage
        {
            None,
            Login,
            Setting,
            SendLog
        }

        //----Controller----
        [SerializeField]
        private WaitLoginStateLoginCanvasController loginCanvasController;

        [SerializeField]
        public WaitLoginStateSettingCanvasController settingUIController;

        [SerializeField]
        public SendLogCanvasController sendLogUIController;

        /// <summary>
        /// Set once on login success and never cleared, which keeps OnEnable from returning to the
        /// login page.
        /// </summary>
        private bool isLoginSuccessed = false;
        /// <summary>
        /// Records whether the login-success subscription was made, so OnDisable removes it only
        /// when OnEnable added it.
        /// </summary>
        private bool isEventListening = false;

        /// <summary>
        /// The page that opened send-log, used by the back handler in VR mode; it stays None if
        /// send-log is reached without going through either opener.
        /// </summary>
        private UIPage lastPageBeforeSendLog = UIPage.None;

        private void Awake()
        {
            // Each callback is wired only if its controller is assigned in the Inspector.
            if (loginCanvasController != null)
            {
                loginCanvasController.optionsSettingCallback = OnOptionsSettingButtonClick;
                loginCanvasController.optionsSendLogCallback = OnSendLogOptionClick;
            }

            if (settingUIController != null)
            {
                settingUIController.backCallback = OnBackBtnClick;
            }

            if (sendLogUIController != null)
            {
                sendLogUIController.backCallback = OnSendLogBackBtnClick;
            }

        }

        private void OnEnable()
        {
            if(isLoginSuccessed == false)
            {
                EventBus.StartListeningEvent<LoginSuccessBy2DUIEvent>(OnLoginSuccessBy2DUI);

                SetPage(UIPage.Login);
                isEventListening = true;
            }

            EventBus.StartListeningEvent<UploadLogMenuOpenedEvent>(OnUploadLogMenuOpenedEvent);
        }

        private void OnDisable()
        {
            if(isEventListening == true)
            {
                EventBus.StopListeningEvent<LoginSuccessBy2DUIEvent>(OnLoginSuccessBy2DUI);
                isEventListening = false;
            }

            EventBus.StopListeningEvent<UploadLogMenuOpenedEvent>(OnUploadLogMenuOpenedEvent);
        }

        // Methods
        private void SetPage(UIPage page)
        {
            // Each controller is active only when its page is the one requested; controllers that
            // are not assigned are skipped.
            SetMenuControllerActive(settingUIController, page == UIPage.Setting);
            SetMenuControllerActive(loginCanvasController, page == UIPage.Login);
            SetMenuControllerActive(sendLogUIController, page == UIPage.SendLog);
        }

        //btn event
        public void OnSettingBtnClick()
        {
            Debug.Log("[WaitLoginStateCanvasController::OnSettingBtnClick]");
            SetPage(UIPage.Setting);
            // The settings button and the login options entry do the same thing: open settings and
            // raise the same event.
            EventBus.TriggerEvent(new LoginSettingBtnClickEvent());
        }

        private void OnOptionsSettingButtonClick()
        {
            Debug.Log("[WaitLoginStateCanvasController::OnOptionsSettingButtonClick]");
            SetPage(UIPage.Setting);
            EventBus.TriggerEvent(new LoginSettingBtnClickEvent());
        }

        public void OnBackBtnClick()
        {
            Debug.Log("[WaitLoginStateCanvasController::OnBackBtnClick]");
            SetPage(UIPage.Login);
            EventBus.TriggerEvent(new LoginSettingBackBtnClickEvent());
        }

        public void OnSendLogUIBtnClick()
        {
            Debug.Log("[WaitLoginStateCanvasController::OnSendLogUIBtnClick]");
            // Setting is remembered as the return page when send-log is opened from settings.
            lastPageBeforeSendLog = UIPage.Setting;
            SetPage(UIPage.SendLog);
        }

        public void OnSendLogOptionClick()
        {
            Debug.Log("[WaitLoginStateCanvasController::OnSendLogOptionClick]");
            // Login is remembered as the return page when send-log is opened from the login
            // options.
            lastPageBeforeSendLog = UIPage.Login;
            SetPage(UIPage.SendLog);
        }

        public void OnSendLogBackBtnClick()
        {
            Debug.Log("[WaitLoginStateCanvasController::OnSendLogBackBtnClick]");
            // In non-VR mode, back always goes to settings, whichever page opened send-log.
            if (VRSystem.instance.IsNonVRMode == true)
            {
                SetPage(UIPage.Setting);
            }
            else
            {
                // In VR mode, back returns to the remembered page. If it is still None, every page
                // ends up hidden.
                SetPage(lastPageBeforeSendLog);
            }
        }

        public void OnLoginSuccessBy2DUI(LoginSuccessBy2DUIEvent nowEvent)
        {
            // The subscription stays in place until OnDisable removes it, since isEventListening
            // is still true.
            isLoginSuccessed = true;

            SetMenuControllerActive(settingUIController, false);

            SetMenuControllerActive(loginCanvasController, false);
            SetMenuControllerActive(sendLogUIController, false);

            VRMeeting2DMenuManager.instance.ShowLogosByDefault();
        }

        private void OnUploadLogMenuOpenedEvent(UploadLogMenuOpenedEvent inEvent)
        {
        }

        private void SetMenuControllerActive(MenuController menu, bool value)
        {
            // Skips a null controller, and calls that would not change its activeSelf.
            if(menu != null && menu.gameObject != null && menu.gameObject.activeSelf != value)
            {
                menu.gameObject.SetActive(value);
            }
        }
    }
}
