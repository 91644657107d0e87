/*
 * Shows an overlay menu while the local user is away, and holds the app in that mode for as long
 * as the component is enabled. OnEnable sets the static flag, places the menu, raises the render
 * queue of both controllers' materials, mutes the mic, disables the app menu button and touch pad,
 * and announces the change on the event bus. OnDisable undoes each of these steps and sets the
 * user's status back to Online. The original queues are kept in a dictionary that is filled on
 * enable and read on disable, and Update keeps the menu in front of the player every frame.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.UI;
using VRMeeting.Events.BRB;
using System.Collections.Generic;
using VRMeeting.Users;
using VRMeeting.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Temporarily leaving menu controller.
    /// </summary>
    public class BRBMenuController : SubMenuController
    {
        /// <summary>
        /// 3100 sorts after Unity's Transparent queue (3000), so controller materials moved here
        /// draw after ordinary transparent geometry.
        /// </summary>
        private static readonly int ForegroundRenderQueue = 3100;
        /// <summary>
        /// Static, so any code can read it; it follows this component's enable state.
        /// </summary>
        public static bool IsBRBMode = false;

        // Menu view.
        private BRBMenuView brbMenuView = null;
        /// <summary>
        /// Each controller renderer, mapped to the queue its shared material had before OnEnable
        /// raised it.
        /// </summary>
        private Dictionary<Renderer, int> originControllerRenderQueues = new Dictionary<Renderer, int>();

        private void OnEnable()
        {
            Debug.Log("[BRBMenuController::OnEnable] Enable BRB menu.");
            IsBRBMode = true;
            brbMenuView.ChangeLanguage();

            UpdateMenuPosition();
            StoreAndUpdateControllerRenderQueue();

            EventBus.TriggerEvent(new SubMenuOpenEvent());
            EventBus.TriggerEvent(new OverlayMenuFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new BRBMenuOpenEvent());
            EventBus.TriggerEvent(new OnLocalBRBModeChangedEvent(true));
            
            // Mute mic.
            EventBus.TriggerEvent(new LocalMicMuteEvent((int)LocalMuteFactor.LocalBRB));

            // Disable app menu button
            VRMeetingControllerHotKeyManager.instance.DisableAppMenuButton();

            // Disable touch pad
            VRMeetingControllerHotKeyManager.instance.DisableTouchPad();
        }

        private void OnDisable()
        {
            Debug.Log("[BRBMenuController::OnDisable] Disable BRB menu.");
            IsBRBMode = false;
            RestoreControllerRenderQueue();

            EventBus.TriggerEvent(new SubMenuCloseEvent());
            EventBus.TriggerEvent(new OverlayMenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new BRBMenuCloseEvent());

            // Away mode always ends with the local status set to Online, whatever it was before.
            VRMeetingDataManager.instance.UsersData.SetMyStatus(UserStatus.Online);
            EventBus.TriggerEvent(new OnLocalBRBModeChangedEvent(false));

            // Unmute mic.
            EventBus.TriggerEvent(new LocalMicUnmuteEvent((int)LocalMuteFactor.LocalBRB));

            // Enable app menu button
            VRMeetingControllerHotKeyManager.instance.EnableAppMenuButton();

            // Enable touch pad
            VRMeetingControllerHotKeyManager.instance.EnableTouchPad();
        }

        private void Update()
        {
            UpdateMenuPosition();
        }

        /// <summary>
        /// Init menu view.
        /// </summary>
        /// /// <param name="view">The generated menu view.</param>
        protected override void SetMenuView(MenuView view)
        {
            brbMenuView = view as BRBMenuView;
        }

        /// <summary>
        /// Init menu model.
        /// </summary>
        protected override void CreateMenuModel()
        {

        }

        /// <summary>
        /// Confirm button clicked.
        /// </summary>
        public void OnConfirmButtonClicked()
        {
            // Destroying the object in the close callback makes Unity call OnDisable, which undoes
            // the enable-time changes.
            VRMeetingDataManager.instance.UsersData.SetMyIsBRBMode(false);
             
            Close(() => 
            {
                Destroy(gameObject);
            });
        }

        /// <summary>
        /// Update menu position to fix in front of user
        /// </summary>
        public void UpdateMenuPosition()
        {
            // Called from OnEnable and from every Update, so the menu follows the player rather
            // than staying where it opened.
            VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 1.7f);
        }

        /// <summary>
        /// Clears the dictionary first, because Add throws on a key left from an earlier enable.
        /// Both controllers' originals are stored before any queue changes: sharedMaterial is
        /// shared by every renderer that uses it, so raising the right controller first could make
        /// a left renderer with the same material record 3100 as its original.
        /// </summary>
        private void StoreAndUpdateControllerRenderQueue()
        {
            // Store origin controller render queue.
            originControllerRenderQueues.Clear();
            // Declared outside the if so the left renderers can be raised after the right ones are
            // stored; it stays null when there is no left controller.
            Renderer[] leftControllerRenderer = null;
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                // Passing true includes renderers on inactive children.
                leftControllerRenderer = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(leftControllerRenderer, originControllerRenderQueues);
            }
            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                Renderer[] controllerRenderer = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                StoreOriginalRenderQueue(controllerRenderer, originControllerRenderQueues);

                UpdateRenderQueue(controllerRenderer, ForegroundRenderQueue);
            }
            if (leftControllerRenderer != null)
            {
                UpdateRenderQueue(leftControllerRenderer, ForegroundRenderQueue);
            }
        }
        
        /// <summary>
        /// Fetches each controller's renderers again, so it acts on the controller objects present
        /// at disable time.
        /// </summary>
        private void RestoreControllerRenderQueue()
        {
            if (VRSystem.instance.LeftControllerManager.ControllerObj != null)
            {
                Renderer[] controllerRenderer = VRSystem.instance.LeftControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(controllerRenderer, originControllerRenderQueues);
            }
            if (VRSystem.instance.RightControllerManager.ControllerObj != null)
            {
                Renderer[] controllerRenderer = VRSystem.instance.RightControllerManager.ControllerObj.GetComponentsInChildren<Renderer>(true);
                RestoreRenderQueue(controllerRenderer, originControllerRenderQueues);
            }
        }

        /// <summary>
        /// Writes to the shared material, so every renderer using that material changes, inside the
        /// controller or not; renderers with no shared material are skipped.
        /// </summary>
        private void UpdateRenderQueue(Renderer[] renderers, int targetRenderQueue)
        {
            for(int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = targetRenderQueue;
                }
            }
        }

        private void StoreOriginalRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i].sharedMaterial != null)
                {
                    renderQueues.Add(renderers[i], renderers[i].sharedMaterial.renderQueue);
                }
            }
        }

        private void RestoreRenderQueue(Renderer[] renderers, Dictionary<Renderer, int> renderQueues)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                // Only renderers recorded at enable time are restored; one that appeared later, or
                // that lost its material, is left as it is.
                if(renderQueues.ContainsKey(renderers[i]) && renderers[i].sharedMaterial != null)
                {
                    renderers[i].sharedMaterial.renderQueue = renderQueues[renderers[i]];
                }
            }
        }
        
    }
}
