/*
 * Lists the remote desktop devices found over RTM and builds one UI item for each. Enabling the
 * object starts a chain of callbacks: the manager is initialised, then the discover channel is
 * joined, then the device ids are fetched, and each new id gets a hidden item plus a request for
 * its info. When a NAME attribute arrives, the item gets its name and is either shown or, on a
 * Windows player whose machine name matches, removed. CheckShowHideDevicesAndInfo chooses which
 * hint and panels are visible for the platform. Disabling leaves the channel and destroys every
 * item.
 */
using System.Collections.Generic;
using agora_rtm;
using UnityEngine;
using VRMeeting.AgoraRtm;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.RemoteDesktop;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSDesktopViewerMultiDevicesController : MonoBehaviour {
        /// <summary>
        /// Keyed by the RTM id of each device, so ids repeated in later discovery results make no
        /// second item. It is emptied in OnDisable.
        /// </summary>
        private Dictionary<string, PDSContentWindowRemoteDesktopDeviceController> devices =
            new Dictionary<string, PDSContentWindowRemoteDesktopDeviceController>();

        /// <summary>
        /// The prefab must carry a PDSContentWindowRemoteDesktopDeviceController. The panel, dialog
        /// and controller fields below are handed to every device item it creates.
        /// </summary>
        public GameObject deviceUIPrefab;
        public GameObject localPcUIObj;
        public GameObject noDeviceHintObj;
        public GameObject devicePanel;
        public GameObject remoteDesktopScreensPanel;
        public GameObject virtualDesktopScreensPanel;
        public GameObject pinCodeDlgObj;
        public InteractButton installHintBtn;
        public PDSDesktopViewerMultiRDScreensController screensController;
        public PDSPanelVirtualDesktopController panelVirtualDesktopController;
        public PDSDesktopViewerPinCodeDlgController pinCodeDlgController;

        void OnEnable() {
            // Each enable starts the whole init, join and fetch chain again from the start.
            RemoteDesktopManager.instance.Init(OnRtmMgrInited);
        }

        void OnDisable() {
            // Leaving only once the manager is both initialised and joined means a disable that
            // comes before the callbacks finish does not try to leave a channel it never joined.
            if (RemoteDesktopManager.instance != null &&RemoteDesktopManager.instance.IsInited &&
                  RemoteDesktopManager.instance.IsJoinedDiscoverChannel) {
                RemoteDesktopManager.instance.LeaveDiscoverChannel();
            }
            foreach (var it in devices) {
                Destroy(it.Value.gameObject);
            }
            // Clearing after the destroys lets the next enable make fresh items for the same ids.
            devices.Clear();
        }

        private void OnRtmMgrInited(SyncRTMManager.InitArgs args) {
            Debug.Log(string.Format("PDSDesktopViewerMultiDevicesController::OnRtmMgrInited {0}, {1}", args.success, args.errMsg));
            // If init fails, the no-device hint is shown, the install button is disabled and the
            // chain stops here.
            if (!args.success) {
                Debug.LogError(string.Format("PDSDesktopViewerMultiDevicesController::OnRtmMgrInited fail {0}, {1}", args.success, args.errMsg));
                noDeviceHintObj.SetActive(true);
                installHintBtn.SetBtnEnable(false);
                return;
            }
            RemoteDesktopManager.instance.JoinDiscoverChannel(OnJoinDiscoverChannel);
        }

        private void OnJoinDiscoverChannel(bool isJoinSuccess, string joinChannelErr) {
            Debug.Log(string.Format("PDSDesktopViewerMultiDevicesController::OnJoinDiscoverChannel {0}, {1}", isJoinSuccess, joinChannelErr));

            // A failed join is only logged, and the UI is left as it was.
            if (!isJoinSuccess) {
                Debug.LogError(string.Format("PDSDesktopViewerMultiDevicesController::Start JoinDiscoverChannel fail {0}, {1}", isJoinSuccess, joinChannelErr));
                return;
            }
            RemoteDesktopManager.instance.GetRemoteDesktopDevices(OnGetRemoteDesktopDevices);
        }

        private void OnGetRemoteDesktopDevices(bool isGetSuccess, string errCode, List<string> devicesId) {
            Debug.Log(string.Format("PDSDesktopViewerMultiDevicesController::Start GetRemoteDesktopDevices {0}, {1}", isGetSuccess, errCode));

            if (!isGetSuccess) {
                Debug.LogError(string.Format("PDSDesktopViewerMultiDevicesController::Start GetRemoteDesktopDevices fail {0}, {1}",
                isGetSuccess, errCode));
                return;
            }

            foreach (var it in devicesId) {
                Debug.Log("PDSDesktopViewerMultiDevicesController::Start GetRemoteDesktopDevices " + SyncStringUtils.GetHideString(it, 3));
                // Ids that already have an item are skipped, so nothing is instantiated twice and
                // no second info request is sent.
                if (!devices.ContainsKey(it)) {
                    // create item
                    var item = Instantiate(deviceUIPrefab, transform);
                    var device = item.GetComponent<PDSContentWindowRemoteDesktopDeviceController>();
                    devices.Add(it, device);
                    device.SetRemoteDesktopId(it);
                    device.SetScreensController(screensController);
                    device.SetDevicesPanelObj(devicePanel);
                    device.SetRemoteDesktopScreensPanelObj(remoteDesktopScreensPanel);
                    device.SetPDSPanelVirtualDesktopController(panelVirtualDesktopController);
                    device.SetPinCodeDlgObj(pinCodeDlgObj, pinCodeDlgController);

                    // The item stays hidden until its info callback decides whether it is the
                    // local machine.
                    item.SetActive(false);
                    RemoteDesktopManager.instance.GetRemoteDesktopDeviceInfo(it, OnGetRemoteDesktopDeviceInfo);            
                }  
            }

            // check show and hide window
            CheckShowHideDevicesAndInfo(devicesId.Count);
        }

        /// <summary>
        /// Of the attributes, only NAME is used. The dictionary check skips ids whose item was
        /// already destroyed or removed before the info arrived.
        /// </summary>
        private void OnGetRemoteDesktopDeviceInfo(string rtmId, RtmAttribute[] attributes, int num, ATTRIBUTE_OPERATION_ERR errCodeOfDeviceInfo) {
            Debug.Log("PDSDesktopViewerMultiDevicesController::Start GetRemoteDesktopDeviceInfo rtmId: " + SyncStringUtils.GetHideString(rtmId, 3));
            foreach (RtmAttribute attribute in attributes) {
                if (attribute.key.Equals("NAME") && devices.ContainsKey(rtmId)) {
                    devices[rtmId].SetDeviceName(attribute.value);
                    CheckIsLocalDeviceAndRemoveIt(rtmId, attribute.value);
                }
            }
        }

        /// <summary>
        /// There are three cases. On any platform other than Windows (for example Android), a count
        /// of 0 shows the hint and disables the install button, and any other count hides the hint
        /// and enables the button. The Windows editor shows the local PC item. The Windows player
        /// always switches to the virtual desktop panel. The count comes from the fetched id list
        /// on first call and from the dictionary after a local device is removed.
        /// </summary>
        private void CheckShowHideDevicesAndInfo(int deviceCount) {
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor) {
                Debug.Log(string.Format("PDSDesktopViewerMultiDevicesController::CheckDeviceInfo is not WindowsPlayer {0}", deviceCount));
                bool isNoDeviceFound = (deviceCount == 0);
                noDeviceHintObj.SetActive(isNoDeviceFound);
                installHintBtn.SetBtnEnable(!isNoDeviceFound);
                return;
            } else if (Application.platform == RuntimePlatform.WindowsEditor) {
                // show current pc
                localPcUIObj.SetActive(true);
                return;
            }


            Debug.Log("PDSDesktopViewerMultiDevicesController::CheckDeviceInfo is WindowsPlayer, always go to virtual desktop");
            virtualDesktopScreensPanel.SetActive(true);
            // show virtual desktop ui and hide hint
            devicePanel.SetActive(false);
            noDeviceHintObj.SetActive(false);
            installHintBtn.SetBtnEnable(true);
        }

        /// <summary>
        /// On every platform except the Windows player, the item is simply shown. On the player,
        /// the reported name is compared with the machine name ignoring case, so "DESK-01" matches
        /// "desk-01".
        /// </summary>
        private void CheckIsLocalDeviceAndRemoveIt(string rtmId, string nowDeviceName) {
            // local pc is android and stand alone, always show
            if (Application.platform != RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
                devices[rtmId].gameObject.SetActive(true);
                return;
            }
            bool isSameDevice = (System.Environment.MachineName.ToLower() == nowDeviceName.ToLower());
            Debug.Log(string.Format("PDSDesktopViewerMultiDevicesController::CheckIsLocalDeviceAndRemoveIt machine name -- {0}, {1}",
                System.Environment.MachineName, isSameDevice));
            // remove from list and hide it
            if (isSameDevice) {
                Destroy(devices[rtmId].gameObject);
                // The entry is removed before the recheck, so the count passed on no longer
                // includes the local machine.
                devices.Remove(rtmId);
                // update info again
                CheckShowHideDevicesAndInfo(devices.Count);
            } else {
                devices[rtmId].gameObject.SetActive(true);
            }
        }
    }
}
