using System;
using CommonComponent;
using SelteRen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.ContentWindow;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// One bookmark of the web browser: icon and title; a click opens the bookmarked page
    /// (in a new web page window, unless the owner of the list handles the click).
    /// </summary>
    public class PDSPanelWebBrowserBookmarkBtnController : MonoBehaviour
    {
        [SerializeField] private VRButton vrButton;
        [SerializeField] private HoverInteractable hoverInteractable;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private RawImage iconImage;
        [SerializeField] private Texture defaultIcon;
        [SerializeField] private Collider btnCollider;

        private WebViewContentHandler.WebViewData bookmarkData;
        private RectTransform viewPortRect;
        private GameObject parentWebBrowserPanelGo;
        /// <summary>
        /// Reused on every frame so that Update allocates nothing.
        /// </summary>
        private readonly Vector3[] corners = new Vector3[4];

        public Action<WebViewContentHandler.WebViewData> OnClicked;

        public VRButton VRButton => vrButton;

        public WebViewContentHandler.WebViewData BookmarkData => bookmarkData;

        public void SetBookmarkData(WebViewContentHandler.WebViewData inData)
        {
            bookmarkData = inData;
        }

        public void SetTitleText(string inTitle)
        {
            if (null != titleText)
            {
                titleText.text = inTitle;
            }
        }

        /// <summary> Shows the site icon; null shows the default icon. </summary>
        public void SetTexture(Texture inTexture)
        {
            if (null != iconImage)
            {
                iconImage.texture = null != inTexture ? inTexture : defaultIcon;
            }
        }

        public void SetViewPortRect(RectTransform inViewPortRect)
        {
            viewPortRect = inViewPortRect;
        }

        public void SetParentWebBrowserPanelGo(GameObject inGo)
        {
            parentWebBrowserPanelGo = inGo;
        }

        public HoverInteractable GetHoverInteractable()
        {
            return hoverInteractable;
        }

        public void OnBtnClick(Hand inHand, InputInfo inInfo)
        {
            // A button with no bookmark data does nothing.
            if (null == bookmarkData)
            {
                return;
            }
            // A handler set by the owner takes precedence, and no window is opened.
            if (null != OnClicked)
            {
                OnClicked(bookmarkData);
                return;
            }
            var openInfo = new PDSContentWindowWebPageMenuController.WebPageOpenInfo(PDSContentWindowWebPageMenuController.UIMode.TargetUrlShow, bookmarkData);
            EventBus.TriggerEvent(new PDSCreateWebPageWindowEvent(inHand, parentWebBrowserPanelGo, openInfo));
        }

        private void Update()
        {
            // only the bookmarks inside the scroll view can be pointed at
            if (null == viewPortRect || null == btnCollider)
            {
                return;
            }
            bool inside = IsInsideViewPort();
            // The collider is written only when its state changes.
            if (btnCollider.enabled != inside)
            {
                btnCollider.enabled = inside;
            }
        }

        private bool IsInsideViewPort()
        {
            RectTransform rect = transform as RectTransform;
            if (null == rect)
            {
                // A button that is not a RectTransform counts as inside, so its collider stays
                // enabled.
                return true;
            }
            // Corner 0 is bottom left and corner 2 is top right, so their midpoint is the centre
            // of the button.
            rect.GetWorldCorners(corners);
            Vector3 center = (corners[0] + corners[2]) * 0.5f;
            Vector3 local = viewPortRect.InverseTransformPoint(center);
            // The test uses the centre only. A button half scrolled out stays clickable while its
            // centre is inside, and z is ignored.
            return viewPortRect.rect.Contains(new Vector2(local.x, local.y));
        }
    }
}
