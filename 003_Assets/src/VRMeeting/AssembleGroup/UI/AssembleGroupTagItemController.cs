/*
 * Controller for one tag item that stands for a user. SetupData stores the user info and shows the
 * name. Clicking reports that user's acc_id through OnBtnClickCallback, and SetEnable turns the
 * delete button and its collider on or off together.
 */
using System;
using AvatarBundle;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Apis;
using VRMeeting.Database.Entity;
using VRMeeting.Database.Result;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.SceneManagement;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.AssembleGroup.UI
{
    public class AssembleGroupTagItemController : MonoBehaviour
    {
        private static readonly string TAG = "AssembleGroupTagItemController";

        [SerializeField] private AssembleGroupTagItemView view;

        [SerializeField] private InteractButton deleteCtrl;

        private VfbUserInfo userInfo;

        public System.Action<string> OnBtnClickCallback;

        /// <summary>
        /// Username and UserId read the stored userInfo, so they work only after SetupData has run.
        /// </summary>
        public string Username => userInfo.name;

        public string UserId => userInfo.acc_id;

        public void SetupData(VfbUserInfo userInfo)
        {
            this.userInfo = userInfo;

            view.SetUserName(userInfo.name);


            // The name is logged after passing through SyncStringUtils.GetHideString rather than
            // being logged directly.
            Debug.Log("[" + TAG + "::SetupData] userId: "
                      + userInfo.acc_id + " name: " + SyncStringUtils.GetHideString(userInfo.name, 3));
        }

        public void SetEnable(bool isEnable)
        {
            deleteCtrl.SetBtnEnable(isEnable);
            deleteCtrl.SetColliderEnable(isEnable);
        }

        /// <summary>
        /// Orders tag items by Username using string.CompareTo; the cast throws if target is not an
        /// AssembleGroupTagItemController.
        /// </summary>
        public int CompareTo(object target)
        {
            AssembleGroupTagItemController usr = (AssembleGroupTagItemController) target;
            return this.Username.CompareTo(usr.Username);
        }

        public void OnBtnClick()
        {
            // A click before SetupData is ignored, because no user id exists to report yet.
            if (userInfo != null)
            {
                OnBtnClickCallback.Invoke(userInfo.acc_id);
            }
        }
    }
}
