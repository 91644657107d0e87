/*
 * Keeps at most one of eight VR meeting panels open by tracking an open flag for each and reacting
 * to event bus messages. When a panel reports that it opened, the matching handler first calls
 * CloseOtherPanels, which sends a close or toggle request for every panel still flagged open, and
 * only then sets that panel's own flag. Closed events and hide events only clear flags, and every
 * scene load clears all of them. Bus listeners are added in OnEnable and removed in OnDisable,
 * while the scene-load hook is attached once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UniRx;
using ViverseVREventSystem;

namespace VRMeeting
{
    public class VRMeetingUniqueMenuManager : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily by the instance getter; nothing in this class assigns it in Awake or
        /// OnEnable.
        /// </summary>
        private static VRMeetingUniqueMenuManager _instance;

        /// <summary>
        ///  Bools to check if specific panels are opened in VRMeeting, only one panel can be open at most. Opening a new panel will
        ///  close opened one.
        /// </summary>
        private bool isProfilePanelOpened = false;
        /// <summary>
        /// These flags change only in this class's event handlers and in OnSceneLoaded, never
        /// inside CloseOtherPanels, so a flag stays true until its panel reports closing.
        /// </summary>
        private bool isRolesAndPermissionPanelOpened = false;
        private bool isMapPanelOpened = false;
        private bool isCalendarPanelOpened = false;
        private bool isAssembleGroupPanelOpened = false;
        private bool isSwitchBuildingPanelOpened = false;
        private bool isAvatarWebPanelOpened = false;
        private bool isSketchfabPanelOpened = false;

        public static VRMeetingUniqueMenuManager instance
        {
            get
            {
                // Unity's overloaded == treats a destroyed object as null, so a destroyed cached
                // instance also triggers a fresh scene search here.
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(VRMeetingUniqueMenuManager)) as VRMeetingUniqueMenuManager;
                    // With no active instance in the scene, the getter logs an error and returns
                    // null, so callers must handle a null result.
                    if (_instance == null)
                    {
                        Debug.LogError("There need to be one active VRMeetingUniqueMenuManager script on a GameObject in your scene.");
                    }
                }

                return _instance;
            }
        }

        private void Awake()
        {
            // Attached in Awake rather than OnEnable, so the reset in OnSceneLoaded runs on each
            // scene load even while the component is disabled.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>
        /// Each listener added here is removed in OnDisable with the same handler, so a disabled
        /// manager neither records panel state nor closes panels.
        /// </summary>
        private void OnEnable()
        {
            // For checking whether a specific menu is opened or not
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UsersProfile.UserProfilePanelOpenEvent>(OnUserProfilePanelOpened);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UsersProfile.UserProfilePanelCloseEvent>(OnUserProfilePanelClosed);
            // The show/hide event carries isVisible and drives the profile flag directly,
            // alongside the separate open and close events for the same panel.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UsersProfile.ShowHideUserProfilePanelEvent>(OnShowHideUserProfilePanel);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.HostControl.RolesAndPermissionPanelOpenedEvent>(OnRolesAndPermissionPanelOpened);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.HostControl.RolesAndPermissionPanelClosedEvent>(OnRolesAndPermissionPanelClosed);
            // The map and the calendar each report opening and closing through one event that
            // carries a visibility bool, so their handlers branch on it.
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Minimap.MinimapPanelVisibleEvent>(OnMapOpenedOrClosed);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.ViverseHomeUI.Events.ShowOrHideAgendaEvent>(OnCalendarOpenedOrClosed);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.AssembleGroup.AssembleGroupPanelOpenedEvent>(OnAssembleGroupPanelOpened);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.AssembleGroup.AssembleGroupPanelClosedEvent>(OnAssembleGroupPanelClosed);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UsersProfile.SwitchBuildingPanelOpenEvent>(OnSwitchBuildingPanelOpened);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UsersProfile.SwitchBuildingPanelCloseEvent>(OnSwitchBuildingPanelClosed);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UsersProfile.AvatarWebPanelOpenEvent>(OnAvatarWebPanelOpened);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UsersProfile.AvatarWebPanelCloseEvent>(OnAvatarWebPanelClosed);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Sketchfab.SketchfabPanelOpenedEvent>(OnSketchfabPanelOpened);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Sketchfab.SketchfabPanelClosedEvent>(OnSketchfabPanelClosed);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UsersProfile.UserProfilePanelOpenEvent>(OnUserProfilePanelOpened);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UsersProfile.UserProfilePanelCloseEvent>(OnUserProfilePanelClosed);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UsersProfile.ShowHideUserProfilePanelEvent>(OnShowHideUserProfilePanel);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.HostControl.RolesAndPermissionPanelOpenedEvent>(OnRolesAndPermissionPanelOpened);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.HostControl.RolesAndPermissionPanelClosedEvent>(OnRolesAndPermissionPanelClosed);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Minimap.MinimapPanelVisibleEvent>(OnMapOpenedOrClosed);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.ViverseHomeUI.Events.ShowOrHideAgendaEvent>(OnCalendarOpenedOrClosed);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.AssembleGroup.AssembleGroupPanelOpenedEvent>(OnAssembleGroupPanelOpened);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.AssembleGroup.AssembleGroupPanelClosedEvent>(OnAssembleGroupPanelClosed);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UsersProfile.SwitchBuildingPanelOpenEvent>(OnSwitchBuildingPanelOpened);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UsersProfile.SwitchBuildingPanelCloseEvent>(OnSwitchBuildingPanelClosed);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UsersProfile.AvatarWebPanelOpenEvent>(OnAvatarWebPanelOpened);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UsersProfile.AvatarWebPanelCloseEvent>(OnAvatarWebPanelClosed);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Sketchfab.SketchfabPanelOpenedEvent>(OnSketchfabPanelOpened);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Sketchfab.SketchfabPanelClosedEvent>(OnSketchfabPanelClosed);
        }

        /// <summary>
        /// Clearing every flag on scene load keeps state recorded in the previous scene from making
        /// CloseOtherPanels send close requests after the switch.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnSceneLoaded] Reset.");

            isProfilePanelOpened = false;
            isRolesAndPermissionPanelOpened = false;
            isMapPanelOpened = false;
            isCalendarPanelOpened = false;
            isAssembleGroupPanelOpened = false;
            isSwitchBuildingPanelOpened = false;
            isAvatarWebPanelOpened = false;
            isSketchfabPanelOpened = false;
        }

        /// <summary>
        /// Checks the flags in a fixed order and sends one close request per panel flagged open.
        /// Requests go out only when a flag is true, so an accurate flag is what keeps a
        /// toggle-style request from reaching a panel that is not showing. The flags are not
        /// cleared here; each one drops only when that panel's own closed or hidden event comes
        /// back to this class.
        /// </summary>
        private void CloseOtherPanels()
        {
            if (isProfilePanelOpened)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UsersProfile.OpenOrCloseUserProfilePanelEvent());
            }

            if (isRolesAndPermissionPanelOpened)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.HostControl.OpenRolesAndPermissionPanelEvent());
            }

            if (isCalendarPanelOpened)
            {
                // This is the same event type the class listens for, so when it is delivered
                // OnCalendarOpenedOrClosed receives bShow false and clears the calendar flag
                // without calling CloseOtherPanels again.
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.ViverseHomeUI.Events.ShowOrHideAgendaEvent(false));
            }

            if (isMapPanelOpened)
            {
                // The map is closed with its own close event, and its flag clears only when a
                // MinimapPanelVisibleEvent with isVisible false arrives.
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Minimap.CloseMinimapEvent());
            }

            if (isAssembleGroupPanelOpened)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.AssembleGroup.OpenOrCloseAssembleGroupPanelEvent());
            }

            if (isSwitchBuildingPanelOpened)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UsersProfile.OpenOrCloseSwitchBuildingPanelEvent());
            }

            if (isAvatarWebPanelOpened)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.UsersProfile.OpenOrCloseAvatarWebPanelEvent());
            }

            if (isSketchfabPanelOpened)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.Sketchfab.OpenOrCloseSketchfabPanelEvent());
            }
        }

        private void OnUserProfilePanelOpened(VRMeeting.Events.UsersProfile.UserProfilePanelOpenEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnUserProfilePanelOpened]");

            // Other panels are closed first and this flag is set afterwards. In the reverse order,
            // CloseOtherPanels would see the profile flag as true and send a close request to the
            // panel that has just opened.
            CloseOtherPanels();

            isProfilePanelOpened = true;
        }

        private void OnUserProfilePanelClosed(VRMeeting.Events.UsersProfile.UserProfilePanelCloseEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnUserProfilePanelClosed]");

            isProfilePanelOpened = false;
        }

        private void OnShowHideUserProfilePanel(VRMeeting.Events.UsersProfile.ShowHideUserProfilePanelEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnShowHideUserProfilePanel] Show: " + theEvent.isVisible);

            // Show and hide both arrive here. A show through this event sets the flag without
            // calling CloseOtherPanels, so other panels stay open.
            isProfilePanelOpened = theEvent.isVisible;
        }

        private void OnRolesAndPermissionPanelOpened(VRMeeting.Events.HostControl.RolesAndPermissionPanelOpenedEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnRolesAndPermissionPanelOpened]");

            CloseOtherPanels();

            isRolesAndPermissionPanelOpened = true;
        }

        private void OnRolesAndPermissionPanelClosed(VRMeeting.Events.HostControl.RolesAndPermissionPanelClosedEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnRolesAndPermissionPanelClosed]");

            isRolesAndPermissionPanelOpened = false;
        }

        private void OnMapOpenedOrClosed(VRMeeting.Events.Minimap.MinimapPanelVisibleEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnMapOpenedOrClosed] Open: " + theEvent.isVisible);

            // Example: with the calendar flag true, a visible map event sends
            // ShowOrHideAgendaEvent(false) and then sets the map flag. A hidden map event only
            // clears the map flag.
            if (theEvent.isVisible == true)
            {
                CloseOtherPanels();
                isMapPanelOpened = true;
            }
            else
            {
                isMapPanelOpened = false;
            }
        }

        private void OnCalendarOpenedOrClosed(VRMeeting.ViverseHomeUI.Events.ShowOrHideAgendaEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnMapOpenedOrClosed] Open: " + theEvent.bShow);

            // The calendar follows the same pattern as the map, using bShow in place of isVisible.
            if (theEvent.bShow == true)
            {
                CloseOtherPanels();
                isCalendarPanelOpened = true;
            }
            else
            {
                isCalendarPanelOpened = false;
            }
        }

        private void OnAssembleGroupPanelOpened(VRMeeting.Events.AssembleGroup.AssembleGroupPanelOpenedEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnAssembleGroupPanelOpened]");

            CloseOtherPanels();

            isAssembleGroupPanelOpened = true;
        }

        private void OnAssembleGroupPanelClosed(VRMeeting.Events.AssembleGroup.AssembleGroupPanelClosedEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnAssembleGroupPanelClosed]");

            isAssembleGroupPanelOpened = false;
        }

        private void OnSwitchBuildingPanelOpened(VRMeeting.Events.UsersProfile.SwitchBuildingPanelOpenEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnSwitchBuildingPanelOpened]");

            // Like the other open handlers, the flag is set only after the close requests are
            // sent, so this panel is not asked to close by its own open event.
            CloseOtherPanels();

            isSwitchBuildingPanelOpened = true;
        }

        private void OnSwitchBuildingPanelClosed(VRMeeting.Events.UsersProfile.SwitchBuildingPanelCloseEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnSwitchBuildingPanelClosed]");

            isSwitchBuildingPanelOpened = false;
        }

        private void OnAvatarWebPanelOpened(VRMeeting.Events.UsersProfile.AvatarWebPanelOpenEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnAvatarWebPanelOpened]");

            CloseOtherPanels();

            isAvatarWebPanelOpened = true;
        }

        private void OnAvatarWebPanelClosed(VRMeeting.Events.UsersProfile.AvatarWebPanelCloseEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnAvatarWebPanelClosed]");

            isAvatarWebPanelOpened = false;
        }

        private void OnSketchfabPanelOpened(VRMeeting.Events.Sketchfab.SketchfabPanelOpenedEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnSketchfabPanelOpened]");

            CloseOtherPanels();

            isSketchfabPanelOpened = true;
        }

        private void OnSketchfabPanelClosed(VRMeeting.Events.Sketchfab.SketchfabPanelClosedEvent theEvent)
        {
            Debug.Log("[VRMeetingUniqueMenuManager::OnSketchfabPanelClosed]");

            // Closing only clears this flag and reopens nothing, so afterwards every flag can be
            // false.
            isSketchfabPanelOpened = false;
        }
    }
}
