using UnityEngine;

namespace CommonComponent.Events
{
    /// <summary> A menu's back button was pressed. </summary>
    public class MenuBackEvent
    {
        /// <summary>
        /// The back button that was pressed, as given by the sender.
        /// </summary>
        public readonly GameObject button;

        public MenuBackEvent(GameObject button)
        {
            this.button = button;
        }
    }
}
