using System;
using CommonComponent;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Custom instruction menu controller class
    /// </summary>
    public class SetupInstructionMenuController : MenuController
    {
        private SetupInstructionMenuView setupInstructionView;

        /// <summary>
        /// delegation of Skip button clicked callback
        /// </summary>
        /// <value>The skip callback.</value>
        public Action SkipCallback { get; set; }

        /// <summary>
        /// delegation of Check button clicked callback
        /// </summary>
        /// <value>The check callback.</value>
        public Action CheckCallback { get; set; }

        /// <summary>
        /// delegation of Check again button clicked callback
        /// </summary>
        /// <value>The check again callback.</value>
        public Action CheckAgainCallback { get; set; }

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            // A view of any other type leaves this field null, and every view call below would
            // then throw.
            setupInstructionView = view as SetupInstructionMenuView;
        }

        /// <summary>
        /// Open menu
        /// </summary>
        /// <param name="openCompleteCallback">Callback function.</param>
        public override void Open(Action openCompleteCallback = null)
        {
            // The focus events carry the GameObject name, so this menu is identified by that name.
            base.Open(openCompleteCallback);
            EventBus.TriggerEvent(new MenuFocusEvent(this.gameObject.name));
        }

        /// <summary>
        /// Close menu
        /// </summary>
        /// <param name="closeCompleteCallback">Callback function.</param>
        public override void Close(Action closeCompleteCallback = null)
        {
            base.Close(closeCompleteCallback);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(this.gameObject.name));
        }

        void OnEnable()
        {
            // Runs on every enable, so the language is refreshed each time the menu is shown;
            // setupInstructionView must already be set by then.
            setupInstructionView.ChangeLanguage();
        }

        /// <summary>
        /// Sets to step1 view.
        /// </summary>
        public void SetToStep1()
        {
            setupInstructionView.SetToStep1View();
        }

        /// <summary>
        /// Sets to step2 view.
        /// </summary>
        public void SetToStep2()
        {
            setupInstructionView.SetToStep2View();
        }

        /// <summary>
        /// Sets to step3 view.
        /// </summary>
        public void SetToStep3()
        {
            setupInstructionView.SetToStep3View();
        }

        /// <summary>
        /// Callback function for skip button.
        /// </summary>
        public void OnSkipButtonClicked()
        {
            // Each callback is optional; an unassigned one makes the click do nothing.
            if (SkipCallback != null)
            {
                SkipCallback();
            }
        }

        /// <summary>
        /// Callback function for check button.
        /// </summary>
        public void OnCheckButtonClicked()
        {
            if (CheckCallback != null)
            {
                CheckCallback();
            }
        }

        /// <summary>
        /// Callback function for check again when network connection has no response.
        /// </summary>
        public void OnCheckAgainClicked()
        {
            if (CheckAgainCallback != null)
            {
                CheckAgainCallback();
            }
        }

        /// <summary>
        /// Sets accessed cloud status to true.
        /// </summary>
        public void SetAccessedCloudTrueStatus()
        {
            this.setupInstructionView.SetAccessedCloudTrueStatus();
        }

        /// <summary>
        /// Sets accessed cloud status to false.
        /// </summary>
        public void SetAccessedCloudFalseStatus()
        {
            this.setupInstructionView.SetAccessedCloudFalseStatus();
        }

        /// <summary>
        /// Sets accessed cloud status to NetworkError
        /// </summary>
        public void SetAccessedCloudNetworkErrorStatus()
        {
            this.setupInstructionView.SetAccessedCloudNetworkErrorStatus();
        }

        /// <summary>
        /// Sets to checking status.
        /// </summary>
        public void SetCheckingStatus()
        {
            // Checking is only ever switched on from this class; the view's own status setters
            // decide when it ends.
            this.setupInstructionView.SetChecking(true);
        }
    }
}
