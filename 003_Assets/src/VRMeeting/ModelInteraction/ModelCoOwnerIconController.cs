/*
 * Controls the status-bar icon for one co-owner of a model: it shows that user's avatar and name
 * and offers a button to remove them. SetRequesterIdAndShowInfo stores the id and fills the view
 * from the online user list. OnRemoveCoOwnerBtnClick passes the stored id to
 * ModelNameCardController.RemoveCoOwner and hides the icon once that call reports either success
 * or an error.
 */
using CommonComponent;
using Gizmo3DDefines;
using UnityEngine;
using VRMeeting.Menu.NameCard;
using VRMeeting.PDS.UI;
using VRMeeting.Users;

namespace VRMeeting.ModelInteraction
{
    public class ModelCoOwnerIconController : MonoBehaviour
    {

        [SerializeField]
        PDSStatusBarCoOwnerIconView view;


        [SerializeField]
        ModelNameCardController modelNameCardController;


        private string coOwnerId;

        public void Show(bool inShow)
        {
            Debug.Log("[ModelCoOwnerIconController][Show][Enter] inShow : " + inShow);
            gameObject.SetActive(inShow);
            Debug.Log("[ModelCoOwnerIconController][Show][Leave]");
        }


        public void SetRequesterIdAndShowInfo(string inUserId)
        {
            Debug.Log("[ModelCoOwnerIconController][SetRequesterIdAndShowInfo][Enter] inUserId : " + inUserId);

            // The id is stored before the lookup, so removal still works when the user is not
            // online and the view stays unfilled.
            coOwnerId = inUserId;
            User exampleServerUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(coOwnerId);
            if (exampleServerUser != null)
            {
                view.LoadAndShowAvatarIcon(exampleServerUser);
                view.SetUserName(exampleServerUser.Profile.Name);

                // Localized texts are set here only when the user was found.
                view.SetupL10n();
            }
            else
            {
                Debug.LogError("[ModelCoOwnerIconController][SetRequesterIdAndShowInfo] Unable to get online user, id : " + coOwnerId);
            }
            Debug.Log("[ModelCoOwnerIconController][SetRequesterIdAndShowInfo][Leave]");
        }


        public void OnRemoveCoOwnerBtnClick()
        {
            Debug.Log("[ModelCoOwnerIconController][OnRemoveCoOwnerBtnClick][Enter]");

            // Without a stored id nothing is sent and the icon stays visible.
            if ( string.IsNullOrEmpty(coOwnerId))
            {
                Debug.LogError("[ModelCoOwnerIconController][OnRemoveCoOwnerBtnClick] coOwnerId is null or empty");
            }
            else
            {
                modelNameCardController.RemoveCoOwner(coOwnerId,
                    (inStr) =>
                    {
                        Debug.Log("[ModelCoOwnerIconController][OnRemoveCoOwnerBtnClick] RejectRequestControl complete");
                        Show(false);
                    },

                    (inErr) =>
                    {
                        Debug.LogError("[ModelCoOwnerIconController][OnRemoveCoOwnerBtnClick] RejectRequestControl error : " + inErr);
                        Show(false);
                    }
                );
            }


            Debug.Log("[ModelCoOwnerIconController][OnRemoveCoOwnerBtnClick][Leave]");
        }


    }
}
