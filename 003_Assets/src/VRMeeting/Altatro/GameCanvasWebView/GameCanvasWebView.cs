using UnityEngine;

namespace VRMeeting.Altatro.GameCanvasWebView
{
    /// <summary>
    /// The web game shown on a canvas in viewer mode: built from its prefab under a root, rendered by the UI camera.
    /// </summary>
    public class GameCanvasWebView
    {
        /// <summary>
        /// Each setter returns the builder for chaining. Only the prefab is required.
        /// </summary>
        public class Builder
        {
            private Camera uiCamera;
            private Transform root;
            private GameObject prefab;

            public Builder WithUICam(Camera camera)
            {
                uiCamera = camera;
                return this;
            }

            public Builder WithRoot(Transform root)
            {
                this.root = root;
                return this;
            }

            public Builder WithPrefab(GameObject prefab)
            {
                this.prefab = prefab;
                return this;
            }

            public GameObject Build()
            {
                if (prefab == null)
                {
                    Debug.LogError("[GameCanvasWebView.Builder::Build] Prefab is null.");
                    // Callers must handle a null result.
                    return null;
                }

                // Without a root the instance lands at the scene root.
                GameObject created = root != null ? Object.Instantiate(prefab, root) : Object.Instantiate(prefab);
                if (uiCamera != null)
                {
                    // true includes inactive canvases, so canvases that are shown later also get
                    // the camera.
                    foreach (Canvas canvas in created.GetComponentsInChildren<Canvas>(true))
                    {
                        canvas.worldCamera = uiCamera;
                    }
                }
                return created;
            }
        }
    }
}
