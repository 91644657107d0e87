using UnityEngine;

namespace VRMeeting.Menu.ContextMenu
{
    /// <summary>
    /// The context menu of one placed 3D model (VR panel or the viewer's advanced panel).
    /// </summary>
    public abstract class IModelContextMenuController : MenuController
    {
        private GameObject model;

        // The model this menu works on.
        public GameObject Model
        {
            get { return model; }
        }

        /// <summary>
        /// Binds this menu to its model; calling it again points the same menu at another model.
        /// </summary>
        public virtual void initialize(GameObject model)
        {
            this.model = model;
        }
    }
}
