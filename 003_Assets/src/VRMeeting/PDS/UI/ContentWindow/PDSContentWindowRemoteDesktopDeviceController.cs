using System;
using agora_rtm;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.RemoteDesktop;

namespace VRMeeting.PDS.UI.ContentWindow
{
    /// <summary>
    /// One remote desktop device in the desktop viewer: clicking it asks for the device's pin code, then shows
    /// the device's screens (read from its "SCREENS" attribute) in the screens panel.
    /// </summary>
    public class PDSContentWindowRemoteDesktopDeviceController : MonoBehaviour
    {
        private const string ScreensAttributeKey = "SCREENS";

        [SerializeField] private TextMeshProUGUI deviceNameText = null;

        private string remoteDesktopId = string.Empty;
        private string pinCode = string.Empty;
        private PDSDesktopViewerMultiRDScreensController screensController;
        private GameObject devicesPanelObj;
        private GameObject remoteDesktopScreensPanelObj;
        private GameObject pinCodeDlgObj;
        private PDSDesktopViewerPinCodeDlgController pinCodeDlgController;
        private PDSPanelVirtualDesktopController panelVirtualDesktopController;

        public void SetRemoteDesktopId(string remoteDesktopId)
        {
            this.remoteDesktopId = remoteDesktopId;
        }

        public void SetDeviceName(string deviceName)
        {
            if (deviceNameText != null)
            {
                deviceNameText.text = deviceName;
            }
        }

        public void SetScreensController(PDSDesktopViewerMultiRDScreensController screensController)
        {
            this.screensController = screensController;
        }

        public void SetDevicesPanelObj(GameObject devicesPanelObj)
        {
            this.devicesPanelObj = devicesPanelObj;
        }

        public void SetRemoteDesktopScreensPanelObj(GameObject remoteDesktopScreensPanelObj)
        {
            this.remoteDesktopScreensPanelObj = remoteDesktopScreensPanelObj;
        }

        public void SetPDSPanelVirtualDesktopController(PDSPanelVirtualDesktopController panelVirtualDesktopController)
        {
            this.panelVirtualDesktopController = panelVirtualDesktopController;
        }

        public void SetPinCodeDlgObj(GameObject pinCodeDlgObj, PDSDesktopViewerPinCodeDlgController pinCodeDlgController)
        {
            this.pinCodeDlgObj = pinCodeDlgObj;
            this.pinCodeDlgController = pinCodeDlgController;
        }

        public void OnDeviceClick()
        {
            // Only the first 3 characters of the device id are meant to show in the log; the rest
            // is hidden by GetHideString.
            Debug.Log("[PDSContentWindowRemoteDesktopDeviceController][OnDeviceClick] id:" + SyncStringUtils.GetHideString(remoteDesktopId, 3));

            if (pinCodeDlgController == null || pinCodeDlgObj == null)
            {
                Debug.LogError("[PDSContentWindowRemoteDesktopDeviceController][OnDeviceClick] no pin code dialog");
                return;
            }

            // The handler is set on every click, before the dialog opens, so the pin entered next
            // goes to this device.
            pinCodeDlgController.SetOnAccessBtnClickCallback(OnPinCodeEntered);
            pinCodeDlgObj.SetActive(true);
        }

        private void OnPinCodeEntered(string inPinCode)
        {
            // The pin is kept here and handed to the screens controller only once the device info
            // has come back.
            pinCode = inPinCode;
            if (RemoteDesktopManager.instance == null)
            {
                Debug.LogError("[PDSContentWindowRemoteDesktopDeviceController][OnPinCodeEntered] no remote desktop manager");
                return;
            }
            RemoteDesktopManager.instance.GetRemoteDesktopDeviceInfo(remoteDesktopId, OnGetDeviceInfo);
        }

        private void OnGetDeviceInfo(string rtmId, RtmAttribute[] attributes, int num, ATTRIBUTE_OPERATION_ERR errCode)
        {
            // Replies for any other device id are ignored.
            if (rtmId != remoteDesktopId)
            {
                return;
            }

            RemoteDesktopMessageUtils.ScreenInfo[] screens = null;
            if (attributes != null)
            {
                // If several SCREENS attributes arrive, the last one wins, even when it fails to
                // parse.
                foreach (RtmAttribute attribute in attributes)
                {
                    if (attribute.key == ScreensAttributeKey)
                    {
                        screens = ParseScreens(attribute.value);
                    }
                }
            }

            // A missing, empty or unparsable SCREENS value ends here and leaves the pin dialog
            // open. errCode is only logged; a reply with screens is used whatever its code.
            if (screens == null || screens.Length == 0)
            {
                Debug.LogError("[PDSContentWindowRemoteDesktopDeviceController][OnGetDeviceInfo] device has no screen, err:" + errCode);
                return;
            }

            // The dialog is closed only once screens were found.
            if (pinCodeDlgObj != null)
            {
                pinCodeDlgObj.SetActive(false);
            }

            if (screensController != null)
            {
                // All of these are set before the screens panel is activated below.
                screensController.SetRemoteDesktopId(remoteDesktopId);
                screensController.SetPinCode(pinCode);
                screensController.SetPDSPanelVirtualDesktopController(panelVirtualDesktopController);
                screensController.SetScreensData(screens);
            }

            // the screens panel builds its items when it is shown
            if (devicesPanelObj != null)
            {
                devicesPanelObj.SetActive(false);
            }
            if (remoteDesktopScreensPanelObj != null)
            {
                remoteDesktopScreensPanelObj.SetActive(true);
            }
        }

        /// <summary>
        /// Gives null, and never throws, for null, empty or malformed JSON. Newtonsoft also gives
        /// null for the JSON literal null.
        /// </summary>
        private static RemoteDesktopMessageUtils.ScreenInfo[] ParseScreens(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<RemoteDesktopMessageUtils.ScreenInfo[]>(json);
            }
            catch (Exception e)
            {
                Debug.LogError("[PDSContentWindowRemoteDesktopDeviceController][ParseScreens] " + e.Message);
                return null;
            }
        }
    }
}
