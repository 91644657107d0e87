/*
 * Shows another user's request to control the local user's published content window and lets the
 * owner accept or reject it. SetParentUiRef supplies the PDSUiStackObj whose
 * MyPublishedContentWindowData and StatusBar both handlers use. SetRequesterIdAndShowInfo sets
 * requesterId, which both handlers need. Accepting adds the requester as co-owner and saves the
 * window data through the web service; only on success does it notify peers and update the status
 * bar. Rejecting either removes an existing co-owner through the same web update or just sends a
 * reject message. Both handlers act only when the local user owns the window.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using VRMeeting.Multiplayer;
using VRMeeting.Users;

namespace VRMeeting.PDS.UI
{
    public class PDSRequestWindowControlUiController : MonoBehaviour
    {
        #region UI Variables
        [SerializeField]
        private PDSRequestWindowControlUiView menuView;

        #endregion

        #region Public Variables
        #endregion

        #region Private Variables
        /// <summary>
        /// Set by SetRequesterIdAndShowInfo; read by both handlers and by their web-request
        /// callbacks.
        /// </summary>
        private string requesterId;
        /// <summary>
        /// Set through SetParentUiRef; both handlers log and return if it is null.
        /// </summary>
        private PDSUiStackObj parentUi;
        #endregion

        #region Start & Destroy
        #endregion

        #region Update & FixedUpdate
        #endregion

        public void SetParentUiRef(PDSUiStackObj inUi)
        {
            this.parentUi = inUi;
        }

        /// <summary>
        /// Toggles the whole GameObject. Both handlers hide the panel once they finish, on success
        /// and on error.
        /// </summary>
        public void Show(bool inShow)
        {
            this.gameObject.SetActive(inShow);
        }

        /// <summary>
        /// Looks up the requester among online users to show their avatar and name. If the user is
        /// not found, the method only logs an error; requesterId is still stored, so accept and
        /// reject still work with it.
        /// </summary>
        public void SetRequesterIdAndShowInfo(string inRequesterId)
        {
            Debug.Log("[PDSRequestWindowControlUiController][SetRequesterIdAndShowInfo][Enter]");
            this.requesterId = inRequesterId;
            Debug.Log("[PDSRequestWindowControlUiController][SetRequesterIdAndShowInfo] requesterId : " + this.requesterId);
            User tempUser = VRMeetingDataManager.instance.UsersData.GetOnlineUser(this.requesterId);
            if(null != tempUser)
            {
                this.menuView.LoadAndShowAvatarIcon(tempUser);
                this.menuView.SetUserName(tempUser.Profile.Name);
            }
            else
            {
                Debug.LogError("[PDSRequestWindowControlUiController][SetRequesterIdAndShowInfo] Unable to get online user, id : " + requesterId);
            }
            Debug.Log("[PDSRequestWindowControlUiController][SetRequesterIdAndShowInfo][Leave]");
        }

        public void OnAcceptBtnClick()
        {
            Debug.Log("[PDSRequestWindowControlUiController][OnAcceptBtnClick][Enter]");
            if(null == this.parentUi)
            {
                Debug.LogError("[PDSRequestWindowControlUiController][OnAcceptBtnClick][Leave] parentUi is null");
                return;
            }
            if(null == this.parentUi.MyPublishedContentWindowData)
            {
                Debug.LogError("[PDSRequestWindowControlUiController][OnAcceptBtnClick][Leave] MyPublishedContentWindowData is null");
                return;
            }
            // The guid and owner are copied to locals at click time; the success callback captures
            // them for its log and for the accept message.
            string tempWindowGuid = this.parentUi.MyPublishedContentWindowData.guid;
            string tempWindowOwnerId = this.parentUi.MyPublishedContentWindowData.ownerId;
            // Only the window's owner may grant control; anyone else is ignored after a log.
            if(VRMeetingDataManager.instance.UsersData.Me.Profile.Id != tempWindowOwnerId)
            {
                Debug.LogError("[PDSRequestWindowControlUiController][OnAcceptBtnClick][Leave] window owner is not self, ignore it");
                return;
            }
            // Both buttons are disabled while the web request runs, so a second click can't start
            // another update. Both callbacks enable them again.
            this.menuView.SetAcceptBtnEnable(false);
            this.menuView.SetCancelBtnEnable(false);
            // The co-owner is added to the local data first, so the data sent to the web service
            // already contains the requester.
            this.parentUi.MyPublishedContentWindowData.AddCoOwnerId(this.requesterId);
            Debug.Log("[PDSRequestWindowControlUiController][OnAcceptBtnClick] Added co-owner id : " + this.parentUi.MyPublishedContentWindowData.coOwnerIds);
            VrMeetingWebServiceHelper tempVrMSHelper = new VrMeetingWebServiceHelper();
            // On success the steps run in order: the accept message goes to peers, the buttons are
            // enabled again, the panel hides, all peers are asked to refresh published window
            // data, the status bar shows the requester as co-owner, and the unpublish button is
            // hidden.
            tempVrMSHelper.UpdateContentWindowDataRequest(this.parentUi.MyPublishedContentWindowData, 
                (inStr) => {
                    Debug.Log("[PDSRequestWindowControlUiController][OnAcceptBtnClick] UpdateContentWindowDataRequest complete, tempWindowGuid : " + tempWindowGuid + ", tempWindowOwnerId : " + tempWindowOwnerId + ", requesterId : " + this.requesterId);
                    VRMeetingMultiplayerManager.instance.SendPDSAcceptRequestControlContentWindowMessage(tempWindowGuid, tempWindowOwnerId, this.requesterId);
                    this.menuView.SetAcceptBtnEnable(true);
                    this.menuView.SetCancelBtnEnable(true);
                    Show(false);
                    VRMeetingMultiplayerManager.instance.SendPDSAskToRefreshPublishedContentWindowDataMessage();
                    this.parentUi.StatusBar.CoOwnerIcon.Show(true);
                    this.parentUi.StatusBar.CoOwnerIcon.SetRequesterIdAndShowInfo(this.requesterId);
                    this.parentUi.StatusBar.StatusBarView.ShowUnPublishBtn(false);
                },
                (inErr) => {
                    // On error the buttons are restored and the panel hides, but no accept message
                    // is sent.
                    Debug.LogError("[PDSRequestWindowControlUiController][OnAcceptBtnClick] UpdateContentWindowDataRequest, Send web request error : " + inErr);
                    this.menuView.SetAcceptBtnEnable(true);
                    this.menuView.SetCancelBtnEnable(true);
                    Show(false);
                }, false);
            Debug.Log("[PDSRequestWindowControlUiController][OnAcceptBtnClick][Leave]");
        }

        /// <summary>
        /// The same guards as accept apply (parent, data, ownership). The next step depends on
        /// whether the requester already holds co-ownership.
        /// </summary>
        public void OnRejectBtnClick()
        {
            Debug.Log("[PDSRequestWindowControlUiController][OnRejectBtnClick][Enter]");
            if(null == this.parentUi)
            {
                Debug.LogError("[PDSRequestWindowControlUiController][OnRejectBtnClick] parentUi is null");
                return;
            }
            if(null == this.parentUi.MyPublishedContentWindowData)
            {
                Debug.LogError("[PDSRequestWindowControlUiController][OnRejectBtnClick] MyPublishedContentWindowData is null");
                return;
            }
            string tempWindowGuid = this.parentUi.MyPublishedContentWindowData.guid;
            string tempWindowOwnerId = this.parentUi.MyPublishedContentWindowData.ownerId;
            if(VRMeetingDataManager.instance.UsersData.Me.Profile.Id != tempWindowOwnerId)
            {
                Debug.LogError("[PDSRequestWindowControlUiController][OnRejectBtnClick][Leave] window owner is not self, ignore it");
                return;
            }
            // An existing co-owner has to be removed from the stored window data, so this branch
            // runs a web update and then asks peers to refresh. No reject message is sent here.
            if(this.parentUi.MyPublishedContentWindowData.HasCoOwnerId(this.requesterId))
            {
                Debug.Log("[PDSRequestWindowControlUiController][OnRejectBtnClick] The requester is co-owner, remove it");
                this.menuView.SetAcceptBtnEnable(false);
                this.menuView.SetCancelBtnEnable(false);
                this.parentUi.MyPublishedContentWindowData.RemoveCoOwnerId(this.requesterId);
                VrMeetingWebServiceHelper tempVrMSHelper = new VrMeetingWebServiceHelper();
                tempVrMSHelper.UpdateContentWindowDataRequest(this.parentUi.MyPublishedContentWindowData,
                    (inStr) => {
                        Debug.Log("[PDSRequestWindowControlUiController][OnRejectBtnClick] tempWindowGuid : " + tempWindowGuid + ", tempWindowOwnerId : " + tempWindowOwnerId + ", requesterId : " + this.requesterId + ", reason : reject");
                        VRMeetingMultiplayerManager.instance.SendPDSAskToRefreshPublishedContentWindowDataMessage();
                        this.menuView.SetAcceptBtnEnable(true);
                        this.menuView.SetCancelBtnEnable(true);
                        Show(false);
                    },
                    (inErr) => {
                        Debug.LogError("[PDSRequestWindowControlUiController][OnRejectBtnClick] Send web request error : " + inErr);
                        this.menuView.SetAcceptBtnEnable(true);
                        this.menuView.SetCancelBtnEnable(true);
                        Show(false);
                    }, false);
            }
            else
            {
                // Nothing stored changes for a requester who is not a co-owner, so only a reject
                // message with reason "reject" is sent, with no web call, and the panel hides.
                Debug.Log("[PDSRequestWindowControlUiController][OnRejectBtnClick] The requester is NOT co-owner, send reject message");
                VRMeetingMultiplayerManager.instance.SendPDSRejectRequestControlContentWindowMessage(tempWindowGuid, tempWindowOwnerId, this.requesterId, "reject");
                Show(false);
            }
            Debug.Log("[PDSRequestWindowControlUiController][OnRejectBtnClick][Leave]");
        }
    }
}
