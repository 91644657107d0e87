/*
 * Controller for one selectable user row. Awake routes the switch button's clicks through
 * OnBtnClick, which reports the user's acc_id and the new selection state to OnBtnClickCallback.
 * The row's buttons are enabled only while the row is visible and no assemble period is running.
 * SetAssembleGrouping starts such a period: it deselects the row and keeps it locked until a
 * coroutine clears the flag at the end time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AvatarBundle;
using CommonComponent;
using Cysharp.Threading.Tasks;
using UnityEngine;
using VRMeeting.Apis;
using VRMeeting.Database.Entity;
using VRMeeting.Database.Result;
using VRMeeting.SceneManagement;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupUserItemController : MonoBehaviour
    {
        private static readonly string TAG = "AssembleGroupUserItemController";

        [SerializeField] private AssembleGroupUserItemView view;
        [SerializeField] private SwitchButtonCtrl switchButtonCtrl;

        private VfbUserInfo userInfo;

        /// <summary>
        /// Defaults to visible and not grouping, so a new row starts with its buttons enabled.
        /// </summary>
        private bool isVisible = true;
        private bool isAssembleGrouping = false;

        public System.Action<string, bool> OnBtnClickCallback;

        public string Username => userInfo.name;

        public string UserId => userInfo.acc_id;
        public bool IsSelected => switchButtonCtrl.IsSwitchToEnable;

        public bool IsAssembleGrouping => isAssembleGrouping;

        private void Awake()
        {
            // Wires the switch's click into OnBtnClick, so clicks forward to OnBtnClickCallback
            // only after Awake has run.
            switchButtonCtrl.OnBtnClick = OnBtnClick;
        }

        public void SetupData(VfbUserInfo userInfo)
        {
            this.userInfo = userInfo;

            view.SetUserName(userInfo.name);
            view.SetUserEmail(userInfo.email);

            Debug.Log("[" + TAG + "::SetupData] userId: "
                      + userInfo.acc_id + " name: " + SyncStringUtils.GetHideString(userInfo.name, 3)
                      + " email: " + SyncStringUtils.GetHideString(userInfo.email, 3));
        }

        public void SetVisible(bool isVisible)
        {
            this.isVisible = isVisible;
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            // Both flags combine here, so a visible row in an assemble period stays disabled until
            // the coroutine clears isAssembleGrouping.
            switchButtonCtrl.SetAllButtonEnable(isVisible && !isAssembleGrouping);
        }

        public void SetSelected(bool isSelected)
        {
            switchButtonCtrl.SetDefaultValue(isSelected);
        }

        public int CompareTo(object target)
        {
            AssembleGroupUserItemController usr = (AssembleGroupUserItemController) target;
            return this.Username.CompareTo(usr.Username);
        }

        public void SetAssembleGrouping(float endTime)
        {
            // endTime is compared with Time.time, so a time that has already passed leaves the row
            // unchanged.
            if (Time.time >= endTime)
            {
                return;
            }

            isAssembleGrouping = true;
            // Deselects the row when the period starts, so a user who is being assembled does not
            // stay in the current selection.
            SetSelected(false);
            UpdateButtonState();

            // The remaining time becomes the wait: with Time.time at 100 and endTime at 130, the
            // row unlocks after about 30 seconds.
            float duration = endTime - Time.time;
            StartCoroutine(CoroutineUpdateAssembleGroup(duration));
        }

        private IEnumerator CoroutineUpdateAssembleGroup(float duration)
        {
            // WaitForSeconds runs on scaled time, the same clock as Time.time used to compute
            // duration.
            yield return new WaitForSeconds(duration);

            isAssembleGrouping = false;
            UpdateButtonState();
        }

        public void OnBtnClick(bool isSelected)
        {
            if (userInfo != null)
            {
                OnBtnClickCallback.Invoke(userInfo.acc_id, isSelected);
            }
        }
    }
}
