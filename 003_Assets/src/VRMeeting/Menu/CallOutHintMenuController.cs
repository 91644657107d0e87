using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Call out hint menu controller.
    /// </summary>
    public class CallOutHintMenuController : MenuController
    {
        // Menu view.
        private CallOutHintView callOutHintMenuView = null;

        /// <summary>
        /// Init menu view.
        /// </summary>
        /// /// <param name="view">The generated menu view.</param>
        protected override void SetMenuView(MenuView view)
        {
            callOutHintMenuView = view as CallOutHintView;
        }

        /// <summary>
        /// Overrides should call base to keep the language refresh. The view must already be set by
        /// SetMenuView when the object is enabled.
        /// </summary>
        protected virtual void OnEnable()
        {
            callOutHintMenuView.ChangeLanguage();
        }

        protected override void CreateMenuModel()
        {

        }
    }
}
