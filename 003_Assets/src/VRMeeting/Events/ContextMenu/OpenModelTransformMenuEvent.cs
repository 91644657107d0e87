/*
 * Names the model GameObject whose transform menu is to open; the reference cannot be reassigned.
 */
using UnityEngine;

namespace VRMeeting.Events.ContextMenu
{
    public class OpenModelTransformMenuEvent
    {
        public readonly GameObject model;
        
        public OpenModelTransformMenuEvent(GameObject model)
        {
            this.model = model;
        }
    }
}
