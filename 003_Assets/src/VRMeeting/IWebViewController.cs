using System.Collections.Generic;
using SelteRen;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Base of the components that own a web view: keeps the web view and the render queue and layer it is
    /// drawn with, and lets others find a controller by its id.
    /// </summary>
    public class IWebViewController : MonoBehaviour
    {
        /// <summary>
        /// This registry is shared by every controller and holds one controller per id. The last
        /// one registered under an id wins.
        /// </summary>
        private static readonly Dictionary<string, IWebViewController> controllers = new Dictionary<string, IWebViewController>();

        [SerializeField]
        protected WebView webView;

        [SerializeField]
        protected int renderQueue = 3000;

        [SerializeField]
        protected string layerName = "UI";

        protected string id;

        public string Id
        {
            get { return id; }
        }

        public static IWebViewController GetWebViewControllerById(string inId)
        {
            if (string.IsNullOrEmpty(inId))
            {
                return null;
            }

            IWebViewController controller;
            // The null check also catches a controller that was destroyed but is still in the map.
            if (controllers.TryGetValue(inId, out controller) && controller != null)
            {
                return controller;
            }

            return null;
        }

        //--------
        // MonoBehaviour
        //--------
        protected virtual void Awake()
        {
            // Subclasses must set id in SetWebViewIdWhenAwake, before Register. An empty id is
            // never registered.
            SetWebViewIdWhenAwake();
            Register();
        }

        protected virtual void OnDestroy()
        {
            Unregister();
        }

        protected virtual void SetWebViewIdWhenAwake()
        {
        }

        //--------
        // Getter / Setter
        //--------
        public void Init(string inId, WebView inWebView)
        {
            // The old id is unregistered first. Unregister only removes an entry that points to
            // this controller, so another controller registered under the same id is kept.
            Unregister();
            id = inId;
            webView = inWebView;
            Register();
        }

        public WebView GetWebView()
        {
            return webView;
        }

        /// <summary>
        /// The values are only stored here. They take effect on the next UpdateWebViewRenderQueue.
        /// </summary>
        public virtual void SetRenderQueue(int inRenderQueue, string nowLayerName = "UI")
        {
            renderQueue = inRenderQueue;
            layerName = nowLayerName;
        }

        public void UpdateWebViewRenderQueue()
        {
            // Before initialization this does nothing. The dialog calls it again after each page
            // load.
            if (webView == null || !webView.IsInitialized())
            {
                return;
            }

            Material material = webView.GetShareMaterial();
            if (material != null)
            {
                // The default of 3000 is Unity's Transparent queue.
                material.renderQueue = renderQueue;
            }

            // NameToLayer returns -1 for an unknown name. In that case the mesh layer is left as
            // it was.
            int layer = LayerMask.NameToLayer(layerName);
            if (layer >= 0)
            {
                webView.SetMeshLayer(layer);
            }
        }

        private void Register()
        {
            if (!string.IsNullOrEmpty(id))
            {
                controllers[id] = this;
            }
        }

        private void Unregister()
        {
            IWebViewController controller;
            if (!string.IsNullOrEmpty(id) && controllers.TryGetValue(id, out controller) && controller == this)
            {
                controllers.Remove(id);
            }
        }
    }
}
