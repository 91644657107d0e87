/*
 * Shows one dynamic session's details in a panel, always taken from the first entry of the array
 * given to SetData, and lets the user join, edit, remove, copy or leave. SetData fills the view at
 * once and starts a request for the session's validated accounts. Its callbacks split guests from
 * org accounts, fetch org user info and hand the merged list to a coroutine that builds rows frame
 * by frame. Guest tags and visible-row head icons are then resolved asynchronously. Joining runs
 * chained validation, capacity and membership callbacks that end in a portal transit or a
 * notification, and each exit closes the panel through EventBus events.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using VRMeeting;
using VRMeeting.Data;
using VRMeeting.External.PartCode;
using VRMeeting.Notification;
using VRMeeting.SyncUiObj;
using VRMeeting.TimeUtils;
using VRMeeting.Users;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.PublicSpaceDashboard;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Vfb.Ui.Util;
using VRMeeting.AltatroHomeUI.Events;

using CommonComponent;

namespace VRMeeting.Altatro.VFB.UI
{
    /// <summary>
    /// Holds the state of one open panel: the session array, its creator, the guest list and the
    /// built rows. Every outward effect goes either to the view or to EventBus events. Hiding is
    /// requested through VfbHideDynamicSessionInfoUiEvent rather than done here.
    /// </summary>
    public class VfbDynamicSessionInfoUiController : MonoBehaviour
    {
        /// <summary>
        /// All widgets are reached through this view and it is called without null checks from the
        /// first line of SetData onward, so it must be assigned in the Inspector.
        /// </summary>
        [SerializeField]
        private VfbDynamicSessionInfoUiView view = null;

        /// <summary>
        /// Supplies the first and last visible row of the participant list. When it is unassigned,
        /// DetermineRowsShouldShowIconCoroutine leaves every head icon as it is.
        /// </summary>
        [SerializeField]
        private PDSUGUIViewportHelper pDSUGUIViewportHelper = default;

        /// <summary>
        /// The running row-building coroutine, kept so that a newer participant list can stop an
        /// older build midway. It is not reset to null when the coroutine finishes.
        /// </summary>
        private IEnumerator generateParticipantListCoroutine = null;

        /// <summary>
        /// Built rows in display order: the creator's row sits at index 0 and the rest follow in
        /// build order. Indexes here are compared with viewport row numbers, so this order has to
        /// match the sibling order of the row objects.
        /// </summary>
        List<VfbOrgMemberItemController> participantItemList = new List<VfbOrgMemberItemController>();
        /// <summary>
        /// Validated account ids that parse as e-mail addresses. Filled by the validation callback
        /// and read later by OnGetUserInfoComplete, so it must survive between the two requests.
        /// </summary>
        List<string> guestAccounts = new List<string>();

        /// <summary>
        /// Set by SetData and read by every button handler; only sessions[0] is ever used.
        /// </summary>
        DynamicSessionDataArray data = null;
        /// <summary>
        /// Account id of the session creator, copied from sessions[0]; it decides edit-button
        /// visibility and which row is marked as owner.
        /// </summary>
        string creatorAccountId = null;

        /// <summary>
        /// The pending icon-visibility check, replaced on every scroll event so only the latest one
        /// runs.
        /// </summary>
        private IEnumerator determineVisibleItemCoroutine = null;

        /// <summary>
        /// Destroys all rows when the panel is hidden, so the next SetData starts from an empty
        /// list instead of stacking new rows on old ones.
        /// </summary>
        private void OnDisable()
        {
            ClearParticipantList();
        }

        /// <summary>
        /// Requires inData with at least one session; otherwise only the error board is shown,
        /// though the data field has already been replaced by inData. The join button starts
        /// disabled and is enabled only when the current timestamp is before sessionEndTime. It is
        /// disabled again further down if the user is already in this session's room during its
        /// window.
        /// </summary>
        public void SetData(DynamicSessionDataArray inData)
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData][Enter]");
            data = inData;

            view.SetJoinSessionBtnEnable(false);

            if (data == null ||
                data.sessions == null ||
                data.sessions.Length == 0)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][SetData][Leave] No data");

                view.ShowErrMsgBoard(true);

                return;
            }

            creatorAccountId = data.sessions[0].creatorAccountId;

            // This uses raw timestamps from TimeUtility, while the expiry check further down
            // compares local DateTime values, so both must agree on where the session ends.
            if (TimeUtility.GetCurTimeStamp() < data.sessions[0].sessionEndTime)
            {
                view.SetJoinSessionBtnEnable(true);
            }

            view.SetTopic(data.sessions[0].topic);
            view.SetDescription(data.sessions[0].description);


            // Version info
            OrgMeetingAndTypeModel tempOrgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(data.sessions[0].dynamicRoomToken);
            bool hasCS = false;

            if (tempOrgMeetingData != null)
            {
                hasCS = false;

                // A container sub-space counts as a sibling with the same scene when its roomToken
                // differs from this room's and its customScene matches. Example: rooms A and B in
                // one container both using scene S make hasCS true for A, so A shows its
                // versionInfo, defaulting to "Version 1"; if A alone uses S, versionInfo is
                // blanked.
                List<OrgMeetingAndTypeModel> theContainerSubSpaceListOfThisContainerSpace = VRMeetingViverseForBusinessManager.Instance.GetSameContainerSpaces(tempOrgMeetingData.belongToContainer);

                for (int i = 0; i < theContainerSubSpaceListOfThisContainerSpace.Count; i++)
                {
                    if (theContainerSubSpaceListOfThisContainerSpace[i].roomToken != tempOrgMeetingData.roomToken &&
                        theContainerSubSpaceListOfThisContainerSpace[i].customScene == tempOrgMeetingData.customScene)
                    {
                        UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData] Found other meeting room has same custom scene");
                        hasCS = true;
                        break;
                    }
                }

                // The label is written onto the model returned by GetOrgMeetingData before it is
                // shown, so the displayed text and that model's versionInfo agree.
                if (hasCS)
                {
                    if(string.IsNullOrEmpty(tempOrgMeetingData.versionInfo))
                    {
                        tempOrgMeetingData.versionInfo = "Version 1";
                    }
                }
                else
                {
                    tempOrgMeetingData.versionInfo = "";
                }


                view.SetVersionInfo(tempOrgMeetingData.versionInfo);
            }
            else
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][SetData] tempOrgMeetingData is null");
                view.SetVersionInfo("");
            }


            // Timestamps are converted to local time first. HH prints a 24-hour clock while tt
            // still appends the designator, so an afternoon start reads like 14:30 PM.
            view.SetStartTimeText(TimeUtility.GetDateTimeFromTimeStamp(data.sessions[0].sessionStartTime).ToLocalTime().ToString("yyyy/MM/dd HH:mm tt"));
            view.SetEndTimeText(TimeUtility.GetDateTimeFromTimeStamp(data.sessions[0].sessionEndTime).ToLocalTime().ToString("yyyy/MM/dd HH:mm tt"));
            view.SetReminderTime(data.sessions[0].remindBeforeStart);
            view.SetSessionId(data.sessions[0].sessionId);
            view.SetSessionCode(data.sessions[0].sessionCode);

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData] needShowSessionCode : " + data.sessions[0].needShowSessionCode);
            // One flag governs both the session id and the session code, so the two are always
            // shown or hidden together.
            view.ShowSessionId(data.sessions[0].needShowSessionCode);
            view.ShowSessionCode(data.sessions[0].needShowSessionCode);
            view.ShowAllowOrDenyGuestBackToContainer(data.sessions[0].allowGuestToContainer);
            // The count starts at zero and is replaced by GenerateParticipantList only after the
            // validated-user request and the user-info request have both succeeded.
            view.SetParticipantsCount(0);

            // Starts the asynchronous participant fetch and returns at once, so everything below
            // runs before any participant row exists.
            Retrievevalidateuserofdynamicsession(data.sessions[0].id);

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData]: " + TimeUtility.GetDateTimeFromTimeStamp(data.sessions[0].sessionEndTime).ToLocalTime().ToString("yyyy/MM/dd HH:mm"));
            // Expired sessions only get the expired state and leave the edit button as it was;
            // live sessions decide it here.
            if (TimeUtility.GetDateTimeFromTimeStamp(data.sessions[0].sessionEndTime).ToLocalTime() < System.DateTime.Now)
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData]: set view exipred");
                view.SetExpired(true);
            }
            else
            {
                view.SetExpired(false);
                // The creator id from the session is compared with the signed-in profile id; only
                // a match shows the edit button.
                if (creatorAccountId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                {
                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData] self is session creator, show edit btn");
                    view.ShowEditBtn(true);
                }
                else
                {
                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData] self is not session creator, hide edit btn");
                    view.ShowEditBtn(false);
                }
            }

            // A removed session overrides the buttons chosen above: edit and join are hidden even
            // for the creator, and only remove, the warning and a struck-through topic remain.
            if (data.sessions[0].removed)
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData] the session has removed");

                view.ShowEditBtn(false);
                view.ShowJoinBtn(false);
                view.ShowRemoveBtn(true);
                view.ShowWarning(true);
                view.SetCopySessionInfoBtnEnable(false);
                view.SetTopicWithStrikethrough();
            }
            else
            {
                view.SetJoinSessionBtnText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_Join"));

                //Check if the current session is the one being hold
                //Check if the space token is the same
                if (data.sessions[0].dynamicRoomToken == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token
                    //Check if the current time is in this sesstion
                    && TimeUtility.GetCurTimeStamp() >= data.sessions[0].sessionStartTime
                    && TimeUtility.GetCurTimeStamp() <= data.sessions[0].sessionEndTime)
                {
                    view.SetJoinSessionBtnEnable(false);
                    view.SetJoinSessionBtnText(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_Joined"));

                }
            }

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetData][Leave]");
        }

        // space panel data
        public void SetSpaceData(string inSpaceName, string inCustomSceneName)
        {
            // When inSpaceName is empty, the name is fetched from the OMC manager by the room
            // token of sessions[0], so SetData must have run first; without data the name stays
            // empty. The fetched name arrives later and overwrites the label, while the image is
            // set at once from inCustomSceneName either way.
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetSpaceData][Enter]");

            view.SetSpaceName(inSpaceName);


            if (String.IsNullOrEmpty(inSpaceName))
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetSpaceData] Set space name to empty, try to get it from OMC");
                if (data != null &&
                    data.sessions != null && data.sessions.Length != 0)
                {
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(data.sessions[0].dynamicRoomToken,
                        (VfbSpaceInfo inSpaceInfo) =>
                        {
                            view.SetSpaceName(inSpaceInfo.space.name);
                        },
                        (ErrorResponse inErr) =>
                        {
                            UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][SetSpaceData] Get space info failed, err : " + inErr.Msg);
                        }
                        , true);
                }
            }


            view.SetSpaceImg(inCustomSceneName);

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][SetSpaceData][Leave]");
        }

        /// <summary>
        /// Builds the portal from sessions[0]: room id, token, part code as password and the custom
        /// scene key. Only data itself is null-checked here, so callers must already have confirmed
        /// that sessions[0] exists. The panel closes right after the transit and hide events are
        /// raised.
        /// </summary>
        private void CreateJoinSessionPortalAndAutoTransit()
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][CreateJoinSessionPortal]");

            if (data == null)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][CreateJoinSessionPortal] error, session data is null");
                return;
            }

            AltatroSuperAppPortalModel inParam = new AltatroSuperAppPortalModel();

            inParam.RoomId = data.sessions[0].dynamicRoomId;
            inParam.RoomToken = data.sessions[0].dynamicRoomToken;

            inParam.Password = data.sessions[0].dynamicRoomPartCode;
            inParam.sceneKey = data.sessions[0].customScene;

            // Position and rotation are filled by reference from this panel's transform, so the
            // portal opens relative to where the panel currently stands.
            VfbUiUtil.GetPortalPositionAndRotationForPanel(transform, ref inParam.OpenOnPosition, ref inParam.OpenOnRotation);

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][CreateJoinSessionPortal] try to open portal for session : " + data.sessions[0].id);
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(inParam, data.sessions[0]));

            // Hide personal office panel in public space dashboard.
            EventBus.TriggerEvent(new HidePersonalOfficePanelEvent());

            OnCloseBtnClick();
        }


        /// <summary>
        /// Shared exit for every refused join: shows a Notice notification with msg and then closes
        /// the panel.
        /// </summary>
        void NotifyFailedJoinSession(string msg)
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][NotifyFailedJoinSession]: " + msg);
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice, msg));
            OnCloseBtnClick();
        }


        /// <summary>
        /// Closing is done entirely through events. The panel is hidden first, then the surface it
        /// came from is rebound: the personal office panel when Version.IsChinaSku is true, the
        /// dashboard otherwise.
        /// </summary>
        public void OnCloseBtnClick()
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnCloseBtnClick][Enter]");

            EventBus.TriggerEvent(new VfbHideDynamicSessionInfoUiEvent());

            if(Version.IsChinaSku)
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnCloseBtnClick] for public space dashboard");
                EventBus.TriggerEvent(new ReboundPersonalOfficePanelEvent());
            }
            else
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnCloseBtnClick] for non public space dashboard");
                EventBus.TriggerEvent(new VRMeeting.Altatro.Dashboard.ReboundDashboardEvent());
            }

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnCloseBtnClick][Leave]");
        }

        /// <summary>
        /// Chooses one of three paths from the current timestamp. Inside the inclusive start–end
        /// window, the user's validation for the session room is checked, then the room's capacity.
        /// Before the start, the room is queried for a session running now, and entry may still
        /// happen through that session or through container membership. After the end, the join is
        /// refused. Every asynchronous path ends in a portal transit or NotifyFailedJoinSession,
        /// and both close the panel.
        /// </summary>
        public void OnJoinSessoinBtnClick()
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick][Enter]");

            // These guards return without closing the panel, unlike the refusal paths below.
            if (data == null)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick][Leave] data is null");
                return;
            }

            if (data.sessions == null)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick][Leave] data.sessions is null");
                return;
            }

            if (data.sessions.Length == 0)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick][Leave] data.sessions length <= 0");
                return;
            }
            
            if (data.sessions[0] == null)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick][Leave] data.sessions[0] is null");
                return;
            }

            if (TimeUtility.GetCurTimeStamp() >= data.sessions[0].sessionStartTime
                    && TimeUtility.GetCurTimeStamp() <= data.sessions[0].sessionEndTime)
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] session is starting");

                // Validation is asked for the session's own room. A false result becomes a
                // not-invited notice naming the topic, and a request error becomes the
                // invalid-account notice.
                VRMeetingViverseForBusinessManager.Instance.CheckUserValidationOfCurrentDynamicSpace(data.sessions[0].dynamicRoomToken,
                        (bool inResult) => // success CB
                        {
                            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] check valid result : " + inResult);
                            if (inResult)
                            {
                                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] user is valid");

                                // check ccu
                                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: check ccu");
                                // If the capacity check itself fails, the join still goes ahead;
                                // only a room confirmed as full stops it.
                                VRMeetingVFBOMCManager.Instance.IsSpaceCCUFull(data.sessions[0].dynamicRoomToken,
                                    (bool isFull) =>
                                    {
                                        if (isFull)
                                        {
                                            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: ccu is full");
                                            string msg = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Join_User_Space_Full");
                                            NotifyFailedJoinSession(msg);
                                            
                                        }
                                        else
                                        {
                                            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: ccu is not full");
                                            CreateJoinSessionPortalAndAutoTransit();
                                        }
                                    },
                                    (ErrorResponse error) =>
                                    {
                                        UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: check ccu error : " + error.Msg);
                                        CreateJoinSessionPortalAndAutoTransit();
                                    });
                            }
                            else
                            {
                                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] invalid user");

                                NotifyNotInvitedJoinSession();
                            }
                        }, (string inResultErr) => // fail CB
                        {
                            UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] check valid error : " + inResultErr);

                            string msg = LanguageManager.Instance.GetTextValue("STRING_VFB_Invalid_Account_Msg");
                            NotifyFailedJoinSession(msg);
                        });
            }
            else if (TimeUtility.GetCurTimeStamp() < data.sessions[0].sessionEndTime)
            {
                // Reached only when now is outside the window yet before the end, meaning the
                // session has not started.
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] session has not started yet");


                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: retrive session");
                RetrieveDynamicSessionTimePreiodInputModel inParam = new RetrieveDynamicSessionTimePreiodInputModel();
                System.DateTime startTime = System.DateTime.Now.AddMinutes(-5);
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: startTime: " + startTime.ToString("yyyy/MM/dd HH:mm:ss"));

                System.DateTime endTime = System.DateTime.Now.AddMinutes(5);
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: endTime: " + endTime.ToString("yyyy/MM/dd HH:mm:ss"));

                // The query is keyed by this session's room token, so the answer describes
                // whatever session occupies that room now, which may be a different one.
                inParam.token = data.sessions[0].dynamicRoomToken;
                VrMeetingWebServiceHelperForVfbDynamicSession helper = new VrMeetingWebServiceHelperForVfbDynamicSession();

                helper.RetrieveDynamicSessionTimePeriodRequest(inParam,
                    (string msg) => // success callback
                    {
                        DynamicSessionDataArray dataArray = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
                        // An empty answer means no session occupies the room at this moment; entry
                        // is then allowed only to members of the room's container.
                        if (dataArray == null ||
                            dataArray.sessions == null ||
                            dataArray.sessions.Length == 0)
                        {
                            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] no session found");

                            OrgMeetingAndTypeModel tempOrgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(data.sessions[0].dynamicRoomToken);
                            if (tempOrgMeetingData == null)
                            {
                                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] meeting data is null");
                                string msg1 = LanguageManager.Instance.GetTextValue("STRING_Notification_SessionNotStartedYet");
                                NotifyFailedJoinSession(msg1);
                            }
                            else
                            {
                                // Membership is decided by matching the logged account id against
                                // building_members of the container the room belongs to. A match
                                // sends the user in even though this session has not started;
                                // missing meeting data refuses at once.
                                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingMembers(tempOrgMeetingData.belongToContainer,
                                    (VfbBuildingMembers buildingMembers) =>
                                    {
                                        bool isMember = false;
                                        foreach (VfbBuildingMember member in buildingMembers.building_members)
                                        {
                                            if (member.acc_id == SocialManager.instance.GetLoggedAccountId())
                                            {
                                                isMember = true;
                                                break;
                                            }
                                        }

                                        if (isMember)
                                        {
                                            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] user is member");
                                            CreateJoinSessionPortalAndAutoTransit();
                                        }
                                        else
                                        {
                                            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] : not container member");
                                            string msg2 = LanguageManager.Instance.GetTextValue("STRING_Notification_SessionNotStartedYet");
                                            NotifyFailedJoinSession(msg2);
                                        }
                                    },
                                    (ErrorResponse errorRes) =>
                                    {
                                        UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] check member error : " +
                                            errorRes.Msg);

                                        string msg2 = LanguageManager.Instance.GetTextValue("STRING_VFB_Invalid_Account_Msg");
                                        NotifyFailedJoinSession(msg2);
                                    });
                            }
                        }
                        else
                        {

                            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: session found, check if user is valid");
                            // When another session occupies the room, validation and the capacity
                            // check both use that session's room token. A validation error here is
                            // reported as not invited rather than as an invalid account.
                            VRMeetingViverseForBusinessManager.Instance.CheckUserValidationOfCurrentDynamicSpace(dataArray.sessions[0].dynamicRoomToken, // check self is valid user of the current room.
                                (bool inResult) => // success CB
                                {
                                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] : " + inResult);
                                    if (inResult)
                                    {
                                        UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] user is valid");

                                        // check ccu
                                        UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: check ccu");
                                        VRMeetingVFBOMCManager.Instance.IsSpaceCCUFull(dataArray.sessions[0].dynamicRoomToken,
                                            (bool isFull) =>
                                            {
                                                if (isFull)
                                                {
                                                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: ccu is full");
                                                    string msg = LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Notification_Join_User_Space_Full");
                                                    NotifyFailedJoinSession(msg);
                                                }
                                                else
                                                {
                                                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: ccu is not full");
                                                    CreateJoinSessionPortalAndAutoTransit();
                                                }
                                            },
                                            (ErrorResponse error) =>
                                            {
                                                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick]: check ccu error : " + error.Msg);
                                                CreateJoinSessionPortalAndAutoTransit();
                                            });

                                    }
                                    else
                                    {
                                        UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] : invalid session found");

                                        NotifyNotInvitedJoinSession();
                                    }
                                },
                                (string inResultErr) => // fail CB
                                {
                                    UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] check valid error : " + inResultErr);

                                    NotifyNotInvitedJoinSession();
                                });
                        }
                    },
                    (string inResultErr) => // fail CB
                    {
                        UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] retrive session error : " + inResultErr);

                        string msg = LanguageManager.Instance.GetTextValue("STRING_VFB_Invalid_Account_Msg");
                        NotifyFailedJoinSession(msg);

                    });
            }
            else
            {
                // Remaining case: the current timestamp is past sessionEndTime.
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnJoinSessoinBtnClick] session is expired");

                string msg = LanguageManager.Instance.GetTextValue("STRING_VFB_Invalid_Account_Msg");
                NotifyFailedJoinSession(msg);
            }
        }

        /// <summary>
        /// Returns whole seconds between dt and the Unix epoch expressed in local time. Ticks are
        /// 100 ns, so dropping the last four digits divides by 10,000 to give milliseconds, and the
        /// following division by 1000 truncates to seconds: 15,000,000 ticks becomes "1500" and
        /// then 1. dt must lie at least a millisecond after the epoch, because a tick string of
        /// four digits or fewer cannot be cut this way and the Substring or parse throws.
        /// </summary>
        private long ConvertDataTimeToLong(System.DateTime dt)
        {
            System.DateTime dtStart = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dtStart = dtStart.ToLocalTime();
            TimeSpan toNow = dt.Subtract(dtStart);
            long timeStamp = toNow.Ticks;            //获取当前时间的总时钟周期数（一个时钟周期等于100纳秒）

            timeStamp = long.Parse(timeStamp.ToString().Substring(0, timeStamp.ToString().Length - 4)) / 1000; //获得现在时间到1970、1、1零点的所有毫秒数

            return timeStamp;

        }

        /// <summary>
        /// Builds the refusal text from sessions[0].topic and falls back to the generic
        /// invalid-account message when the topic is empty; data must already hold a session.
        /// </summary>
        void NotifyNotInvitedJoinSession()
        {
            string msg = LanguageManager.Instance.GetTextValue("STRING_VFB_Invalid_Account_Msg");

            if (!string.IsNullOrEmpty(data.sessions[0].topic))
            {
                msg = string.Format(LanguageManager.Instance.GetTextValue("STRING_Notification_CanNotJoinSession_NotInvited"), data.sessions[0].topic);
            }
            NotifyFailedJoinSession(msg);


        }

        /// <summary>
        /// Unregisters only the signed-in account from the session, with needInformCs false. The
        /// session id sent is -1 when no data is set. The panel closes at once without waiting for
        /// the response, so a failure is only logged.
        /// </summary>
        public void OnRemoveBtnClick()
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnRemoveBtnClick]");

            long sessionId = -1;
            if(data != null &&
               data.sessions[0] != null)
            {
                sessionId = data.sessions[0].id;
            }

            UnRegisterUserValidationToDynamicSessionInputModel inParam = new UnRegisterUserValidationToDynamicSessionInputModel();
            List<string> accountIds = new List<string>();
            accountIds.Add(SocialManager.instance.GetLoggedAccountId());
            inParam.accountIds = accountIds.ToArray();
            inParam.sessionId = sessionId;
            inParam.needInformCs = false;

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnRemoveBtnClick]: " + sessionId);
            
            VrMeetingWebServiceHelperForVfbDynamicSession helper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            helper.UnRegisterUserValidationOfDynamicSessionRequest(inParam,
                (string inStr) => // success CB
                {
                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnRemoveBtnClick] UnRegisterUserValidation complete");
                }
                , (string inErr) => // fail CB
                {
                    UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnRemoveBtnClick] UnRegisterUserValidation failed: " + inErr);
                });

            OnCloseBtnClick();
        }

        public void OnEditBtnClick()
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnEditBtnClick][Enter]");

            if (data == null || 
                data.sessions == null ||
                data.sessions.Length == 0)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnEditBtnClick][Leave] data is null");

                OnCloseBtnClick();
                return;
            }


            // Emails are taken in participantItemList order, so the creator's comes first once
            // that row is built. Rows the coroutine has not yet created are not included.
            List<string> participants = new List<string>();
            participants.Clear();
            if (participantItemList != null && participantItemList.Count > 0)
            {
                for (int i = 0; i < participantItemList.Count; i++)
                {
                    participants.Add(participantItemList[i].GetOrgMemberData().email);
                }
            }


            // The edit panel opens at this panel's position and Euler rotation, and this panel
            // then closes.
            EventBus.TriggerEvent(new VfbShowEditSessionUiEvent(
                transform.position,
                transform.rotation.eulerAngles,
                data.sessions[0],
                participants.ToArray()));

            OnCloseBtnClick();

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnEditBtnClick][Leave]");
        }

        /// <summary>
        /// Shows the blocker for the duration of the request; both the success and the failure
        /// callback hide it.
        /// </summary>
        void Retrievevalidateuserofdynamicsession(long sessionId)
        {
            view.ShowWebRequestCheckingBlocker(true);

            RetrieveValidateUserOfDynamicSessionInputModel inParam = new RetrieveValidateUserOfDynamicSessionInputModel();
            inParam.sessionId = sessionId;

            VrMeetingWebServiceHelperForVfbDynamicSession helper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            helper.RetrieveValidateUserOfDynamicSessionRequest(inParam, RetrieveValidateUserOfDynamicSessionRequestComplete, RetrieveValidateUserOfDynamicSessionRequestFailed);
        }

        /// <summary>
        /// Splits validated accounts by address parsing: ids that parse as e-mail addresses go to
        /// guestAccounts, and the rest are org account ids. User info is requested only for org
        /// ids, so with guests alone no rows are built and the count stays at zero. A parse
        /// exception is logged and ends the handler, with the blocker already hidden.
        /// </summary>
        private void RetrieveValidateUserOfDynamicSessionRequestComplete(string inStr)
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestComplete][Enter]");

            view.ShowWebRequestCheckingBlocker(false);

            try
            {
                RetrieveValidateUserOfDynamicSessionResponseModel model = JsonUtility.FromJson<RetrieveValidateUserOfDynamicSessionResponseModel>(inStr);

                List<string> accountIds = new List<string>();
                // guestAccounts is cleared here rather than in SetData, so guests from an earlier
                // session remain until the next response arrives.
                guestAccounts.Clear();
                foreach (var item in model.validAccounts)
                {
                    if(IsValidEmail(item.accountId))
                    {
                        guestAccounts.Add(item.accountId);
                        continue;
                    }

                    accountIds.Add(item.accountId);
                }

                if (accountIds.Count > 0)
                {
                    VRMeetingVFBOMCManager.Instance.GetUserInfoByAccountId(
                    accountIds.ToArray(),
                    OnGetUserInfoComplete,
                    OnGetUserInfoFailed,
                    false);
                }
                else
                {
                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestComplete] No valid org account found.");
                    if (guestAccounts.Count > 0)
                    {
                        UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestComplete] Unexpected case: Only guest in the session.");
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestComplete] e : " + e.Message);
                return;
            }

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestComplete][Leave]");
        }

        private void RetrieveValidateUserOfDynamicSessionRequestFailed(string inErr)
        {
            UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][RetrieveValidateUserOfDynamicSessionRequestFailed] inErr : " + inErr);
            view.ShowWebRequestCheckingBlocker(false);
        }

        /// <summary>
        /// Rebuilds the list from scratch. Guests become user records whose id, email and name are
        /// all the address, sorted by name ascending, and the org members from the response are
        /// appended in received order. Example: guests b and a with members M1 and M2 give a, b,
        /// M1, M2 before generation moves the creator to the top.
        /// </summary>
        private void OnGetUserInfoComplete(VfbUserInfos vfbUserInfos)
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnGetUserInfoComplete]");

            if (vfbUserInfos == null)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnGetUserInfoComplete] vfbOrgInfos is null");
                return;
            }

            ClearParticipantList();

            List<VfbUserInfo> participants = new List<VfbUserInfo>();
            if (guestAccounts.Count > 0)
            {
                foreach (string email in guestAccounts)
                {
                    VfbUserInfo info = new VfbUserInfo();
                    info.acc_id = email;
                    info.email = email;
                    info.name = email;
                    participants.Add(info);
                }
            }
            if (participants.Count > 0)
            {
                // order non-org members by his name ascending
                participants = participants.OrderBy(x => x.name).ToList();
            }
            participants.AddRange(vfbUserInfos.members);

            GenerateParticipantList(participants);
        }

        /// <summary>
        /// On failure no rows are built, and the guests recorded earlier stay in guestAccounts
        /// until the next validation response replaces them.
        /// </summary>
        private void OnGetUserInfoFailed(ErrorResponse errorRes)
        {
            UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnGetUserInfoFailed] " + errorRes.Msg);
            if (guestAccounts.Count > 0)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][OnGetUserInfoFailed] Unexpected case: Only guest in the session.");
            }
        }

        /// <summary>
        /// Destroy removes the objects at the end of the frame, but the list is emptied at once, so
        /// nothing in this controller reaches the old rows afterwards.
        /// </summary>
        private void ClearParticipantList()
        {
            foreach (VfbOrgMemberItemController item in participantItemList)
            {
                Destroy(item.gameObject);
            }

            participantItemList.Clear();
        }

        /// <summary>
        /// Does nothing while the panel is inactive, since StartCoroutine is not allowed on an
        /// inactive object. A build still in progress is stopped and its partial rows destroyed
        /// before the new one starts. The count label is set up front from the full list, including
        /// entries that are later skipped for lacking an account id.
        /// </summary>
        private void GenerateParticipantList(List<VfbUserInfo> participants)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (generateParticipantListCoroutine != null)
            {
                StopCoroutine(generateParticipantListCoroutine);
                ClearParticipantList();
            }

            if (participants == null)
                return;

            view.SetParticipantsCount(participants.Count);

            generateParticipantListCoroutine = DoGenerateParticipantList(participants);
            StartCoroutine(generateParticipantListCoroutine);
        }

        /// <summary>
        /// Creates one row per frame, yielding before each, so a long list is spread over many
        /// frames. Participants without an account id are skipped. The creator's row is inserted at
        /// index 0 and moved to first sibling, which keeps list order and hierarchy order aligned,
        /// and other rows are appended. After the loop, guest tags are requested and the masks and
        /// head icons are refreshed.
        /// </summary>
        IEnumerator DoGenerateParticipantList(List<VfbUserInfo> participants)
        {
            if (participants == null)
                yield break;

            foreach (VfbUserInfo participant in participants)
            {
                yield return null;

                if (participant == null || String.IsNullOrEmpty(participant.acc_id))
                {
                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][DoGenerateParticipantList] No account id. Ignore the participant.");
                    continue;
                }

                GameObject item = view.CreateParticipantObject();
                if (item != null)
                {
                    item.name = participant.name;

                    VfbOrgMemberItemController itemController = item.GetComponent<VfbOrgMemberItemController>();
                    if (itemController != null)
                    {
                        itemController.SetOrgMemberData(participant);
                        itemController.SetOrgList(participant.org);
                        itemController.EnableCheckBox(false);
                        itemController.EnableStatusText(true);

                        if (participant.acc_id == creatorAccountId)
                        {
                            participantItemList.Insert(0, itemController);

                            string ownerText = LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_ParticipantStatus_Owner");
                            // Falls back to the literal Owner when the localization key returns an
                            // empty value.
                            itemController.SetStatusText(String.IsNullOrEmpty(ownerText) ? "Owner" : ownerText);
                            itemController.transform.SetAsFirstSibling();
                        }
                        else
                        {
                            participantItemList.Add(itemController);
                            itemController.SetStatusText("");
                        }
                    }
                }
            }

            // Guest Tag
            if (data != null &&
                data.sessions != null &&
                data.sessions[0] != null)
            {
                // The session's own orgId is preferred; the room's meeting data serves only as a
                // fallback when it is empty.
                string sessionOrgId = data.sessions[0].orgId;
                if (String.IsNullOrEmpty(sessionOrgId))
                {
                    OrgMeetingAndTypeModel tempOrgMeetingData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(data.sessions[0].dynamicRoomToken);
                    if(tempOrgMeetingData != null)
                    {
                        sessionOrgId = tempOrgMeetingData.orgId;
                    }
                }

                AddGuestTag(sessionOrgId, data.sessions[0].dynamicRoomToken);
            }


            // Passing 1 treats the list as sitting at its top value, which hides the top mask and
            // shows the bottom mask when the content overflows.
            HandleParticipantListviewMask(1);
            DetermineItemsShouldShowIcon(true);
        }

        private void HandleParticipantListviewMask(float scrollValue)
        {
            // Masks appear only when the content exceeds the viewport. The mask at an end is
            // hidden within 0.01 of that end: 0.995 hides the top mask, 0.005 hides the bottom
            // one, and 0.5 shows both.
            if (!view.IsParticipantListOverViewport())
            {
                view.EnableParticipantListTopMask(false);
                view.EnableParticipantListBottomMask(false);
            }
            else
            {
                view.EnableParticipantListTopMask(scrollValue > 0.99f ? false : true);
                view.EnableParticipantListBottomMask(scrollValue < 0.01f ? false : true);
            }
        }

        public void OnParticipantListScrollValueChanged(float value)
        {
            // Values outside 0 to 1 are ignored, so overshoot past either end neither changes the
            // masks nor restarts the icon check.
            if (value > 1 || value < 0)
                return;

            HandleParticipantListviewMask(value);
            DetermineItemsShouldShowIcon();
        }

        /// <summary>
        /// Restarts the icon check on every call, so a stream of scroll events keeps postponing it
        /// and the delayed check runs 0.4 s after the last one. Immediate mode waits only one
        /// frame.
        /// </summary>
        private void DetermineItemsShouldShowIcon(bool immediately = false)
        {
            StopDetermineRowsShouldShowIconCoroutine();

            determineVisibleItemCoroutine = DetermineRowsShouldShowIconCoroutine(immediately);
            StartCoroutine(determineVisibleItemCoroutine);
        }

        private void StopDetermineRowsShouldShowIconCoroutine()
        {
            if (determineVisibleItemCoroutine != null)
            {
                StopCoroutine(determineVisibleItemCoroutine);
                determineVisibleItemCoroutine = null;
            }
        }

        /// <summary>
        /// With one item per row, row numbers and list indexes coincide: rowStart 2 and rowEnd 5
        /// show icons on indexes 2 through 5 and hide all others. When every row is reported
        /// visible, all icons are shown and the loop is skipped. When GetVisibleItemRow returns
        /// false, no icon changes.
        /// </summary>
        private IEnumerator DetermineRowsShouldShowIconCoroutine(bool immediately = false)
        {
            if (immediately)
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(0.4f);
            }

            // The panel may have been hidden during the wait, and OnDisable has then already
            // cleared the row list.
            if (!gameObject.activeSelf)
            {
                yield break;
            }

            int itemPerRow = 1;

            if (pDSUGUIViewportHelper != null)
            {
                bool allVisible = false;
                int rowStart = 0;
                int rowEnd = 0;
                
                if(pDSUGUIViewportHelper.GetVisibleItemRow(out allVisible,out rowStart, out rowEnd))
                {
                    UnityEngine.Debug.Log(String.Format("[VfbDynamicSessionInfoUiController][DetermineRowsShouldShowIconCoroutine] All visible {0}, visible row start {1}, visible row end {2}.", allVisible, rowStart, rowEnd));

                    if (allVisible)
                    {
                        foreach (VfbOrgMemberItemController itemController in participantItemList)
                        {
                            itemController.DisplayHeadIcon(true);
                        }
                        yield break;
                    }

                    for (int i = 0; i < participantItemList.Count; i++)
                    {
                        if (i >= itemPerRow * rowStart && i < (itemPerRow * rowEnd) + itemPerRow)
                        {
                            if (participantItemList[i] != null)
                            {
                                participantItemList[i].DisplayHeadIcon(true);
                            }
                        }
                        else
                        {
                            if (participantItemList[i] != null)
                            {
                                participantItemList[i].DisplayHeadIcon(false);
                            }                            
                        }
                    }
                }
            }
        }

        public void OnCopySessionInfoBtnClick()
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnCopySessionInfoBtnClick][Enter]");

            view.CopySessionInfoToClipBoard();

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnCopySessionInfoBtnClick][Leave]");
        }

        /// <summary>
        /// Like OnCloseBtnClick, but also raises GoBackToCalendarEvent between hiding this panel
        /// and rebinding the dashboard or the personal office panel.
        /// </summary>
        public void OnBackBtnClick()
        {
            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnBackBtnClick][Enter]");

            EventBus.TriggerEvent(new VfbHideDynamicSessionInfoUiEvent());
            EventBus.TriggerEvent(new GoBackToCalendarEvent());

            if (Version.IsChinaSku)
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnBackBtnClick] for public space dashboard");
                EventBus.TriggerEvent(new ReboundPersonalOfficePanelEvent());
            }
            else
            {
                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnBackBtnClick] for non public space dashboard");
                EventBus.TriggerEvent(new VRMeeting.Altatro.Dashboard.ReboundDashboardEvent());
            }

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][OnBackBtnClick][Leave]");
        }


        /// <summary>
        /// Treats an id as an e-mail address when System.Net.Mail.MailAddress accepts it; null,
        /// empty or malformed input makes the constructor throw and yields false.
        /// </summary>
        private bool IsValidEmail(string email)
        {
            bool isValid = true;
            try
            {
                System.Net.Mail.MailAddress m = new System.Net.Mail.MailAddress(email);
            }
            catch
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Requires a session org id, the signed-in profile, the row list and a room token; if any
        /// is missing, it logs and returns with no tags changed. The room's container is looked up
        /// by token, its building members are then fetched, and each current row is tagged from
        /// that result.
        /// </summary>
        private void AddGuestTag(string sessionOrgId, string roomToken)
        {
            if (string.IsNullOrEmpty(sessionOrgId))
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] Dynamic session's org id is empty.");
                return;
            }

            if (VRMeetingDataManager.instance == null || VRMeetingDataManager.instance.UsersData == null ||
                VRMeetingDataManager.instance.UsersData.Me == null || VRMeetingDataManager.instance.UsersData.Me.Profile == null)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] My profile is empty.");
                return;
            }
                

            if(participantItemList == null)
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] Participant list is empty.");
                return;
            }

            if (string.IsNullOrEmpty(roomToken))
            {
                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] Dynamic session's token is empty.");
                return;
            }

            UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][AddGuestTag] Start to query the dynamic session's container info.");
            OrgMeetingAndTypeModel theDynamicContainerRoomInfo = null;
            RetrieveOrgMeetingTypeByRoomTokenInputData inputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
            inputData.roomToken = roomToken;

            VrMeetingWebServiceHelperForCustomScene helper = new VrMeetingWebServiceHelperForCustomScene();
            helper.RetrieveOrgMeetingTypeByRoomTokenRequest(inputData,
                (string inStr) => // success CB
                {
                    try
                    {
                        theDynamicContainerRoomInfo = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);

                        UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][AddGuestTag] Query the dynamic session's info complete.");
                        if (theDynamicContainerRoomInfo == null)
                        {
                            UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] Dynamic session's info is null");
                            return;
                        }

                        if (string.IsNullOrEmpty(theDynamicContainerRoomInfo.belongToContainer))
                        {
                            UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] Dynamic session's container token is null");
                            return;
                        }

                        ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingMembers(theDynamicContainerRoomInfo.belongToContainer,
                            (VfbBuildingMembers buildingMembers) =>
                            {
                                UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][AddGuestTag] Get building members completed.");

                                if (buildingMembers != null && buildingMembers.building_members != null)
                                {
                                    foreach (VfbOrgMemberItemController itemController in participantItemList)
                                    {
                                        // Container members get neither tag. Other participants
                                        // get Guest when one of their orgs matches the session
                                        // org, and External otherwise. Example: with session org
                                        // O, a non-member in org O is Guest, while a non-member in
                                        // orgs P and Q, or with no org list, is External.
                                        if (buildingMembers.building_members.Any(cus => cus.acc_id == itemController.GetOrgMemberData().acc_id))
                                        {
                                            itemController.EnableGuestTag(false);
                                            itemController.EnableExternalTag(false);
                                        }
                                        else 
                                        {
                                            bool parseOrgError = true;
                                            List<VfbOrgInfoBasic> orgList = itemController.GetOrgList();
                                            if (orgList != null)
                                            {
                                                foreach (VfbOrgInfoBasic org in orgList)
                                                {
                                                    if (org.org_id == sessionOrgId)
                                                    {
                                                        parseOrgError = false;
                                                        break;
                                                    }
                                                }
                                            }

                                            itemController.EnableGuestTag(!parseOrgError);
                                            itemController.EnableExternalTag(parseOrgError);
                                        }
                                    }
                                }
                                else
                                {
                                    UnityEngine.Debug.Log("[VfbDynamicSessionInfoUiController][AddGuestTag] No building members found.");
                                }
                            }, (ErrorResponse errorRes) =>
                            {
                                UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] Failed to get building members. Error : " + errorRes.Msg);
                            });
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception from parsing or from setting up the nested request is
                        // logged together with the raw response text.
                        UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] e : " + ex.Message + ", raw :  " + inStr);
                    }
                },
                (string inErr) => // fail CB
                {
                    UnityEngine.Debug.LogError("[VfbDynamicSessionInfoUiController][AddGuestTag] Failed to query the dynamic session's container info. Error: " + inErr);
                    theDynamicContainerRoomInfo = null;
                });
        }
    }
}
