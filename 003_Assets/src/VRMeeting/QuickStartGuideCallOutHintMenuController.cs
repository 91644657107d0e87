/*
 * Extends the call-out hint menu for the quick start guide by keeping a typed reference to its
 * view and refreshing that view each time the menu is enabled.
 */
using UnityEngine;
using VRMeeting.Tutorial;

namespace VRMeeting
{
    namespace Menu
    {
        public class QuickStartGuideCallOutHintMenuController : CallOutHintMenuController
        {
            private QuickStartGuideCallOutHintView quickStartGuideCallOutHintView;

            protected override void SetMenuView(MenuView view)
            {
                // Base setup runs first; the cast yields null if the view is not a
                // QuickStartGuideCallOutHintView, and OnEnable needs it set.
                base.SetMenuView(view);

                quickStartGuideCallOutHintView = view as QuickStartGuideCallOutHintView;
            }

            protected override void OnEnable()
            {
                // The base enable logic runs before the view refresh.
                base.OnEnable();

                quickStartGuideCallOutHintView.UpdateView();
            }

            protected override void CreateMenuModel()
            {
            }
        }
    }
}
