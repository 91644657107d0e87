/*
 * On enable, the account-selection screen keeps its UI root hidden and shows the center logo
 * instead, since needToShowUI is fixed at false. If the fast-pass flag is set, it immediately
 * raises the external login event, the same action as the account button. The other button asks
 * for a state change to ReturnTellemexLoginState.
 */
using CommonComponent;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.UerLoginEvent;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SelectAccountStateController : MenuController
    {
        private SelectAccountStateView selectAccountStateView;
        protected override void SetMenuView(MenuView view)
        {
            selectAccountStateView = view as SelectAccountStateView;
        }

        protected override void CreateMenuModel()
        {
        }

        private void OnEnable()
        {
            // The root is hidden before the language refresh, so the screen is never briefly
            // visible.
            selectAccountStateView.EnableUIRoot(false);
            selectAccountStateView.OnLanguageChange();

            bool needToShowUI = false;
            selectAccountStateView.EnableUIRoot(needToShowUI);
            VRMeeting2DMenuManager.instance.ShowCenterLogo(!needToShowUI);
            if (ExtendArgumentUtils.BHasFastPassTicket)
            {
                OnTellemexAccountClicked();
            }
        }

        public void OnTellemexAccountClicked()
        {
            EventBus.TriggerEvent<UserExternalTellemexLoginEvent>(new UserExternalTellemexLoginEvent());
        }

        public void OnAnotherAccountClicked()
        {
            EventBus.TriggerEvent<StateToChangeEvent>(new StateToChangeEvent((int)VRMeetingStateEnum.ReturnTellemexLoginState));
        }

        /// <summary>
        /// Returns true only when the last login has expired. Whenever the lookup returns an
        /// account, its public name is written to the view, whether or not the login expired.
        /// </summary>
        private bool CheckNeedToShowSelectAccountUI()
        {
            List<AccountProfile> socialPools = new List<AccountProfile>();
            AccountProfile loginAccount;
            bool hasTellemexAccount; // currently not used

            bool isLastLoginExpired = SocialManager.instance.IsLastLoginExpired(out socialPools, out loginAccount, out hasTellemexAccount);

            if (loginAccount != null)
            {
                selectAccountStateView.SetPublicName(loginAccount.PublicName);
            }

            if (isLastLoginExpired)
            {
                return true;
            }
            return false;
        }
    }
}
