/*
 * Hosts a Vuplex canvas web view under this object while it is active. Enabling creates a fresh
 * prefab and stretches it to fill this RectTransform, and disabling destroys it. Open and Close
 * only toggle the GameObject, so the URL they store is loaded later. SetUrl always records the URL
 * but loads it only after the prefab's Initialized event has set isInitialize. Until then,
 * OnInitialized replays the stored Url.
 */
using UnityEngine;
using Vuplex.WebView;
using UnityEngine.UI;

namespace SelteRen
{
    public class CanvasWebViewController : MonoBehaviour
    {
        [SerializeField]
        private string Url = "https://www.google.com";
 
        [SerializeField]
        private CanvasWebViewPrefab canvasWebView = null;

        /// <summary>
        /// Set in OnInitialized and cleared in UnInitWebView; it gates both URL loading and
        /// teardown.
        /// </summary>
        private bool isInitialize = false;
        private void OnEnable()
        {
            InitWebView();
            // Before initialization completes, this only stores Url; the real load happens in
            // OnInitialized.
            SetUrl(Url);
        }
        private void OnDisable()
        {
            UnInitWebView();
        }
        /// <summary>
        /// A null or empty url keeps the previously stored Url; activation runs OnEnable, which
        /// builds the view and queues that Url.
        /// </summary>
        public void Open(string url = "") 
        {
            if(!string.IsNullOrEmpty(url))
            {
                Url = url;
            }
            gameObject.SetActive(true);
        }

        public void Close() 
        {
            gameObject.SetActive(false);
        }

        public void InitWebView() 
        {
            canvasWebView = CanvasWebViewPrefab.Instantiate();
            canvasWebView.transform.parent = transform;

            var rt = canvasWebView.transform as RectTransform;
            rt.anchoredPosition3D = Vector3.zero;
            // Zero offsets make the view fill the parent rect between its anchors.
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            canvasWebView.transform.localScale = Vector3.one;

            // SetUrl refuses to load until this handler has run and set isInitialize.
            canvasWebView.Initialized += OnInitialized;
        }

        private void OnInitialized(object sender, System.EventArgs args)
        {
            canvasWebView.GetComponentInChildren<RawImage>().materialForRendering.SetTextureScale("_MainTex", new Vector2(1, 1));
            // 3000 is Unity's Transparent render queue.
            canvasWebView.Material.renderQueue = 3000;
            isInitialize = true;

            // Replays whatever Url was stored by Open, OnEnable or any earlier SetUrl call.
            SetUrl(Url);
        }

        public void UnInitWebView()
        {
            // A view that never finished initializing is not destroyed here.
            if(!isInitialize)
            {
                return;
            }

            Destroy(canvasWebView.gameObject);
            canvasWebView = null;
            isInitialize = false;
        }

        public void SetUrl(string url)
        {
            Url = url;
            if(!isInitialize)
            {
                return;
            }
            // Both the prefab and its WebView must exist; either missing only logs an error, while
            // Url stays stored.
            if(canvasWebView != null)
            {
                var tempWebView = canvasWebView.WebView;
                if(tempWebView != null)
                {
                    tempWebView.LoadUrl(Url);
                }
                else
                {
                    Debug.LogError("[CanvasWebViewController::SetUrl] Unexpect case, tempWebView is null.");
                }
            }
            else
            {
                Debug.LogError("[CanvasWebViewController::SetUrl] Unexpect case, webview is null.");
            }
        }
    }

}
