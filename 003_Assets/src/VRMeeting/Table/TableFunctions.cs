using CommonComponent;
using UnityEngine;
using VRMeeting.Events.TableEvents;

namespace VRMeeting.Table
{
    /// <summary>
    /// The table requests of the table menus: preview, share or close the table of the room.
    /// </summary>
    public class TableFunctions : MonoBehaviour
    {
        public void RequestPreviewTable(TableShape tableShape, TableSize tableSize, string requestUserId)
        {
            Debug.Log("[TableFunctions::RequestPreviewTable] shape: " + tableShape + ", size: " + tableSize);
            // Only publishes the request; subscribers to the event do the previewing, so nothing
            // changes here.
            EventBus.TriggerEvent(new RequestPreviewTableEvent(tableShape, tableSize, requestUserId));
        }

        public void RequestShareTable(TableShape tableShape, TableSize tableSize, string requestUserId)
        {
            Debug.Log("[TableFunctions::RequestShareTable] shape: " + tableShape + ", size: " + tableSize);
            // The requester's id travels with the event so subscribers can tell who asked.
            EventBus.TriggerEvent(new RequestShareTableEvent(tableShape, tableSize, requestUserId));
        }

        public void RequestCloseTable(string requestUserId)
        {
            Debug.Log("[TableFunctions::RequestCloseTable]");
            // Closing carries no shape or size, only the requester.
            EventBus.TriggerEvent(new RequestCloseTableEvent(requestUserId));
        }
    }
}
