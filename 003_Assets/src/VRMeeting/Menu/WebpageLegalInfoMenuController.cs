using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    // Legal document shown as a web page: the web view is placed on the menu's anchor.
    public class WebpageLegalInfoMenuController : MenuController
    {
        [SerializeField] private TextMeshProUGUI titleText = null;
        [SerializeField] private Transform webViewAnchor = null;
        [SerializeField] private Image backgroundImage = null;

        /// <summary>
        /// Runs after every close, including one started by the close button, and after any
        /// callback passed to Close.
        /// </summary>
        public Action CloseCompleteCallback;

        public void SetTitleText(string text)
        {
            if (titleText != null)
                titleText.text = text;
        }

        public void SetBackgroundColor(Color color)
        {
            if (backgroundImage != null)
                backgroundImage.color = color;
        }

        public Transform GetWebViewAnchor()
        {
            // With no anchor assigned, the menu's own transform is returned, so callers always get
            // a parent for the web view.
            return webViewAnchor != null ? webViewAnchor : transform;
        }

        public void OnCloseButtonClicked()
        {
            Close();
        }

        public override void Close(Action closeCompleteCallback = null)
        {
            // Both callbacks run only once the base close completes; the per-call one runs first.
            base.Close(() =>
            {
                closeCompleteCallback?.Invoke();
                CloseCompleteCallback?.Invoke();
            });
        }
    }
}
