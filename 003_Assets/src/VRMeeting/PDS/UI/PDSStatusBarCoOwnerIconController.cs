/*
 * Shows the co-owner of a published window as an icon on the status bar, and removes that co-owner
 * either when the button is clicked or when that user leaves the room. SetRequesterIdAndShowInfo
 * stores the user id and fills the view from the online user data. OnRemoveCoOwnerBtnClick later
 * passes that stored id to the status bar's RemoveCoOwner. The leave-room subscription follows
 * OnEnable and OnDisable, so it is live only while the icon's game object is active, and
 * Show(false) ends it too.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.PDS.UI
{
    public class PDSStatusBarCoOwnerIconController : MonoBehaviour
    {
        [SerializeField]
        private PDSStatusBarCoOwnerIconView view = null;

        [SerializeField]
        private PDSStatusBarBaseController statusBar = null;

        /// <summary>
        /// Id of the user shown on the icon; stays null until SetRequesterIdAndShowInfo runs, and
        /// removal is refused with an error log while it is null or empty. Removal does not clear
        /// it.
        /// </summary>
        private string coOwnerId = null;

        /// <summary>
        /// Paired with OnDisable so the handler is registered only while this component is enabled
        /// and never outlives deactivation.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[PDSStatusBarCoOwnerIconController][OnEnable][Enter]");

            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);

            Debug.Log("[PDSStatusBarCoOwnerIconController][OnEnable][Leave]");
        }

        private void OnDisable()
        {
            Debug.Log("[PDSStatusBarCoOwnerIconController][OnDisable][Enter]");

            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);

            Debug.Log("[PDSStatusBarCoOwnerIconController][OnDisable][Leave]");
        }
        
        /// <summary>
        /// Deactivating the game object also disables this component, which unsubscribes it from
        /// the leave-room event.
        /// </summary>
        public void Show(bool inShow)
        {
            Debug.Log("[PDSStatusBarCoOwnerIconController][Show][Enter] inShow : " + inShow);

            this.gameObject.SetActive(inShow);

            Debug.Log("[PDSStatusBarCoOwnerIconController][Show][Leave]");
        }

        public void SetRequesterIdAndShowInfo(string inUserId)
        {
            Debug.Log("[PDSStatusBarCoOwnerIconController][SetRequesterIdAndShowInfo][Enter] inUserId : " + inUserId);

            // The id is stored even when no online user is found below, so a later removal still
            // uses it while the view keeps whatever it showed before.
            coOwnerId = inUserId;

            var userData = VRMeetingDataManager.instance.UsersData.GetOnlineUser(coOwnerId);
            if (userData != null)
            {
                view.LoadAndShowAvatarIcon(userData);
                view.SetUserName(userData.Profile.Name);
                view.SetupL10n();
            }
            else
            {
                Debug.LogError("[PDSRequestWindowControlUiController][SetRequesterIdAndShowInfo] Unable to get online user, id : " + coOwnerId);
            }

            Debug.Log("[PDSStatusBarCoOwnerIconController][SetRequesterIdAndShowInfo][Leave]");
        }

        /// <summary>
        /// Both the success and the error callback hide the icon and bring back the unpublish
        /// button, so the bar returns to its no-co-owner state whatever the server answers.
        /// </summary>
        public void OnRemoveCoOwnerBtnClick()
        {
            Debug.Log("[PDSStatusBarCoOwnerIconController][OnRemoveCoOwnerBtnClick][Enter]");

            if (string.IsNullOrEmpty(coOwnerId) == false)
            {
                statusBar.RemoveCoOwner(coOwnerId, (inStr) =>
                {
                    Debug.Log("[PDSStatusBarCoOwnerIconController][OnRemoveCoOwnerBtnClick] RejectRequestControl complete");

                    Show(false);
                    statusBar.StatusBarView.ShowUnPublishBtn(true);

                }, (inErr) =>
                {
                    Debug.LogError("[PDSStatusBarCoOwnerIconController][OnRemoveCoOwnerBtnClick] RejectRequestControl error : " + inErr);

                    Show(false);
                    statusBar.StatusBarView.ShowUnPublishBtn(true);
                });
            }
            else
            {
                Debug.LogError("[PDSStatusBarCoOwnerIconController][OnRemoveCoOwnerBtnClick] coOwnerId is null or empty");
            }

            Debug.Log("[PDSStatusBarCoOwnerIconController][OnRemoveCoOwnerBtnClick][Leave]");
        }

        /// <summary>
        /// Only an exact, non-empty match between the leaving user's id and the stored co-owner id
        /// triggers removal, the same path as pressing the button; events for any other user are
        /// ignored.
        /// </summary>
        private void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent inEvent)
        {
            Debug.Log("[PDSStatusBarCoOwnerIconController][OnOtherPlayerLeftRoom][Enter]");

            if ((inEvent != null) &&
                (inEvent.user != null) &&
                (inEvent.user.Profile != null))
            {
                Debug.LogError("[PDSStatusBarCoOwnerIconController][OnOtherPlayerLeftRoom] id :" + inEvent.user.Profile.Id);

                if ((string.IsNullOrEmpty(inEvent.user.Profile.Id) == false) &&
                    (coOwnerId == inEvent.user.Profile.Id))
                {
                    OnRemoveCoOwnerBtnClick();
                }
            }

            Debug.Log("[PDSStatusBarCoOwnerIconController][OnOtherPlayerLeftRoom][Leave]");
        }
    }
}
