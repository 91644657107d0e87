using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PlacedObjects;

namespace VRMeeting.PlacedObjects
{
    // The room's placed objects panel: made where the roles panel asks, with my owner states, and ended by its close.
    public class PlacedObjectsPanelDevice : MonoBehaviour
    {
        [SerializeField] private GameObject placedObjectsPanelPrefab;

        private GameObject placedObjectsPanel;

        /// <summary>
        /// Listens only while enabled.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<CreatePlacedObjectsListPanelEvent>(OnCreatePlacedObjectsListPanelEvent);
            EventBus.StartListeningEvent<DestroyPlacedObjectsListPanelEvent>(OnDestroyPlacedObjectsListPanelEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreatePlacedObjectsListPanelEvent>(OnCreatePlacedObjectsListPanelEvent);
            EventBus.StopListeningEvent<DestroyPlacedObjectsListPanelEvent>(OnDestroyPlacedObjectsListPanelEvent);
        }

        private void OnCreatePlacedObjectsListPanelEvent(CreatePlacedObjectsListPanelEvent inEvent)
        {
            Debug.Log($"[PlacedObjectsPanelDevice][OnCreatePlacedObjectsListPanelEvent] isSpaceOwner: {inEvent.isSpaceOwner}, isCoOwner: {inEvent.isCoOwner}");
            // The device holds one panel reference.
            placedObjectsPanel = Instantiate(placedObjectsPanelPrefab, inEvent.position, inEvent.rotation);
            // Runs right after Instantiate and before the view's Start. The reactive layout
            // subscribed in Start then sees these owner states at once.
            placedObjectsPanel.GetComponent<PlacedObjectsPanelView>().InitialOwnerState(inEvent.isSpaceOwner, inEvent.isCoOwner);
            // Lets listeners fill and drive the new panel.
            EventBus.TriggerEvent(new PlacedObjectsListPanelCreatedEvent(placedObjectsPanel));
        }

        private void OnDestroyPlacedObjectsListPanelEvent(DestroyPlacedObjectsListPanelEvent inEvent)
        {
            Debug.Log("[PlacedObjectsPanelDevice][OnDestroyPlacedObjectsListPanelEvent]");
            Destroy(placedObjectsPanel);
            // Cleared so no destroyed panel is kept.
            placedObjectsPanel = null;
            EventBus.TriggerEvent(new PlacedObjectsListPanelDestroyedEvent());
        }
    }
}
