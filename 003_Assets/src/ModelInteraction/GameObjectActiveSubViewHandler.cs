/*
 * Shows or hides its own GameObject when the parent view is shown or hidden. Hover, idle,
 * interacting and init requests are ignored.
 */
using UnityEngine;

namespace ModelInteraction
{
    [System.Serializable]
    public class GameObjectActiveSubViewHandler : SubInteractionViewHandlerBase
    {

        public override void ShowSubViewActive(bool onoff)
        {
            this.gameObject.SetActive(onoff);
        }

        public override void ShowSubViewHover()
        {

        }

        public override void ShowSubViewIdle()
        {

        }

        public override void ShowSubViewInteracting()
        {

        }

        public override void SubViewInit()
        {

        }
    }
}
