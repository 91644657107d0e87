/*
 * Editor context-menu actions that raise EventBus events by hand. They create the placed-objects
 * list panel in two modes at one fixed pose, destroy it, and assign or unassign a co-host with
 * fixed id strings.
 */
using UnityEngine;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    public class TestPlacedObjectsPanelSpawner : MonoBehaviour
    {
        /// <summary>
        /// One position and one Euler rotation in degrees, shared by both create actions and turned
        /// into a Quaternion each time an event is built.
        /// </summary>
        Vector3 vvhSpawnPos = new Vector3(-7.149f, 1.528f, 2.812f);
        Vector3 vvhSpawnRot = new Vector3(0, 15.61f, 0);

        [ContextMenu(nameof(TestCreateUI_OwnerMode))]
        public void TestCreateUI_OwnerMode()
        {
            // Both bool arguments are true here and false in the guest variant; the pose is the
            // same.
            CommonComponent.EventBus.TriggerEvent(new CreatePlacedObjectsListPanelEvent(true, true, vvhSpawnPos, Quaternion.Euler(vvhSpawnRot)));
        }

        [ContextMenu(nameof(TestCreateUI_GuestMode))]
        public void TestCreateUI_GuestMode()
        {
            CommonComponent.EventBus.TriggerEvent(new CreatePlacedObjectsListPanelEvent(false, false, vvhSpawnPos, Quaternion.Euler(vvhSpawnRot)));
        }

        [ContextMenu(nameof(TestDestroyUI))]
        public void TestDestroyUI()
        {
            CommonComponent.EventBus.TriggerEvent(new DestroyPlacedObjectsListPanelEvent());
        }

        [ContextMenu(nameof(TestHostControlBeAssignedCoHost))]
        public void TestHostControlBeAssignedCoHost()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeAssignedCoHostEvent("123", "456"));
        }

        [ContextMenu(nameof(TestHostControlBeUnassignedCoHost))]
        public void TestHostControlBeUnassignedCoHost()
        {
            CommonComponent.EventBus.TriggerEvent(new Events.Multiplayer.HostControl.VRMeetingMultiplayerHostControlBeUnAssignedCoHostEvent("123"));
        }
    }
}
