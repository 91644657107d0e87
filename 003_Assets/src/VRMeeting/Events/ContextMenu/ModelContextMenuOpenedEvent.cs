/*
 * Carries the model GameObject whose context menu opened, readonly after the constructor runs.
 */
using UnityEngine;

namespace VRMeeting.Events.ContextMenu
{
    public class ModelContextMenuOpenedEvent
    {
        public readonly GameObject model;
        
        public ModelContextMenuOpenedEvent(GameObject model)
        {
            this.model = model;
        }
    }
}
