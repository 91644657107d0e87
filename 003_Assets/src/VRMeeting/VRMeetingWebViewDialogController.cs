/*
 * Shows the web view dialog in front of the other UI and puts it back on close. Enabling saves the
 * background images' render queues, moves the dialog to queue 3100 on the OverlayUI layer, runs
 * the base initialization, then raises both VR controllers' materials to the same queue, sets the
 * localized title and announces the overlay focus. Disabling restores the images and controllers,
 * runs the base teardown and announces that focus has left. The close button also hides the dialog
 * and then calls an optional completion callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.Menu;
using VRMeeting.Events.UI;

namespace VRMeeting
{
    public class VRMeetingWebViewDialogController : IWebViewDialogController
    {

        [SerializeField]
        private string title;

        [SerializeField]
        private VRMeetingWebViewDialogView view;

        [SerializeField]
        protected Image backgroundImg;
        [SerializeField]
        protected Image backgroundMaskImg;

        [SerializeField]
        private Color backgroundColor;
        [SerializeField]
        private Color backgroundMashColor;

        private int originBackgroundRenderQueue;
        private int originBackgroundMaskRenderQueue;

        /// <summary>
        /// Original render queue per controller renderer, filled on enable and read on disable.
        /// </summary>
        private Dictionary<Renderer, int> originControllerRenderQueues = new Dictionary<Renderer, int>();

        // Render queue of the dialog and of the controllers while it is shown (in front of the other UI).
        private static readonly int WebViewRenderQueue = 3100;
        /// <summary>
        /// Called at the end of OnCloseBtnClicked when set.
        /// </summary>
        private System.Action closeCompleteCallback;


        /// <summary>
        /// Close button complete callback
        /// </summary>
        public System.Action CloseCompleteCallback
        {
            get
            {
                return closeCompleteCallback;
            }

            set
            {
                closeCompleteCallback = value;
            }
        }

        protected override void SetWebViewIdWhenAwake()
        {
            id = "webViewDialog";
        }

        protected override void OnEnable()
        {
            // Store original render queue
            originBackgroundRenderQueue = backgroundImg.material.renderQueue;
            originBackgroundMaskRenderQueue = backgroundMaskImg.material.renderQueue;

            // Update render queue first, Overwrite render queue in IWebViewController.OnEnable
            SetRenderQueue(WebViewRenderQueue, "OverlayUI");

            base.OnEnable();

            StoreAndUpdateControllerRenderQueue();

            view.ChangeLanguage();
            view.SetTitleText(title);

            EventBus.TriggerEvent(new OverlayMenuFocusEvent(gameObject.name));
        }

        protected override void OnDisable()
        {
            // Restore original render queue
            backgroundImg.material.renderQueue = originBackgroundRenderQueue;
            // Images are restored before the base teardown, in reverse of the enable order.
            backgroundMaskImg.material.renderQueue = originBackgroundMaskRenderQueue;

            RestoreControllerRenderQueue();

            base.OnDisable();

            EventBus.TriggerEvent(new OverlayMenuLeaveFocusEvent(gameObject.name));
        }

        /// <summary>
        /// The background sits one queue below the given value and the mask one above. Example:
        /// 3100 gives background 3099 and mask 3101.
        /// </summary>
        public override void SetRenderQueue(int renderQueue, string nowLayerName = "UI")
        {
            base.SetRenderQueue(renderQueue, nowLayerName);

            // Update Render queue for panel and close button 
            backgroundImg.material.renderQueue = renderQueue - 1;
            backgroundMaskImg.material.renderQueue = renderQueue + 1;
        }

        //--------
        // Getter / Setter
        //--------
        public void SetTitle(string value)
        {
            Debug.Log("[VRMeetingWebViewDialogController::SetTitle] title:" + value);
            title = value;
        }

        /// <summary>
        /// The mask takes the new color but keeps its current alpha. Example: red with full alpha
        /// and a mask alpha of 0.5 gives a mask of red at 0.5 alpha.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
            backgroundColor = color;
            float maskAlpha = backgroundMaskImg.color.a;
            backgroundMashColor = color;
            backgroundMashColor.a = maskAlpha; // Restore mask alpha
            backgroundImg.color = backgroundColor;
            backgroundMaskImg.color = backgroundMashColor;
        }

        //--------
        // Callback
        //--------
        public void OnCloseBtnClicked()
        {
            // Deactivating the object also runs OnDisable, so render queues are restored and
            // focus-leave is announced before the callback fires.
            closed = true;
            actionsController.Show(false);
            gameObject.SetActive(false);
            webView.UnInit();
            keyboardSpawner.CloseInRoomKeyboard();

            closeCompleteCallback?.Invoke();
        }

        public void OnOpenCloseKeyboard()
        {
            keyboardSpawner.CreateOrReOpenInRoomKeyboard(null, CurrentKeyboardPlace.Room);
        }

        /// <summary>
        /// Both controllers' originals are recorded before the left one is raised, and the right
        /// one is recorded before it is raised, so a material shared by the two still records its
        /// original queue. Each renderer is stored once; a controller that is missing is skipped.
        /// </summary>
        private void StoreAndUpdateControllerRenderQueue()
        {
            originControllerRenderQueues.Clear();
            Renderer[] controllerMats = null;
            Renderer[] leftControllerMats = null;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                leftControllerMats = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(leftControllerMats, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                controllerMats = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(controllerMats, originControllerRenderQueues);
                UpdateRenderQueue(controllerMats, WebViewRenderQueue);
            }

            if (leftControllerMats != null)
            {
                UpdateRenderQueue(leftControllerMats, WebViewRenderQueue);
            }
        }

        /// <summary>
        /// Renderers are found again and only those recorded on enable are reset.
        /// </summary>
        private void RestoreControllerRenderQueue()
        {
            Renderer[] controllerMats = null;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                controllerMats = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(controllerMats, originControllerRenderQueues);
            }

            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                controllerMats = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(controllerMats, originControllerRenderQueues);
            }
        }

        /// <summary>
        /// sharedMaterial changes apply to every renderer using that material, not only the
        /// controllers.
        /// </summary>
        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = targetRenderQueue;
                }
            }
        }

        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    // Add throws on a repeated renderer, so the map is cleared before each fill.
                    renderQueues.Add(renderers[i], renderers[i].sharedMaterial.renderQueue);
                }
            }
        }

        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                if (renderQueues.ContainsKey(renderers[i]))
                {
                    if (renderers[i].sharedMaterial != null)
                    {
                        renderers[i].sharedMaterial.renderQueue = renderQueues[renderers[i]];
                    }
                }
            }
        }
    }
}
