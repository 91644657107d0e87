/*
 * Drives the detail panel for a single public meeting space. SetData stores the room data, where
 * the panel was opened from and whether it came through the space list, and hands the data to the
 * view. Every button handler after that reads these fields, so SetData must run before any click
 * is handled. Most actions raise EventBus events to open or close other panels. Entering a room
 * from the bulletin checks the open time window and may ask the server about membership before
 * OpenPortal or NotifyUserNotMember runs.
 */
using CommonComponent;
using Photon.Pun;
using UnityEngine;
using VRMeeting.Menu;
using VRMeeting.Notification;
using VRMeeting.PersonalOffice;
using VRMeeting.PublicMeetingRoom;
using VRMeeting.VFB.Dashboard;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Vfb.Ui.Util;
using VRMeeting.Altatro.Dashboard;
using VRMeeting.Altatro.PublicSpaceDashboard;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.TimeUtils;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Users;
using VRMeeting.UI;
using CallbackDefs;
using SmartLocalization;

namespace VRMeeting.Altatro.VFB.UI
{
    public class SinglePublicSpaceDetailInfoController : MonoBehaviour
    {
        /// <summary>
        /// View that renders the room details and owns the loading overlay, cover image overlay and
        /// like/unlike button state.
        /// </summary>
        [SerializeField] SinglePublicSpaceDetailInfoView view;
        /// <summary>
        /// Which menu opened this panel; it decides the entry check in OnEnterMeetingRoomBtnClick
        /// and where OnBackBtnClick returns to.
        /// </summary>
        PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI fromUi = PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.NONE;
        /// <summary>
        /// Room shown by the panel; null until SetData is called, so handlers that read it depend
        /// on that call.
        /// </summary>
        PublicMeetingRoomData data;
        /// <summary>
        /// True when the panel was reached through the public space list, letting Back return to
        /// that list even when fromUi is BULLETIN.
        /// </summary>
        bool isFromPublicSpaceListUi;


        /// <summary>
        /// Stores all three inputs before updating the view, because the view is told the origin UI
        /// first and then fills its details from the data.
        /// </summary>
        public void SetData(PublicMeetingRoomData inData, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi, bool fromPublicSpaceListUi)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][SetData][Enter]");
            data = inData;
            fromUi = inFromUi;
            isFromPublicSpaceListUi = fromPublicSpaceListUi;
            view.SetFromUi(fromUi);
            view.ShowDetailsByData(data);
            Debug.Log("[SinglePublicSpaceDetailInfoController][SetData][Leave]");
        }

        #region View event
        #region Button
        /// <summary>
        /// Only raises the close event; the listener of that event is what hides the panel.
        /// </summary>
        public void OnCloseBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCloseBtnClick][Enter]");
            EventBus.TriggerEvent(new VfbCloseSinglePublicSpaceDetailInifoUiEvent());
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCloseBtnClick][Leave]");
        }

        /// <summary>
        /// Opens the settings menu at the page last opened, with a spawn mode chosen by whether the
        /// app runs in non-VR mode.
        /// </summary>
        public void OnSettingsBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnSettingsBtnClick][Enter]");
            if (VRSystem.instance.IsNonVRMode)
            {
                // A new empty GameObject acts as an anchor and is moved 0.7 units in front of the
                // player, and its transform is then passed as the fixed spawn position.
                GameObject tempGo = new GameObject();

                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerImmediately(tempGo.transform, 0.7f);
                PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.PreviousOpened,
                    LaunchSettingsMenuMethod.Manually,
                    PDSGlobalSettingsMenuController.SpawnPosType.FixedPos, tempGo.transform, false);
            }
            else
            {
                // In VR the menu is told to follow the user, so no anchor is needed.
                PDSSettingsMenuHelper.OpenSettingsMenu(PDSSettingsMenuHelper.SettingsPage.PreviousOpened,
                    LaunchSettingsMenuMethod.Manually,
                    PDSGlobalSettingsMenuController.SpawnPosType.FollowUser);
            }
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnSettingsBtnClick][Leave]");
        }

        /// <summary>
        /// Entry from any UI other than the bulletin goes straight to the portal; bulletin entries
        /// are gated by time or by membership.
        /// </summary>
        public void OnEnterMeetingRoomBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][Enter]");
            if (fromUi == PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.BULLETIN)
            {
                Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick] From Bulletin");
                // The window includes its start but not its end: with openStartTime 1000 and
                // openEndTime 2000, a timestamp of 1500 opens the portal, while 2000 falls through
                // to the membership check.
                if(TimeUtility.GetCurTimeStamp() >= data.openStartTime && TimeUtility.GetCurTimeStamp() < data.openEndTime)
                {
                    Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick] In open time");
                    OpenPortal();
                }
                else
                {
                    Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick] Not in open time");
                    // Without a room token the membership request cannot be made, so the user is
                    // told they are not a member and the method returns at once.
                    if (string.IsNullOrEmpty(data.roomToken))
                    {
                        Debug.LogError("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick] roomToken is null or empty");
                        NotifyUserNotMember();
                        return;
                    }

                    // The check is asynchronous, so the Leave log below can print before either
                    // callback runs, and the panel stays open until one of them does.
                    ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(data.roomToken, (bool inIsMember) => {
                        Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][OnCheckValidationComplete] inIsMember : " + inIsMember);
                        if (inIsMember)
                        {
                            Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][OnCheckValidationComplete] User is member");
                            OpenPortal();
                        }
                        else
                        {
                            Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][OnCheckValidationComplete] User is not member");
                            NotifyUserNotMember();
                        }
                    }, OnCheckValidationFailed);
                }
            }
            else
            {
                Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick] From other UI");
                OpenPortal();
            }
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][Leave]");
        }

        /// <summary>
        /// A failed validation request is handled like a negative result, so the user sees the
        /// not-member notice and the panel closes.
        /// </summary>
        void OnCheckValidationFailed(string inErr)
        {
            Debug.LogError("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][OnCheckValidationFailed] inErr : " + inErr);
            NotifyUserNotMember();
        }

        /// <summary>
        /// Opens the share panel at this panel's position and rotation, then closes this panel.
        /// </summary>
        public void OnShareBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnShareBtnClick][Enter]");
            
            // The share event carries the room data and fromUi along with the pose, so the share
            // panel gets the same room and origin.
            EventBus.TriggerEvent(new VfbShowSharePublicSpaceUiEvent(data.orgId, data.roomToken, this.transform.position, this.transform.rotation.eulerAngles, data, fromUi));
            EventBus.TriggerEvent(new VfbCloseSinglePublicSpaceDetailInifoUiEvent());
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnShareBtnClick][Leave]");
        }

        /// <summary>
        /// Sends an add-like request for the room token; the loading overlay stays until a callback
        /// runs.
        /// </summary>
        public void OnInterestBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnInterestBtnClick][Enter]");
            view.ShowLoadingOverlay();
            AddUserLikedPublicSpaceInputData inputData = new AddUserLikedPublicSpaceInputData();
            inputData.roomToken = data.roomToken;
            VrMeetingWebServiceHelperForPublicSpace vrMeetingWebServiceHelperForPublicSpace = new VrMeetingWebServiceHelperForPublicSpace();
            // On success the button switches to unlike; on error only the overlay is hidden, so
            // the like button stays as it was.
            vrMeetingWebServiceHelperForPublicSpace.AddUserLikedPublicSpaceRequest(inputData, (string inStr) => {
                Debug.Log("[SinglePublicSpaceDetailInfoController][OnInterestBtnClick] AddUserLikedPublicSpaceRequest complete");
                view.HideLoadingOverlay();
                view.SwitchToUnlikeBtn();
            }, (string inErr) =>
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoController][OnInterestBtnClick] AddUserLikedPublicSpaceRequest Error : " + inErr);
                view.HideLoadingOverlay();
            });
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnInterestBtnClick][Leave]");
        }

        /// <summary>
        /// Mirror of OnInterestBtnClick: removes the like and on success switches the button back
        /// to like.
        /// </summary>
        public void OnCancelInterestBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCancelInterestBtnClick][Enter]");
            view.ShowLoadingOverlay();
            RemoveUserLikedPublicSpaceInputData inputData = new RemoveUserLikedPublicSpaceInputData();
            inputData.roomToken = data.roomToken;
            VrMeetingWebServiceHelperForPublicSpace vrMeetingWebServiceHelperForPublicSpace = new VrMeetingWebServiceHelperForPublicSpace();
            vrMeetingWebServiceHelperForPublicSpace.RemoveUserLikedPublicSpaceRequest(inputData, (string inStr) => {
                Debug.Log("[SinglePublicSpaceDetailInfoController][OnCancelInterestBtnClick] RemoveUserLikedPublicSpaceRequest complete");
                view.HideLoadingOverlay();
                view.SwitchToLikeBtn();
            }, (string inErr) =>
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoController][OnCancelInterestBtnClick] RemoveUserLikedPublicSpaceRequest err : " + inErr);
                view.HideLoadingOverlay();
            });
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCancelInterestBtnClick][Leave]");
        }

        /// <summary>
        /// Builds a public space entry URL and places it on the system clipboard.
        /// </summary>
        public void OnCopyLinkBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCopyLinkBtnClick][Enter]");
            // Topic, organization name and space name are passed through Uri.EscapeDataString, so
            // a space becomes %20 and an ampersand becomes %26. Token, host code and the two
            // timestamps are appended as they are. The names come from the view rather than from
            // data.
            GUIUtility.systemCopyBuffer = ManagerComponent<VRMeetingVFBOMCManager>.Instance.EnterPublicSpaceUrlPrefix +
                "roomtoken=" + data.roomToken + "&" +
                "hostcode=" + data.hostCode + "&" +
                "starttime=" + data.openStartTime.ToString() + "&" +
                "endtime=" + data.openEndTime.ToString() + "&" +
                "topic=" + System.Uri.EscapeDataString(data.topic) + "&" +
                "orgname=" + System.Uri.EscapeDataString(view.GetOrgName()) + "&" +
                "spacename=" + System.Uri.EscapeDataString(view.GetSpaceName());
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCopyLinkBtnClick][Leave]");
        }

        /// <summary>
        /// Picks the panel to return to and then closes this one.
        /// </summary>
        public void OnBackBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnBackBtnClick]");


            // A panel opened from the bulletin but not through the list returns to the personal
            // office panel; any other case reopens the space list at this panel's pose.
            if (fromUi == PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.BULLETIN && !isFromPublicSpaceListUi)
            {
                EventBus.TriggerEvent(new ReboundPersonalOfficePanelEvent());

            }
            else
            {
                EventBus.TriggerEvent(new VfbShowPublicSpaceListUiEvent(fromUi, transform.position, transform.eulerAngles));
            }
            // Closing comes after the return event, so the target panel has been requested before
            // this panel is hidden.
            OnCloseBtnClick();
        }

        /// <summary>
        /// Shows the enlarged cover image overlay; OnCloseCoverImgOverlayBtnClick hides it again.
        /// </summary>
        public void OnCoverImgClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCoverImgClick][Enter]");
            view.ShowCoverImgOverlay(true);
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCoverImgClick][Leave]");
        }

        public void OnCloseCoverImgOverlayBtnClick()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCloseCoverImgOverlayBtnClick][Enter]");
            view.ShowCoverImgOverlay(false);
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnCloseCoverImgOverlayBtnClick][Leave]");
        }
        #endregion

        #region UI Event
        /// <summary>
        /// Shows a localized notice built from the STRING_VFB_Invalid_Account_Msg key, then closes
        /// this panel. It is used for a missing token, a negative membership result and a failed
        /// check.
        /// </summary>
        void NotifyUserNotMember()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][NotifyUserNotMember]");
            string notificationContent = LanguageManager.Instance.GetTextValue("STRING_VFB_Invalid_Account_Msg");
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice,
                                                                notificationContent, false, null, null));
            EventBus.TriggerEvent(new VfbCloseSinglePublicSpaceDetailInifoUiEvent());
        }

        /// <summary>
        /// Builds a portal model from the room id, token and participant code, placed relative to
        /// this panel, and asks for a transit to that room.
        /// </summary>
        void OpenPortal()
        {
            ViverseSuperAppPortalModel superAppPortalModel = new ViverseSuperAppPortalModel();
            superAppPortalModel.RoomId              = data.roomId;
            superAppPortalModel.RoomToken           = data.roomToken;
            superAppPortalModel.Password            = data.partCode;
            // The helper fills the model's open position and rotation by reference from this
            // panel's transform.
            VfbUiUtil.GetPortalPositionAndRotationForPanel(this.transform, ref superAppPortalModel.OpenOnPosition, ref superAppPortalModel.OpenOnRotation);
            Debug.Log("[SinglePublicSpaceDetailInfoController][OnEnterMeetingRoomBtnClick][OpenPortal] Try to enter room : " + superAppPortalModel.RoomToken);
            // After the transit request, the dashboard is hidden and this panel closes, so neither
            // stays open over the portal.
            EventBus.TriggerEvent(new ViverseUseSuperAppPortalTransitToOtherRoomEvent(superAppPortalModel));
            EventBus.TriggerEvent(new HideDashboardEvent());
            EventBus.TriggerEvent(new VfbCloseSinglePublicSpaceDetailInifoUiEvent());
        }
        #endregion
        #endregion
    }
}
