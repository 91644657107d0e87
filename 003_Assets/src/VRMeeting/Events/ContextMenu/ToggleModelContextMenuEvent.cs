/*
 * Names the model GameObject whose context menu is toggled; the reference is set once at
 * construction.
 */
using UnityEngine;

namespace VRMeeting.Events.ContextMenu
{
    public class ToggleModelContextMenuEvent
    {
        public readonly GameObject model;
        
        public ToggleModelContextMenuEvent(GameObject model)
        {
            this.model = model;
        }
    }
}
