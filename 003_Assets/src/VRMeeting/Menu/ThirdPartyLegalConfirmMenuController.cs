using System;
using UnityEngine;

namespace VRMeeting.Menu
{
    // Legal agreement menu: the user agrees or disagrees, the answer goes to IAgreeCallback.
    public class ThirdPartyLegalConfirmMenuController : MenuController
    {
        public Action<bool> IAgreeCallback;

        private ThirdPartyLegalConfirmMenuView confirmView;

        protected override void Awake()
        {
            base.Awake();
            confirmView = GetComponentInChildren<ThirdPartyLegalConfirmMenuView>(true);
        }

        /// <summary>
        /// Each open clears both checkboxes and re-enables the view, so an earlier answer never
        /// carries into a new opening.
        /// </summary>
        public override void Open(Action openCompleteCallback = null)
        {
            base.Open(openCompleteCallback);
            if (confirmView != null)
            {
                confirmView.SetIAgreeCheckbox(false);
                confirmView.SetIDisagreeCheckbox(false);
                confirmView.OnLanguageChange();
                confirmView.EnableMenuViewInteraction(true);
            }
        }

        public void OnIAgreeButtonClicked()
        {
            Answer(true);
        }

        public void OnIDisagreeButtonClicked()
        {
            Answer(false);
        }

        /// <summary>
        /// Ticks exactly one checkbox and locks the view before reporting. A second answer cannot
        /// be given until Open runs again. With no callback set, the answer is only logged.
        /// </summary>
        private void Answer(bool agree)
        {
            Debug.Log("[ThirdPartyLegalConfirmMenuController::Answer] agree:" + agree);
            if (confirmView != null)
            {
                confirmView.SetIAgreeCheckbox(agree);
                confirmView.SetIDisagreeCheckbox(!agree);
                confirmView.EnableMenuViewInteraction(false);
            }
            IAgreeCallback?.Invoke(agree);
        }
    }
}
