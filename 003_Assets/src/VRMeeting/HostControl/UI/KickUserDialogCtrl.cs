using UnityEngine;

namespace VRMeeting.HostControl.UI
{
    /// <summary>
    /// Dialog to remove one user (user set) or all the users (no user) from the room.
    /// </summary>
    public class KickUserDialogCtrl : CommonDialogCtrl
    {
        [SerializeField] private GameObject singleUserContent = null;
        [SerializeField] private GameObject allUsersContent = null;

        public override void Open(string dialogName = "")
        {
            // This reads CurrentUserId, so SetUser must come before Open. An empty id shows the
            // content for all users, a set id the single-user content.
            base.Open(dialogName);
            bool isSingleUser = !string.IsNullOrEmpty(CurrentUserId);
            if (singleUserContent != null)
            {
                singleUserContent.SetActive(isSingleUser);
            }
            if (allUsersContent != null)
            {
                allUsersContent.SetActive(!isSingleUser);
            }
        }
    }
}
