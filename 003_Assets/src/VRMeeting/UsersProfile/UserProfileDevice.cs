/*
 * Opens and closes the user-profile, switch-building and avatar-web panels and answers
 * organisation and building data requests, all driven by EventBus events it listens to while
 * enabled. Each panel is held in one field that works as a toggle: a non-null field means the
 * panel is open, and the next event for it closes the panel and clears the field. Data requests go
 * through a fresh VfbDataRequestHelper and are answered by raising a response event, using the
 * organisation id read in Start and the located building cached by the org building request. A
 * door-entry event spawns a container door in front of the headset, and a debug GUI menu mirrors
 * the panel toggles and two dialog dont-show-again flags.
 */
using System.Collections;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Altatro;
using VRMeeting.Altatro.VFB;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.UI;

namespace VRMeeting.UsersProfile
{
    public class UserProfileDevice : MonoBehaviour
    {
        private static readonly string TAG = nameof(UserProfileDevice);

        [SerializeField]
        private GameObject panelPrefab;

        [SerializeField]
        private GameObject switchBuildingDialogPrefab;

        [SerializeField]
        private GameObject avatarWebPanelPrefab;

        /// <summary>
        /// Null means the panel is closed; because Unity treats destroyed objects as null, a panel
        /// that destroys itself is reopened by the next toggle event rather than closed.
        /// </summary>
        UserProfilePanelController userProfilePanelController;

        SwitchBuildingPanelController switchBuildingPanelController;

        AvatarWebPanelController avatarWebPanelController;

        /// <summary>
        /// Set in Start, which runs after the first OnEnable, so a request event handled before
        /// Start passes null here.
        /// </summary>
        string myOrgId;
        /// <summary>
        /// Stored by the org building response and reused by the refresh response, which does not
        /// fetch it again; before the first org building request it is null.
        /// </summary>
        Altatro.VFB.OMC.VfbSpaceInfoBasic locatedBuilding;

        private void OnEnable()
        {
            EventBus.StartListeningEvent<OpenOrCloseUserProfilePanelEvent>(OnOpenOrCloseUserProfilePanel);
            EventBus.StartListeningEvent<OpenOrCloseSwitchBuildingPanelEvent>(OnOpenOrCloseSwitchBuildingPanel);
            EventBus.StartListeningEvent<OpenOrCloseAvatarWebPanelEvent>(OnOpenOrCloseAvatarWebPanel);
            EventBus.StartListeningEvent<OpenContainerDoorEntryEvent>(OnOpenContainerDoorEntry);
            EventBus.StartListeningEvent<RequestUserOrgInfoDataEvent>(OnRequestUserOrgInfoData);
            EventBus.StartListeningEvent<RequestOrgBuildingDataEvent>(OnRequestOrgBuildingData);
            EventBus.StartListeningEvent<RequestRefreshOrgBuildingDataEvent>(OnRequestRefreshOrgBuildingData);
            // The name given here is the key used to unregister in OnDisable.
            DebugGUIMenuManager.RegisterGUIMenuFunc("UserProfile", OnGUIUpdate);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<OpenOrCloseUserProfilePanelEvent>(OnOpenOrCloseUserProfilePanel);
            EventBus.StopListeningEvent<OpenOrCloseSwitchBuildingPanelEvent>(OnOpenOrCloseSwitchBuildingPanel);
            EventBus.StopListeningEvent<OpenOrCloseAvatarWebPanelEvent>(OnOpenOrCloseAvatarWebPanel);
            EventBus.StopListeningEvent<OpenContainerDoorEntryEvent>(OnOpenContainerDoorEntry);
            EventBus.StopListeningEvent<RequestUserOrgInfoDataEvent>(OnRequestUserOrgInfoData);
            EventBus.StopListeningEvent<RequestOrgBuildingDataEvent>(OnRequestOrgBuildingData);
            EventBus.StopListeningEvent<RequestRefreshOrgBuildingDataEvent>(OnRequestRefreshOrgBuildingData);
            // Every subscription made in OnEnable is removed here, so a disabled component
            // receives none of these events.
            DebugGUIMenuManager.UnregisterGUIMenuFunc("UserProfile");
        }

        private void Start()
        {
            var myData = VRMeetingDataManager.instance.UsersData.Me;
            // The org id is used only when the profile has an organisation name; otherwise an
            // empty id is sent with every request.
            myOrgId = string.IsNullOrEmpty(myData.Profile.OrgName)? string.Empty : myData.Profile.OrgId;
        }

        private void OnGUIUpdate()
        {
            // Each block shows just one button per frame, Open while the field is null and Close
            // otherwise, following the same toggle rule as the event handlers.
            if (userProfilePanelController == null && GUILayout.Button("Open Panel"))
            {
                var i = GameObject.Instantiate(panelPrefab);
                userProfilePanelController = i.GetComponent<UserProfilePanelController>();
            }
            else if (userProfilePanelController != null && GUILayout.Button("Close Panel"))
            {
                userProfilePanelController.OnCloseBtnClick();
                userProfilePanelController = null;
            }

            if (switchBuildingPanelController == null && GUILayout.Button("Open Switch Building Panel"))
            {
                var i = GameObject.Instantiate(switchBuildingDialogPrefab);
                switchBuildingPanelController = i.GetComponent<SwitchBuildingPanelController>();
            }
            else if (switchBuildingPanelController != null && GUILayout.Button("Close Switch Building Panel"))
            {
                switchBuildingPanelController.OnCloseBtnClick();
                switchBuildingPanelController = null;
            }

            if (avatarWebPanelController == null && GUILayout.Button("Open Avatar Web Panel"))
            {
                var i = GameObject.Instantiate(avatarWebPanelPrefab);
                avatarWebPanelController = i.GetComponent<AvatarWebPanelController>();
            }
            else if (avatarWebPanelController != null && GUILayout.Button("Close Avatar Web Panel"))
            {
                avatarWebPanelController.OnCloseBtnClick();
                avatarWebPanelController = null;
            }

            // Both dialog blocks read the stored dont-show-again flag and offer one button that
            // writes its opposite, saving "DialogOptionOk" as the option.
            var dialogKey = "CheckSwitchOrgDialog";
            var isChecked = VRMeeting.Dialog.VRMeetingDialogManager.instance.GetDontShowAgain(dialogKey, out _);
            if(isChecked && GUILayout.Button("Uncheck dont-show-again CheckSwitchOrg"))
            {
                VRMeeting.Dialog.VRMeetingDialogManager.instance.SaveDontShowAgain(dialogKey, false, "DialogOptionOk");
            }
            else if(!isChecked && GUILayout.Button("Checked dont-show-again CheckSwitchOrg"))
            {
                VRMeeting.Dialog.VRMeetingDialogManager.instance.SaveDontShowAgain(dialogKey, true, "DialogOptionOk");
            }

            dialogKey = "CheckEnterBuildingDialog";
            isChecked = VRMeeting.Dialog.VRMeetingDialogManager.instance.GetDontShowAgain(dialogKey, out _);
            if (isChecked && GUILayout.Button("Uncheck dont-show-again CheckEnterBuilding"))
            {
                VRMeeting.Dialog.VRMeetingDialogManager.instance.SaveDontShowAgain(dialogKey, false, "DialogOptionOk");
            }
            else if (!isChecked && GUILayout.Button("Checked dont-show-again CheckEnterBuilding"))
            {
                VRMeeting.Dialog.VRMeetingDialogManager.instance.SaveDontShowAgain(dialogKey, true, "DialogOptionOk");
            }
        }

        private void OnOpenOrCloseUserProfilePanel(OpenOrCloseUserProfilePanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseUserProfilePanel] panelController is null {userProfilePanelController == null}");
            if (userProfilePanelController == null)
            {
                var i = GameObject.Instantiate(panelPrefab);
                userProfilePanelController = i.GetComponent<UserProfilePanelController>();
            }
            else
            {
                userProfilePanelController.OnCloseBtnClick();
                userProfilePanelController = null;
            }
        }

        private void OnOpenOrCloseSwitchBuildingPanel(OpenOrCloseSwitchBuildingPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseSwitchBuildingPanel] panelController is null {switchBuildingPanelController == null}");
            if (switchBuildingPanelController == null)
            {
                // NONE means the event names no source UI, so the panel is moved in front of the
                // player after a delay; otherwise it is placed at the event's position and
                // rotation and told which UI opened it.
                if (inEvent.openFromUi == PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.NONE)
                {
                    var i = GameObject.Instantiate(switchBuildingDialogPrefab);
                    switchBuildingPanelController = i.GetComponent<SwitchBuildingPanelController>();
                    VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(switchBuildingPanelController.transform, 1);
                }
                else
                {
                    var i = GameObject.Instantiate(switchBuildingDialogPrefab);
                    i.transform.SetPositionAndRotation(inEvent.position, inEvent.rotation);
                    switchBuildingPanelController = i.GetComponent<SwitchBuildingPanelController>();
                    switchBuildingPanelController.SetOpenFromUi(inEvent.openFromUi);
                }

                // Raised after either placement path with the new controller, but not when the
                // panel is being closed.
                EventBus.TriggerEvent(new SwitchBuildingPanelOpenEvent(switchBuildingPanelController));
            }
            else
            {
                switchBuildingPanelController.OnCloseBtnClick();
                switchBuildingPanelController = null;
            }
        }

        private void OnOpenOrCloseAvatarWebPanel(OpenOrCloseAvatarWebPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseAvatarWebPanel] panelController is null {avatarWebPanelController == null}");
            if (avatarWebPanelController == null)
            {
                var i = GameObject.Instantiate(avatarWebPanelPrefab);
                avatarWebPanelController = i.GetComponent<AvatarWebPanelController>();
            }
            else
            {
                avatarWebPanelController.OnCloseBtnClick();
                avatarWebPanelController = null;
            }
        }

        private void OnRequestUserOrgInfoData(RequestUserOrgInfoDataEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnRequestUserOrgInfoData]");

            // A new helper is made per request, and its callback rebroadcasts the result as a
            // response event for whoever asked.
            var requestHelper = new VfbDataRequestHelper();
            requestHelper.RequestUserOrgInfoData(myOrgId, (orgBuildingModels, ownedBuildingList) =>
            {
                EventBus.TriggerEvent(new ResponseUserOrgInfoDataEvent(orgBuildingModels, ownedBuildingList));
            });
        }

        private void OnRequestOrgBuildingData(RequestOrgBuildingDataEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnRequestOrgBuildingData]");

            var requestHelper = new VfbDataRequestHelper();
            requestHelper.RequestSwitchBuildingData(myOrgId, (orgBuildingModels, locatedBuilding, orgBuildingInfos, orgBuildingCcu) =>
            {
                // Cached so the refresh handler can include it in its response.
                this.locatedBuilding = locatedBuilding;

                EventBus.TriggerEvent(new ResponseOrgBuildingDataEvent(
                    myOrgId,
                    orgBuildingModels, 
                    locatedBuilding,
                    orgBuildingInfos,
                    orgBuildingCcu
                    ));
            });
        }

        private void OnRequestRefreshOrgBuildingData(RequestRefreshOrgBuildingDataEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnRequestRefreshOrgBuildingData]");

            var requestHelper = new VfbDataRequestHelper();
            // This uses the org id carried by the event rather than myOrgId, so a refresh can
            // target another organisation while its response still carries the cached located
            // building.
            requestHelper.RefreshBuildingData(inEvent.orgId, (buildingModels, buildingInfos, buildingCcu) =>
            {
                EventBus.TriggerEvent(new ResponseOrgBuildingDataEvent(
                    inEvent.orgId,
                    buildingModels,
                    locatedBuilding,
                    buildingInfos,
                    buildingCcu
                    ));
            });
        }

        private void OnOpenContainerDoorEntry(OpenContainerDoorEntryEvent inEvent)
        {
            // Each event starts its own coroutine, so repeated events spawn separate doors.
            StartCoroutine(OpenPortal(inEvent.orgBuilding));
        }

        IEnumerator OpenPortal(OrgMeetingAndTypeModel buildInfo)
        {
            VRMeetingPrefabAssetsManager.PrefabsCategory.AltatrorelatedPrefabs altatrorelatedPrefabs = VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory;
            var prefab = altatrorelatedPrefabs.altatroVfbContainerEntryBtnDoorTemplate;
            var doorGO = GameObject.Instantiate(prefab);

            var containerDoor = doorGO.GetComponent<VfbContainerDoorEntryBtnController>();
            containerDoor.transform.SetParent(null);
            containerDoor.transform.localScale = Vector3.one;
            containerDoor.SetData(buildInfo);
            // This call is made straight after the data is set, before the door is positioned; the
            // position is set one frame later.
            containerDoor.WaitCanClickThenOnDoorBtnClick();
            yield return null;

            // The head's forward vector is flattened and normalised, so the door stands 2 units
            // away at head height whatever the head pitch; looking along z from (0, 1.6, 0) places
            // it at (0, 1.6, 2). If the head points straight up or down, the flattened vector
            // becomes zero and the door lands at the head position.
            float f = 2f;
            var v = VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            v.y = 0;
            v.Normalize();
            containerDoor.transform.position = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + (v * f);
            // Looking at a point behind the door along the flattened direction turns the door's
            // forward axis back toward the user.
            containerDoor.transform.LookAt(containerDoor.transform.position - v);
        }
    }
}
