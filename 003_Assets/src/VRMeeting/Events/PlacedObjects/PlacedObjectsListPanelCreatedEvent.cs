/*
 * Wraps one GameObject reference, set once in the constructor; the object itself is shared, not
 * copied.
 */
using UnityEngine;

namespace VRMeeting.Events.PlacedObjects
{
    public class PlacedObjectsListPanelCreatedEvent 
    {
        public readonly GameObject panelObject;

        public PlacedObjectsListPanelCreatedEvent(GameObject panelObject)
        {
            this.panelObject = panelObject;
        }
    }

}
