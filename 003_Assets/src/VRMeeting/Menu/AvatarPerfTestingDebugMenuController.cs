/*
 * Drives a debug menu for avatar performance testing. Each button callback either changes a
 * setting on the VRAvatarPerfTestingManager singleton or raises an event on
 * CommonComponent.EventBus, and then has the paired AvatarPerfTestingDebugMenuView redraw the
 * matching label. On enable, the menu creates the manager from a prefab when none exists and aims
 * its spawn anchor from the player's avatar and head. The chosen avatar source is kept in a static
 * field, so it outlives the menu.
 */
using System;
using UnityEngine;
using VRAvatarDevelop;
using VRMeeting.Events.AvatarEvents;

namespace VRMeeting.Menu
{
    public class AvatarPerfTestingDebugMenuController : MenuController
    {
        [SerializeField] private GameObject perfTestingManagerPrefab;

        // Scene settings
        private static VRAvatarPerfTestingManager.AvatarSource avatarSource;

        private AvatarPerfTestingDebugMenuView debugMenuView;

        /// <summary>
        /// Creates the manager and resets the anchor only when no instance exists, so reopening the
        /// menu keeps the existing manager and anchor; labels are refreshed last so they show its
        /// current state.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuFocusEvent(gameObject.name));
            if (VRAvatarPerfTestingManager.instance == null)
            {
                Instantiate(perfTestingManagerPrefab);
                ResetSpawnAnchor();
            }
            debugMenuView.UpdateViewTexts();
            debugMenuView.UpdateAvatarSourceLabelText(avatarSource);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.UI.MenuLeaveFocusEvent(gameObject.name));
        }

        #region Overrides of MenuController
        
        protected override void SetMenuView(MenuView view)
        {
            // If the view is not an AvatarPerfTestingDebugMenuView, the cast yields null and later
            // label updates would have no view to use.
            debugMenuView = view as AvatarPerfTestingDebugMenuView;
        }

        protected override void CreateMenuModel()
        {
        }

        #endregion

        #region Button Callbacks

        public void OnCloseButtonClicked()
        {
            // Destruction is deferred into the callback handed to Close instead of happening
            // immediately.
            Close(() => 
            { Destroy(gameObject); });
        }

        public void OnSpawnAtSeatsButtonClicked()
        {
            // Flips the manager flag first, because the label reads the value back from the
            // manager.
            VRAvatarPerfTestingManager.instance.IsSpawnAtSeats = !VRAvatarPerfTestingManager.instance.IsSpawnAtSeats;
            debugMenuView.UpdateSpawnAtSeatsButtonText();
        }
        
        public void OnAddAvatarButtonClicked()
        {
            VRAvatarPerfTestingManager.instance.AddAvatar(avatarSource, true, true);
        }

        public void OnRemoveAvatarButtonClicked()
        {
            VRAvatarPerfTestingManager.instance.RemoveAvatar();
        }

        public void OnEnableIKButtonClicked()
        {
            VRAvatarPerfTestingManager.instance.IsEnableIK = !VRAvatarPerfTestingManager.instance.IsEnableIK;
            debugMenuView.UpdateEnableIKButtonText();
        }

        public void OnShowMeshButtonClicked()
        {
            VRAvatarPerfTestingManager.instance.IsShowMesh = !VRAvatarPerfTestingManager.instance.IsShowMesh;
            debugMenuView.UpdateShowMeshButtonText();
        }

        public void OnResetSpawnAnchorButtonClicked()
        {
            ResetSpawnAnchor();
        }

        public void OnToggleAvatarSourceButtonClicked()
        {
            // Steps to the next value and wraps by the count of names, so integers 0 to count
            // minus one are visited; with three names, 2 becomes (2 + 1) % 3 = 0.
            avatarSource = (VRAvatarPerfTestingManager.AvatarSource)(((int)avatarSource + 1) % Enum.GetNames(typeof(VRAvatarPerfTestingManager.AvatarSource)).Length);
            debugMenuView.UpdateAvatarSourceLabelText(avatarSource);
        }

        public void OnIncreaseIKFrequencyInFrameCountButtonClicked()
        {
            // Clamps to 0..SupportedMinFrequencyInFrameCount, so pressing at the upper bound
            // leaves the value unchanged.
            VRAvatarPerfTestingManager.instance.IKFrequencyInFrameCount = Mathf.Clamp(VRAvatarPerfTestingManager.instance.IKFrequencyInFrameCount + 1, 0, AdaptiveIKFrequencyAdjuster.SupportedMinFrequencyInFrameCount);
            debugMenuView.UpdateIKFrequencyInFrameCountLabelText();
        }

        public void OnDecreaseIKFrequencyInFrameCountButtonClicked()
        {
            // At 0, the same clamp keeps a decrease at 0.
            VRAvatarPerfTestingManager.instance.IKFrequencyInFrameCount = Mathf.Clamp(VRAvatarPerfTestingManager.instance.IKFrequencyInFrameCount - 1, 0, AdaptiveIKFrequencyAdjuster.SupportedMinFrequencyInFrameCount);
            debugMenuView.UpdateIKFrequencyInFrameCountLabelText();
        }

        public void OnCombineAvatarButtonClicked()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.AvatarEvents.AvatarBodyCombineEvent());
        }

        #endregion

        #region Private Functions
        private void ResetSpawnAnchor()
        {
            // Without a self avatar the anchor is left as it was.
            if (VRMeetingAvatarManager.instance.SelfAvatar != null)
            {
                Vector3 position = VRMeetingAvatarManager.instance.SelfAvatar.avatarObj.transform.position;
                Vector3 headDirection = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
                // Dropping the vertical part keeps only the horizontal facing, so the spawn
                // rotation stays upright when the player looks up or down.
                headDirection.y = 0;
                Quaternion direction = Quaternion.LookRotation(headDirection, Vector3.up);
                VRAvatarPerfTestingManager.instance.SetSpawnAnchor(position, direction);
            }
        }
        #endregion

        #region Debug function for real avatar
        public void OnDisableIkFrequencyTestForLiveAvatar()
        {
            // Sends auto-detect with frame count 1, which the view shows as "Disable" rather than
            // as a number.
            CommonComponent.EventBus.TriggerEvent(new DebugAvatarIkFrequencyEvent(autoDetect:true, frameCount:1));
            debugMenuView.UpdateIKFrequencyInFrameCountLabelTextForLiveAvatar(true, 1);
        }
        public void OnSetIkFrequencyForLiveAvatar(int frequency)
        {
            // The frequency is passed through unclamped, unlike the test-avatar buttons.
            CommonComponent.EventBus.TriggerEvent(new DebugAvatarIkFrequencyEvent(autoDetect: false, frameCount: frequency));
            debugMenuView.UpdateIKFrequencyInFrameCountLabelTextForLiveAvatar(false, frequency);
        }
        #endregion
    }
}
