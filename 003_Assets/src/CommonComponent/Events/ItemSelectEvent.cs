using UnityEngine;

namespace CommonComponent.Events
{
    /// <summary> A menu item (button) was pressed. </summary>
    public class ItemSelectEvent
    {
        /// <summary>
        /// The pressed item's GameObject, as given by the sender.
        /// </summary>
        public readonly GameObject item;

        public ItemSelectEvent(GameObject item)
        {
            this.item = item;
        }
    }
}
