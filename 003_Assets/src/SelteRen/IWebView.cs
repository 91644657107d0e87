using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SelteRen
{
    /// <summary>
    /// The browser behind a WebView: page loading, input, rendering and the events the page raises
    /// </summary>
    public abstract class IWebView : MonoBehaviour
    {
        // The browser implementation of this build
        public const string ImplementationTypeName = "SelteRen.VuplexWebView";

        /// <summary>
        /// Events raised by the browser implementation for the WebView that owns it.
        /// </summary>
        public UnityEvent onInstanceAwakeDone = new UnityEvent();
        public UnityEvent onInitialized = new UnityEvent();
        public UnityEvent<int, float> onLoadProgressChanged = new UnityEvent<int, float>();
        public UnityEvent<CursorType> onCursorChanged = new UnityEvent<CursorType>();
        public UnityEvent<string, bool, bool> onNodeEditableChanged = new UnityEvent<string, bool, bool>();
        public UnityEvent<string, string> onUrlChanged = new UnityEvent<string, string>();
        public UnityEvent<string, string> onMessage = new UnityEvent<string, string>();
        public UnityEvent onLoadFailed = new UnityEvent();
        public UnityEvent<string> onTerminated = new UnityEvent<string>();

        /// <summary>
        /// Scripts run on every page load
        /// </summary>
        public List<string> PageLoadScripts = new List<string>();

        public string url = string.Empty;
        /// <summary>
        /// Stays false unless a derived class sets it. It is read through GetIsAwakeDone.
        /// </summary>
        protected bool isAwakeDone = false;
        protected int meshLayer = 0;

        public string Url { get { return url; } }

        /// <summary>
        /// Create the browser object under the given parent
        /// </summary>
        public static IWebView CreateInstance(GameObject parent, Vector3 scale)
        {
            // Type.GetType with a name that has no assembly part only searches the calling
            // assembly and the core library, so the implementation must be in this assembly. If it
            // is missing or does not derive from IWebView, the method returns null.
            Type implType = Type.GetType(ImplementationTypeName);
            if (implType == null || !typeof(IWebView).IsAssignableFrom(implType))
            {
                Debug.LogError("[IWebView::CreateInstance] no web view implementation: " + ImplementationTypeName);
                return null;
            }
            GameObject webViewObj = new GameObject("WebViewImpl");
            if (parent != null)
            {
                webViewObj.transform.SetParent(parent.transform, false);
            }
            // With no parent, this scale is the object's world scale.
            webViewObj.transform.localScale = scale;
            return webViewObj.AddComponent(implType) as IWebView;
        }

        public bool GetIsAwakeDone()
        {
            return isAwakeDone;
        }

        public virtual void SetMeshLayer(int layer)
        {
            meshLayer = layer;
            // Only this GameObject's layer changes; children keep their own layers.
            gameObject.layer = layer;
        }

        public virtual int GetMeshLayer()
        {
            return meshLayer;
        }

        public abstract void SetUrl(string nowUrl, Action<bool> OnLoaded = null);
        public abstract void TypeText(string text);
        public abstract void PressKey(KeyCode key);
        public abstract void GoBack();
        public abstract void GoForward();
        public abstract void Reload();
        public abstract void Resize(int width, int height);
        public abstract bool IsShow();
        public abstract void Show(bool bShow);
        public abstract void Focus();
        public abstract void Blur();
        public abstract void Move(Vector2 mousePos, float deltaX, float deltaY);
        public abstract void Zoom(float factor);
        public abstract float GetZoom();
        public abstract void Click(Vector2 mousePos);
        public abstract void PressDown(Vector2 mousePos);
        public abstract void PressUp(Vector2 mousePos);
        public abstract void CursorMove(Vector2 mousePos);
        public abstract void SetOnlyVideo(bool isOnlyVideo);
        /// <summary>
        /// Does nothing unless overridden. false asks for the desktop user agent.
        /// </summary>
        public virtual void SetUserAgent(bool isMobile)
        {
        }
        public abstract Material GetShareMaterial();
        public abstract bool GetIsFixedRenderTextureSize();
        public abstract int GetFixedRenderTextureSizeWidth();
        public abstract int GetFixedRenderTextureSizeHeight();
        public abstract void SetFixedRenderTextureSize(bool isFixedRenderTextureSize, int fixedrenderTextureWidth, int fixedrenderTextureHeight);
        public abstract bool GetIsUseRenderTexture();
        public abstract void SetUseRenderTexture(bool isUseRenderTexture);
        public abstract Texture GetTexture();
        public abstract void SetRenderMesh(Mesh newMesh);
        /// <summary>
        /// The result comes back as a string through resultCallback. If resultCallback is null, the
        /// result is dropped.
        /// </summary>
        public abstract void EvalJS(string script, Action<string> resultCallback = null);
        public abstract INewWebViewUISpawner GetNewBrowserUISpawner();
        public abstract void SetNewBrowserUISpawner(INewWebViewUISpawner uiSpawner);
        public abstract void Pause();
        public abstract void Resume();
        public abstract void HideScrollBar();
    }
}
