/*
 * Handles requests to open a new web view from the login screen by sending legal and help links to
 * the menu controller's legal-info viewer instead. The first substring found in the URL picks the
 * branch. Each branch opens the viewer with a background colour and shows an overlay, which the
 * viewer's close callback hides again.
 */
using System;
using UnityEngine;
using VRMeeting.Menu;

namespace SelteRen
{   
    public class TellemexUserLoginNewWebViewUISpawner : INewWebViewUISpawner
    {
        [SerializeField]
        public TellemexUserLoginMenuController menuController;
        [SerializeField]
        private GameObject overlayObj;

        /// <summary>
        /// Returns null on every path, so no new web view UI object is produced. A URL matching no
        /// branch, or a missing menuController, leads only to the log line.
        /// </summary>
        public override GameObject PopupNewWebViewUI(string url)
        {
            Debug.Log("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] url:" + url);
            // Branch order matters: a URL containing both privacy and terms takes this branch,
            // with a white background.
            if (menuController != null && url.Contains("privacy"))
            {
                menuController.OpenLegalInfoByUrl(url, () =>
                {
                    Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] OpenLegalInfoByUrl return to callback..");
                    ShowOverlay(false);
                }, Color.white);
                Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] Show privacy overlay??");
                // The overlay is shown after the viewer is opened, and the callback passed above
                // hides it.
                ShowOverlay(true);
            }
            else if (menuController != null && url.Contains("terms"))
            {
                // Only terms pages get a background parsed from a hex HTML colour string. If
                // parsing fails, color keeps the value it was created with.
                var color = new Color();
                ColorUtility.TryParseHtmlString("#1F2836", out color);

                menuController.OpenLegalInfoByUrl(url, () =>
                {
                    Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] OpenLegalInfoByUrl return to callback..");
                    ShowOverlay(false);
                }, color);
                Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] Show terms overlay??");
                ShowOverlay(true);
            }
            else if (menuController != null && url.Contains("transmission"))
            {
                menuController.OpenLegalInfoByUrl(url, () =>
                {
                    Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] OpenLegalInfoByUrl return to callback..");
                    ShowOverlay(false);
                }, Color.white);
                Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] Show privacy overlay??");
                ShowOverlay(true);
            }
            else if (menuController != null && url.Contains("account.htcvive.com/help"))
            {
                menuController.OpenLegalInfoByUrl(url, () =>
                {
                    Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] OpenLegalInfoByUrl return to callback..");
                    ShowOverlay(false);
                }, Color.white);
                Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::PopupNewWebViewUI] Show help overlay??");
                ShowOverlay(true);
            }

            

            return null;
        }

        /// <summary>
        /// With no overlay object assigned, only a warning is logged and nothing is shown or
        /// hidden.
        /// </summary>
        private void ShowOverlay(bool isShow)
        {
            if(overlayObj != null)
            {
                Debug.LogFormat("[TellemexUserLoginNewWebViewUISpawner::ShowOverlay] showoverlay? {0}", isShow);
                overlayObj.SetActive(isShow);
            }
            else
            {
                Debug.LogWarning("[TellemexUserLoginNewWebViewUISpawner::ShowOverlay] No overlay object.");
            }
        }

    }
}
