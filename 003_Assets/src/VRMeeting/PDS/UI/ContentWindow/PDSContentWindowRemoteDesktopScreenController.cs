using CommonComponent;
using UnityEngine;
using VRMeeting.AgoraRtm;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.RemoteDesktop;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// One screen of a remote desktop device in the desktop viewer: clicking it opens a virtual desktop window
    /// that asks the device to share this screen (with the pin code given for the device).
    /// </summary>
    public class PDSContentWindowRemoteDesktopScreenController : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI screenNameText = null;
        /// <summary>
        /// The encode size is sent with every share request from this screen, 1920x1080 unless set
        /// in the inspector.
        /// </summary>
        [SerializeField] private int encodeWidth = 1920;
        [SerializeField] private int encodeHeight = 1080;

        private string remoteDesktopId = string.Empty;
        /// <summary>
        /// -1 marks a screen that was never set; OnScreenClick refuses it.
        /// </summary>
        private int screenId = -1;
        private string pinCode = string.Empty;
        private PDSPanelVirtualDesktopController panelVirtualDesktopController;

        public void SetRemoteDesktopId(string remoteDesktopId)
        {
            this.remoteDesktopId = remoteDesktopId;
        }

        public void SetScreenId(int screenId)
        {
            this.screenId = screenId;
            if (screenNameText != null)
            {
                string format = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_DesktopScreen_Title");
                // The id is zero-based but shown one-based. Screen 0 shows as "1", and with a
                // format of "Screen {0}" it shows as "Screen 1". If the localized format is
                // missing, only the number is shown.
                screenNameText.text = string.IsNullOrEmpty(format) ? (screenId + 1).ToString() : string.Format(format, screenId + 1);
            }
        }

        public void SetPinCode(string pinCode)
        {
            this.pinCode = pinCode;
        }

        public void SetPDSPanelVirtualDesktopController(PDSPanelVirtualDesktopController panelVirtualDesktopController)
        {
            this.panelVirtualDesktopController = panelVirtualDesktopController;
        }

        public void OnScreenClick()
        {
            Debug.Log(string.Format("[PDSContentWindowRemoteDesktopScreenController][OnScreenClick] id:{0}, screen:{1}",
                SyncStringUtils.GetHideString(remoteDesktopId, 3), screenId));

            if (string.IsNullOrEmpty(remoteDesktopId) || screenId < 0)
            {
                Debug.LogError("[PDSContentWindowRemoteDesktopScreenController][OnScreenClick] no device or screen");
                return;
            }

            RemoteDesktopManager.RemoteDesktopData rdData = new RemoteDesktopManager.RemoteDesktopData();
            rdData.rdId = remoteDesktopId;
            rdData.screenId = screenId;
            rdData.pinCode = pinCode;
            rdData.encodeWidth = encodeWidth;
            rdData.encodeHeight = encodeHeight;
            // the share channel that the others join, as RemoteDesktopManager names it
            rdData.hostUserId = SyncRTMManager.instance != null ? SyncRTMManager.instance.GetUserId() : string.Empty;
            // One channel per device and screen: device "dev" with screen 2 gives "dev_2".
            rdData.channelSpId = remoteDesktopId + "_" + screenId;

            // Encryption stays on when there is no manager to ask.
            bool enableEncryption = RemoteDesktopManager.instance != null ? RemoteDesktopManager.instance.EnableEncryption : true;
            VirtualDesktopDataPackage dataPackage = new VirtualDesktopDataPackage(0, 0, 0, false, true, true, enableEncryption, rdData);
            // Falls back to this screen item's own object when no panel was given.
            GameObject parentGameObject = panelVirtualDesktopController != null ? panelVirtualDesktopController.gameObject : gameObject;
            EventBus.TriggerEvent(new PDSCreateVirtualDesktopWindowEvent(Hand.RIGHT, parentGameObject, dataPackage));

            if (panelVirtualDesktopController != null)
            {
                // The panel is closed only after the event, which names its object as the parent,
                // has been raised.
                panelVirtualDesktopController.OnCloseBtnPressUp();
            }
        }
    }
}
