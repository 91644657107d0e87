/*
 * Builds one screen UI item for each entry in a remote desktop's screen list every time the object
 * is enabled, and destroys them all when it is disabled. The setters only store values. OnEnable
 * reads the stored screen data, id, pin code and virtual desktop controller, so all of them must
 * be set before enabling. A change made later reaches only items built on the next enable.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.RemoteDesktop;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSDesktopViewerMultiRDScreensController : MonoBehaviour {
        /// <summary>
        /// Assigned by SetScreensData. The number of items created equals its length.
        /// </summary>
        private RemoteDesktopMessageUtils.ScreenInfo[] screensData;
        public GameObject screenUIPrefab;
        /// <summary>
        /// Keyed by the position in screensData, not by the screen's own Id.
        /// </summary>
        private Dictionary<int, PDSContentWindowRemoteDesktopScreenController> screens = 
            new Dictionary<int, PDSContentWindowRemoteDesktopScreenController>();
        // screen extra data
        private string remoteDesktopId;
        private string pinCode;
        private PDSPanelVirtualDesktopController panelVirtualDesktopController;

        void OnEnable() {
            for (int i = 0; i < screensData.Length; ++i) {
                Debug.Log(string.Format("[PDSDesktopViewerMultiRDScreensController][OnEnable] screen:{0} id:{1}, width:{2}, height:{3}",
                    i, screensData[i].Id, screensData[i].Width, screensData[i].Height));
                // create item
                var item = Instantiate(screenUIPrefab, transform);
                var screen = item.GetComponent<PDSContentWindowRemoteDesktopScreenController>();
                // The keys 0 to n-1 are unique within one pass, and OnDisable clears the
                // dictionary, so Add does not meet a duplicate key on the next enable.
                screens.Add(i, screen);
                // init
                screen.SetRemoteDesktopId(remoteDesktopId);
                // The item gets the screen's Id from the data, while the dictionary uses the array
                // index.
                screen.SetScreenId(screensData[i].Id);
                screen.SetPinCode(pinCode);
                screen.SetPDSPanelVirtualDesktopController(panelVirtualDesktopController);
            }
        }

        void OnDisable() {
            Debug.Log("PDSDesktopViewerMultiRDScreensController::OnDisable");
            foreach (var it in screens) {
                Destroy(it.Value.gameObject);
            }
            // Without this clear, the next OnEnable would throw when it adds index 0 again.
            screens.Clear();
        } 

        public void SetPinCode(string pinCode) {
            Debug.Log("PDSDesktopViewerMultiRDScreensController::SetPinCode $" + SyncStringUtils.GetHideString(pinCode, 3));
            this.pinCode = pinCode;
        }

        public void SetRemoteDesktopId(string remoteDesktopId) {
            Debug.Log("PDSDesktopViewerMultiRDScreensController::SetRemoteDesktopId $" + SyncStringUtils.GetHideString(remoteDesktopId, 3));
            this.remoteDesktopId = remoteDesktopId;
        }

        public void SetPDSPanelVirtualDesktopController(PDSPanelVirtualDesktopController panelVirtualDesktopController) {
            // The id logged here is whatever SetRemoteDesktopId stored earlier, not something
            // passed in this call.
            Debug.Log("[PDSDesktopViewerMultiRDScreensController][SetPDSPanelVirtualDesktopController] id:" +
                SyncStringUtils.GetHideString(remoteDesktopId, 3));
            this.panelVirtualDesktopController = panelVirtualDesktopController;
        }

        public void SetScreensData(RemoteDesktopMessageUtils.ScreenInfo[] screensData) {
            Debug.Log("[PDSDesktopViewerMultiRDScreensController][SetScreensData] id:" +
                SyncStringUtils.GetHideString(remoteDesktopId, 3));
            // Only the array reference is stored. Items already built are not rebuilt until the
            // next enable.
            this.screensData = screensData;       
        }
    }
}
