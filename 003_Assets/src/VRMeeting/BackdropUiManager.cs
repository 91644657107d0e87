using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The dark backdrop around the player behind a modal menu or dialog. It is drawn at a render queue just below
    /// the menu's, so everything else in the scene is dimmed while the menu stays in front.
    /// </summary>
    public class BackdropUiManager : MonoBehaviour
    {
        /// <summary> Render queue of the backdrop for a menu type. </summary>
        public enum UI_TYPE
        {
            /// <summary>
            /// Passed on unchanged as the render queue; the same value as UiLayer.Front.
            /// </summary>
            LoginLogoutConfirmMenu = 3079,
        }

        /// <summary> Render queue of the backdrop for a menu layer. </summary>
        public enum UiLayer
        {
            Normal = 3000,
            Front = 3079,
            VeryFront = 3089,
        }

        [SerializeField]
        private GameObject backdropObj = null;

        [SerializeField]
        private Renderer backdropRenderer = null;

        private static BackdropUiManager backdropUiManager;

        /// <summary>
        /// CurrentRenderQueue reports this until the first Show; Hide keeps the last shown value in
        /// place.
        /// </summary>
        private int currentRenderQueue = (int)BackdropType.Default;

        public static BackdropUiManager instance
        {
            get
            {
                // The lookup runs only while no instance is cached. With none in the scene it logs
                // and returns null on every call, so callers must check.
                if (!backdropUiManager)
                {
                    backdropUiManager = FindObjectOfType(typeof(BackdropUiManager)) as BackdropUiManager;

                    if (!backdropUiManager)
                    {
                        Debug.LogError("There needs to be one active BackdropUiManager script on a GameObject in your scene.");
                    }
                }

                return backdropUiManager;
            }
        }

        public bool IsShowing
        {
            get { return backdropObj != null && backdropObj.activeSelf; }
        }

        public int CurrentRenderQueue
        {
            get { return currentRenderQueue; }
        }

        private void Awake()
        {
            if (backdropRenderer == null && backdropObj != null)
            {
                // Falls back to the first renderer below backdropObj, inactive ones included, so
                // it is found while the backdrop is hidden.
                backdropRenderer = backdropObj.GetComponentInChildren<Renderer>(true);
            }
        }

        public void ShowBackdropUi(UI_TYPE uiType)
        {
            ShowBackdropUi((int)uiType);
        }

        public void ShowBackdropUi(UiLayer uiLayer)
        {
            ShowBackdropUi((int)uiLayer);
        }

        /// <summary>
        /// Shows the backdrop drawn at the given render queue.
        /// </summary>
        public void ShowBackdropUi(int renderQueue)
        {
            Debug.Log("[BackdropUiManager][ShowBackdropUi] renderQueue: " + renderQueue);
            // Recorded even when no renderer or material is set, so CurrentRenderQueue always
            // holds the last request.
            currentRenderQueue = renderQueue;
            if (backdropRenderer != null && backdropRenderer.sharedMaterial != null)
            {
                backdropRenderer.sharedMaterial.renderQueue = renderQueue;
            }
            // Calling again while shown only moves the render queue.
            if (backdropObj != null && !backdropObj.activeSelf)
            {
                backdropObj.SetActive(true);
            }
        }

        public void HideBackdropUi()
        {
            Debug.Log("[BackdropUiManager][HideBackdropUi]");
            if (backdropObj != null && backdropObj.activeSelf)
            {
                backdropObj.SetActive(false);
            }
        }
    }
}
