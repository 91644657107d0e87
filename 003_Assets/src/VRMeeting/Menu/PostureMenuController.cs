/*
 * Shows a posture choice menu in front of the player. While the menu is enabled, both VR
 * controller models are drawn above transparent geometry, and the app menu button and touch pad
 * are blocked. Enabling saves each controller renderer's shared material render queue into a map
 * and then raises it. Disabling writes the saved values back and turns the inputs on again.
 * Picking stand or sit sets the HMD height, dims and locks the view, runs the closed callback,
 * then closes and destroys the menu object.
 */
using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    public class PostureMenuController : MenuController
    {
        public Action OnMenuClosedCallback
        {
            get { return onMenuClosedCallback; }
            set { onMenuClosedCallback = value; }
        }

        /// <summary>
        /// Set by SetMenuView through an "as" cast, so it is null if the view given is not a
        /// PostureMenuView; OnEnable and both button handlers need it to be set.
        /// </summary>
        private PostureMenuView postureView;

        private Action onMenuClosedCallback;

        /// <summary>
        /// 3100 is above Unity's Transparent queue of 3000, so the controller models draw after
        /// transparent surfaces.
        /// </summary>
        private static readonly int ForegroundRenderQueue = 3100;

        /// <summary>
        /// Maps each controller renderer to the render queue its shared material had before
        /// OnEnable raised it; it is filled in OnEnable and read in OnDisable.
        /// </summary>
        private Dictionary<Renderer, int> originControllerRenderQueues = new Dictionary<Renderer, int>();

        private void OnEnable()
        {
            Debug.Log($"[PostureMenuController::OnEnable] Enable posture menu.");

            EventBus.TriggerEvent(new Events.UI.OverlayMenuFocusEvent(gameObject.name));
            postureView.ChangeLanguage();

            UpdateMenuPosition();

            // Cleared first because Dictionary.Add throws on a key already present, which
            // renderers kept from an earlier enable would be.
            originControllerRenderQueues.Clear();
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                Renderer[] renderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>();
                // Stored before UpdateRenderQueue runs; in the other order the map would hold 3100
                // instead of the original value.
                StoreOriginalRenderQueue(renderers, originControllerRenderQueues);
                UpdateRenderQueue(renderers, ForegroundRenderQueue);
            }
            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                Renderer[] renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>();
                StoreOriginalRenderQueue(renderers, originControllerRenderQueues);
                UpdateRenderQueue(renderers, ForegroundRenderQueue);
            }

            VRMeetingControllerHotKeyManager.instance.DisableAppMenuButton();
            VRMeetingControllerHotKeyManager.instance.DisableTouchPad();
        }

        private void OnDisable()
        {
            Debug.Log($"[PostureMenuController::OnDisable] Disable posture menu.");

            EventBus.TriggerEvent(new Events.UI.OverlayMenuLeaveFocusEvent(gameObject.name));

            // Renderers are fetched again here, and any renderer not in the map, such as one added
            // after OnEnable, keeps whatever queue it has.
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                Renderer[] renderers = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>();
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }
            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                Renderer[] renderers = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>();
                RestoreRenderQueue(renderers, originControllerRenderQueues);
            }

            VRMeetingControllerHotKeyManager.instance.EnableAppMenuButton();
            VRMeetingControllerHotKeyManager.instance.EnableTouchPad();
        }

        private void Update()
        {
            // Repositions every frame so the menu keeps following the player after the placement
            // done in OnEnable.
            UpdateMenuPosition();
        }

        protected override void SetMenuView(MenuView view)
        {
            postureView = view as PostureMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        public void UpdateMenuPosition()
        {
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 1.6f);
        }

        public void OnStandButtonClicked()
        {
            VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetHMDHeight(VRMeetingAvatarManager.instance.UnscaledStandPoseHmdHeight);
            postureView.DimBackground();
            postureView.DimSitButton();
            postureView.DisableButtons();

            // The callback runs before Close starts, not after the menu is gone; Destroy runs in
            // Close's completion action, and destroying the active object also runs OnDisable,
            // which restores the controllers and inputs.
            onMenuClosedCallback?.Invoke();

            Close(() => {
                Destroy(gameObject);
            });
        }

        public void OnSitButtonClicked()
        {
            // Same sequence as OnStandButtonClicked with the sit height, and the stand button is
            // the one dimmed.
            VRMeetingAvatarManager.instance.HMDHeightAdjuster.SetHMDHeight(VRMeetingAvatarManager.instance.UnscaledSitPoseHmdHeight);
            postureView.DimBackground();
            postureView.DimStandButton();
            postureView.DisableButtons();

            onMenuClosedCallback?.Invoke();

            Close(() => {
                Destroy(gameObject);
            });
        }

        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Writes to sharedMaterial, so every renderer using the same material asset
                // changes too, not only the controller.
                renderers[i].sharedMaterial.renderQueue = targetRenderQueue;
            }
        }

        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Add throws if a renderer appears twice, so none of these renderers may already
                // be keys on entry.
                renderQueues.Add(renderers[i], renderers[i].sharedMaterial.renderQueue);
            }
        }

        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Only renderers recorded by StoreOriginalRenderQueue are restored; others are
                // skipped.
                if (renderQueues.ContainsKey(renderers[i]))
                {
                    renderers[i].sharedMaterial.renderQueue = renderQueues[renderers[i]];
                }
            }
        }
    }
}
