/*
 * Carries the model GameObject whose context menu closed, fixed when the event is built.
 */
using UnityEngine;

namespace VRMeeting.Events.ContextMenu
{
    public class ModelContextMenuClosedEvent
    {
        public readonly GameObject model;
        
        public ModelContextMenuClosedEvent(GameObject model)
        {
            this.model = model;
        }
    }
}
