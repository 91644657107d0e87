using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PDS.UI.ContentWindow
{
    // Monitor item of the viewer's "my share" list: name, open / close buttons and a highlight while it is shown.
    public class PDSContentWindowMonitorControllerForViewerMode : PDSContentWindowMonitorController
    {
        [SerializeField] private TMP_Text itemNameText = null;
        [SerializeField] private GameObject overlayUiObject = null;
        [SerializeField] private GameObject highlightHintObject = null;
        [SerializeField] private Button openButton = null;
        [SerializeField] private Button closeButton = null;

        public Action<int> openCallback = null;
        public Action<int> closeCallback = null;

        /// <summary>
        /// Listeners are added once per instance; a null button simply gets none.
        /// </summary>
        private void Awake()
        {
            if (openButton != null)
            {
                openButton.onClick.AddListener(OnOpenButtonClick);
            }
            if (closeButton != null)
            {
                closeButton.onClick.AddListener(OnCloseButtonClick);
            }
        }

        /// <summary>
        /// base.Init runs the overridden SetHovering(false) first; the overlay is then forced
        /// hidden in any case, and the highlight follows whether the monitor is shown.
        /// </summary>
        public override void Init()
        {
            base.Init();
            SetOverlayUiObjectVisible(false);
            SetHighlightHintVisible(IsMonitorDisplaying());
            UpdateOpenCloseButtonVisible();
        }

        public void SetItemNameText(string text)
        {
            if (itemNameText != null)
            {
                itemNameText.text = text;
            }
        }

        public void SetOverlayUiObjectVisible(bool visible)
        {
            if (overlayUiObject != null)
            {
                overlayUiObject.SetActive(visible);
            }
        }

        public void SetHighlightHintVisible(bool visible)
        {
            if (highlightHintObject != null)
            {
                highlightHintObject.SetActive(visible);
            }
        }

        // The monitor is shown when its window is open for the user or published to the room.
        public bool IsMonitorDisplaying()
        {
            PDSVirtualDesktopManager manager = PDSVirtualDesktopManager.instance;
            // With no manager or an unset (negative) id, the monitor counts as not shown.
            if (manager == null || monitorId < 0)
            {
                return false;
            }
            return manager.IsPrivateWindowOpened(monitorId) || manager.GetIsPublicByMonitorId(monitorId);
        }

        public void UpdateOpenCloseButtonVisible()
        {
            bool isDisplaying = IsMonitorDisplaying();
            if (openButton != null)
            {
                openButton.gameObject.SetActive(!isDisplaying);
            }
            if (closeButton != null)
            {
                closeButton.gameObject.SetActive(isDisplaying);
            }
        }

        public void OnOpenButtonClick()
        {
            // Overlay and highlight turn on before the callback runs; the open/close buttons are
            // not refreshed here, unlike on close.
            SetOverlayUiObjectVisible(true);
            SetHighlightHintVisible(true);
            openCallback?.Invoke(monitorId);
        }

        public void OnCloseButtonClick()
        {
            // The callback runs first so that the button refresh reads the state after closing.
            closeCallback?.Invoke(monitorId);
            UpdateOpenCloseButtonVisible();
        }

        protected override void SetHovering(bool hovering)
        {
            base.SetHovering(hovering);
            // While the monitor is shown the overlay stays as opening set it, and hovering neither
            // shows nor hides it.
            if (!IsMonitorDisplaying())
            {
                SetOverlayUiObjectVisible(hovering);
            }
        }
    }
}
