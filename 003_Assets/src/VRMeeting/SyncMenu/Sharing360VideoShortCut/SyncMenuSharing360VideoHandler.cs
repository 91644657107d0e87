/*
 * Join button callback that turns on the publish button of the 360 video sphere manager singleton
 * and then calls its Show with null and true.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SyncMenu.Sharing360VideoShortCut
{
    public class SyncMenuSharing360VideoHandler : MonoBehaviour
    {
        [SerializeField] private InteractButton joinBtn;

        public void OnJoinBtnClicked()
        {
            Debug.Log("SyncMenuSharing360VideoHandler::OnJoinBtnClicked");
            JalveVik.Video360SphereManager.Instance.SetPublishBtnStatus(true);
            JalveVik.Video360SphereManager.Instance.Show(null, true);
        }
    }
}
