/*
 * One tab button for a web view. Init binds it to a WebView and to the handler that tracks the
 * active tab, subscribes to title and load-status events, and captures the three background
 * colours as flash end colours. SetActiveTab drives the button's pressed state, close button and
 * the web view's depth, and OnClicked activates the tab and tells the handler. Each time loading
 * starts it shows a spinner and restarts a coroutine that fades the backgrounds from
 * flashStartColor back to their captured colours. SetActiveTab, OnClicked and OnCloseBtnClicked
 * use webView unchecked, so Init must run first.
 */
using System;
using System.Collections;
using SelteRen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWebpageTabBtnController : MonoBehaviour
    {
        /// <summary>
        /// End colours are read from the images here, so they are whatever the images show at Init;
        /// calling Init during a flash would capture a mid-fade colour.
        /// </summary>
        public void Init(PDSContentWindowWebPageActiveWebViewHandler handler, WebView nowWebView, bool isNoDestoryWebView)
        {
            this.activeHandler = handler;
            this.webView = nowWebView;
            this.webView.titleChanged += this.OnTitleChanged;
            this.webView.loadStatusChanged += this.OnLoadingStatusChanged;
            // When true, the close button is left alone and the web view is never moved.
            this.isNoDestoryWebView = isNoDestoryWebView;
            Debug.Log("[PDSContentWebpageTabBtnController][Init] webTitleText: " + this.webView.CurrentTitle);
            this.webTitleText.text = this.webView.CurrentTitle;
            this.flashEndColor = this.bgImage.color;
            this.flashEndColorHover = this.bgImageHover.color;
            this.flashEndColorClicked = this.bgImageClicked.color;
        }

        /// <summary>
        /// Returns the Unity instance ID of the WebView component, or 0 with an error log if Init
        /// has not set it.
        /// </summary>
        public int GetWebViewId()
        {
            if (this.webView == null)
            {
                Debug.LogError("[PDSContentWebpageTabBtnController][GetWebViewId] fail, return 0");
                return 0;
            }
            return this.webView.GetInstanceID();
        }

        /// <summary>
        /// Also refreshes the title from the web view on every call. isDisableHover is passed
        /// straight to the button.
        /// </summary>
        public void SetActiveTab(bool isActive, bool isDisableHover = false)
        {
            if (!this.isNoDestoryWebView)
            {
                this.closeBtn.SetActive(isActive);
            }
            this.webTitleText.text = this.webView.CurrentTitle;
            this.tabInteract.ForceTextColorFollowBtnState(true);
            this.tabInteract.DisableBtnStateToHover(isDisableHover);
            this.tabInteract.ForceBtnStateToPressed(isActive);
            this.AdjustWebViewPos(isActive);
        }

        /// <summary>
        /// The active tab's web view goes to local z 0.3 and inactive ones to -0.1; no-destroy web
        /// views keep their position.
        /// </summary>
        private void AdjustWebViewPos(bool isActive)
        {
            if (this.isNoDestoryWebView)
            {
                return;
            }
            if (isActive)
            {
                this.webView.transform.localPosition = new Vector3(0f, 0f, 0.3f);
                return;
            }
            this.webView.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        }

        /// <summary>
        /// Updates its own state first, then tells the handler to activate this web view.
        /// </summary>
        public void OnClicked()
        {
            this.SetActiveTab(true, false);
            this.activeHandler.SetActiveWebViewTab(this.webView, true);
        }

        /// <summary>
        /// Destroys the web view's GameObject after dropping the title subscription; the tab object
        /// itself is not destroyed here.
        /// </summary>
        public void OnCloseBtnClicked()
        {
            this.webView.titleChanged -= this.OnTitleChanged;
            UnityEngine.Object.Destroy(this.webView.gameObject);
        }

        private void OnTitleChanged(object sender, string title)
        {
            Debug.Log("[PDSContentWebpageTabBtnController::OnTitleChanged]");
            this.webTitleText.enabled = false;
            this.webTitleText.text = title;
            this.webTitleText.enabled = true;
        }

        private void OnLoadingStatusChanged(object sender, WebView.WebViewLoadProgressParm parm)
        {
            Debug.Log(string.Format("[PDSContentWebpageTabBtnController::OnLoadingStatusChanged] status:{0}, progress:{1}", parm.status, parm.progress));
            // The spinner shows only while the status is Started; any other status hides it but
            // lets a running flash finish.
            bool isLoading = parm.status == WebView.ProgressChangeType.Started;
            this.loadingCircle.SetActive(isLoading);
            if (isLoading)
            {
                // Stops any running flash before starting a new one, so two fades never fight over
                // the colours.
                if (this.animiationFlashCoroutine != null)
                {
                    base.StopCoroutine(this.animiationFlashCoroutine);
                    this.animiationFlashCoroutine = null;
                }
                this.animiationFlashCoroutine = base.StartCoroutine(this.FlashBgColorCoroutine());
            }
        }

        private IEnumerator FlashBgColorCoroutine()
        {
            float loadingTime = 2f;
            float waitTime = 0.6f;
            // (int)(2 / 0.6) truncates 3.33 to 3, giving three fades of about 0.6 seconds each,
            // roughly 1.8 seconds in all.
            int repeatTime = (int)(loadingTime / waitTime);
            Debug.Log(string.Format("FlashBgColorCoroutine::repeatTime repeatTime:{0}", repeatTime));
            for (int i = 0; i < repeatTime; i++)
            {
                float elapsedTime = 0f;
                this.bgImage.color = this.flashStartColor;
                this.bgImageHover.color = this.flashStartColor;
                this.bgImageClicked.color = this.flashStartColor;
                // Because the loop exits once elapsedTime reaches 0.6, the last lerp factor stays
                // below 1; the end colours are therefore set explicitly after the loop.
                while (elapsedTime < waitTime)
                {
                    this.bgImage.color = Color.Lerp(this.flashStartColor, this.flashEndColor, elapsedTime / waitTime);
                    this.bgImageHover.color = Color.Lerp(this.flashStartColor, this.flashEndColorHover, elapsedTime / waitTime);
                    this.bgImageClicked.color = Color.Lerp(this.flashStartColor, this.flashEndColorClicked, elapsedTime / waitTime);
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }
            }
            this.bgImage.color = this.flashEndColor;
            this.bgImageHover.color = this.flashEndColorHover;
            this.bgImageClicked.color = this.flashEndColorClicked;
            yield break;
        }

        private PDSContentWindowWebPageActiveWebViewHandler activeHandler;

        [SerializeField]
        private GameObject closeBtn;

        [SerializeField]
        private GameObject loadingCircle;

        [SerializeField]
        private TextMeshProUGUI webTitleText;

        [SerializeField]
        private InteractButton tabInteract;

        [SerializeField]
        private Image bgImage;

        [SerializeField]
        private Image bgImageHover;

        [SerializeField]
        private Image bgImageClicked;

        /// <summary>
        /// Serialized colour each fade starts from; the end colours come from Init.
        /// </summary>
        [SerializeField]
        private Color flashStartColor;

        private Color flashEndColor;

        private Color flashEndColorHover;

        private Color flashEndColorClicked;

        private bool isNoDestoryWebView;

        private WebView webView;

        /// <summary>
        /// Handle to the running flash, kept so a new load can stop it.
        /// </summary>
        private Coroutine animiationFlashCoroutine;
    }
}
