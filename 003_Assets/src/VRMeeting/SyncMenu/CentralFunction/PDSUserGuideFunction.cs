/*
 * Drives one sync-menu button that opens either an agenda or a help web page, depending on whether
 * the current room's token belongs to a container, persistent or dynamic organisation meeting.
 * Each enable refreshes the icon, the hint text and the button's visibility and enabled state, in
 * that order. Event-bus subscriptions last from Awake to OnDestroy, so language changes and web
 * request results are handled even while the object is disabled. A web request error disables the
 * button and a later success re-enables it, but only while the user is in a personal office they
 * created.
 */
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.WebRequest;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.ViverseHomeUI.Events;
using TMPro;

namespace VRMeeting.SyncMenu.CentralFunction
{
    public class PDSUserGuideFunction : MonoBehaviour
    {
        /// <summary>
        /// Shared by every instance and read only in UpdateView, so setting it takes effect at the
        /// next OnEnable, not on a button already shown.
        /// </summary>
        public static bool DisableButton;

        [SerializeField]
        private InteractButton userGuideButton;

        [SerializeField]
        private TextMeshProUGUI hintText;

        [SerializeField]
        private LayoutElement infoLayout;

        [SerializeField]
        private Sprite iconUserGuide;

        [SerializeField]
        private Sprite iconAgenda;

        [SerializeField]
        private Image imageNormal;

        [SerializeField]
        private Image imageHover;

        [SerializeField]
        private Image imageClick;

        [SerializeField]
        private Image imageDisabled;

        /// <summary>
        /// Passed to the icons strategy in UpdateView to decide whether this button is shown at
        /// all.
        /// </summary>
        [SerializeField]
        private IconTypeSO.IconType iconType = IconTypeSO.IconType.userguide;

        /// <summary>
        /// Built once per component when it is constructed; its isNeedShow answer for iconType
        /// picks between the two layouts in UpdateView.
        /// </summary>
        private PDSSyncMenuIconsStrategy strategy = PDSSyncMenuIconsStrategy.Create();

        /// <summary>
        /// Set true by a web request error and false by a success, both only in the user's own
        /// personal office; while true, UpdateView keeps the button disabled.
        /// </summary>
        private bool isDisconnected;

        /// <summary>
        /// Subscribed here rather than in OnEnable, so the handlers stay registered while the
        /// object is inactive; OnDestroy removes all three.
        /// </summary>
        private void Awake()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StartListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
        }

        private void OnEnable()
        {
            ChangeIcon();
            ChangeLanguage();
            UpdateView();
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<WebRequestEncounterErrorEvent>(OnWebRequestEncounterErrorEvent);
            EventBus.StopListeningEvent<WebRequestCheckWebRequestSuccessEvent>(OnWebRequestCheckWebRequestSuccessEvent);
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Other settings changes are ignored; icon and visibility are not refreshed here.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }

        private void ChangeIcon()
        {
            Sprite sprite = null;
            float norSize = 0f;
            // Same organisation-type test as ShowUserGuide, so the icon matches what a click
            // opens. The null-conditional keeps a missing session or room from throwing, and such
            // a room counts as non-organisation.
            if (VRMeetingDataManager.instance.SessionData?.CurrentFileRoomData != null && (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)))
            {
                sprite = iconAgenda;
                norSize = 20f;
            }
            else
            {
                sprite = iconUserGuide;
                norSize = 12f;
            }
            // All four button state images get the same sprite and a square size, for example 20
            // by 20 for the agenda icon and 12 by 12 for the user guide icon.
            imageNormal.sprite = sprite;
            imageHover.sprite = sprite;
            imageClick.sprite = sprite;
            imageDisabled.sprite = sprite;
            imageNormal.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(norSize, norSize);
            imageHover.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(norSize, norSize);
            imageClick.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(norSize, norSize);
            imageDisabled.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(norSize, norSize);
        }

        private void ChangeLanguage()
        {
            // Chosen by join room type, not by the organisation test used for the icon; a null
            // localisation value falls back to the English literal after ??.
            if (VRMeetingJoinRoomManager.CurrentRoomType == JoinRoomType.CustomScene || VRMeetingJoinRoomManager.CurrentRoomType == JoinRoomType.MeetingRoom)
            {
                hintText.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_CalendarBtn_HInt") ?? "Calendar";
            }
            else
            {
                hintText.text = LanguageManager.Instance.GetTextValue("STRING_BtnHint_UserGuide") ?? "User guide";
            }
        }

        private void UpdateView()
        {
            // infoLayout stays active in both branches and only ignoreLayout changes, so a hidden
            // button gives up its space in the parent layout without deactivating the info object.
            if (strategy.isNeedShow(iconType))
            {
                this.infoLayout.gameObject.SetActive(true);
                this.infoLayout.ignoreLayout = false;
                userGuideButton.gameObject.SetActive(true);

                // Either the static flag or a disconnect leaves the button visible but disabled;
                // the early return skips re-enabling it.
                if (DisableButton || isDisconnected)
                {
                    userGuideButton.SetBtnEnable(false);
                    return;
                }

                userGuideButton.SetBtnEnable(true);
            }
            else
            {
                this.infoLayout.gameObject.SetActive(true);
                this.infoLayout.ignoreLayout = true;
                userGuideButton.gameObject.SetActive(false);
            }
        }

        public void ShowUserGuide()
        {
            Debug.Log("[PDSUserGuideFunction][ShowUserGuide]");

            // The sync menu is closed and the click recorded before branching, so both paths do
            // this.
            EventBus.TriggerEvent(new PDSCloseSyncMenuEvent());
            EventBus.TriggerEvent(new TelemetryClickSyncMenuButtonEvent("User guide"));

            if (VRMeetingDataManager.instance.SessionData?.CurrentFileRoomData != null && (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypePersistent(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token) || ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token)))
            {
                Debug.Log("[PDSUserGuideFunction][ShowUserGuide]: Show Calendar for VFB");
                // Organisation rooms get the agenda instead of a web page; the return skips
                // creating the window.
                EventBus.TriggerEvent(new ShowOrHideAgendaEvent(show: true));
                return;
            }
            PDSContentWindowWebPageMenuController.WebPageOpenInfo webPageOpenInfo = new PDSContentWindowWebPageMenuController.WebPageOpenInfo(PDSContentWindowWebPageMenuController.UIMode.TargetUrlShow, new SelteRen.WebViewContentHandler.WebViewData("https://www.help.example/support/vr-app/"));
            // The window is requested at the world origin with no rotation; the callback then
            // receives the created controller and moves it into place.
            EventBus.TriggerEvent(new PDSCreateWebPageWindowAtFixedPointEvent(Hand.RIGHT, webPageOpenInfo, Vector3.zero, Quaternion.identity, isInQuickSlot: false, null, delegate(PDSContentWindowWebPageMenuController createdwebPageControler)
            {
                // The target is the head camera position plus the offset from
                // GetPlayerFrontRelativePosition with 0.75. An existing tracker is reused or one
                // is added; it is disabled, pointed at the window and given that world position,
                // and the window is then turned toward the headset.
                Vector3 positionFix = MenuUtil.GetPlayerFrontRelativePosition(0.75f);
                Vector3 vector = VRSystem.instance.HmdManager.CameraHeadObj.transform.position + positionFix;
                CameraRigTracker cameraRigTracker = createdwebPageControler.GetComponent<CameraRigTracker>();
                if (cameraRigTracker == null)
                {
                    cameraRigTracker = createdwebPageControler.gameObject.AddComponent<CameraRigTracker>();
                }
                cameraRigTracker.enabled = false;
                cameraRigTracker.SetTargetTransform(createdwebPageControler.transform);
                cameraRigTracker.SetWorldPosition(vector);
                MenuUtil.FaceHmd(createdwebPageControler.transform, Vector3.up);
            }));
        }

        private void OnWebRequestEncounterErrorEvent(WebRequestEncounterErrorEvent inEvent)
        {
            Debug.Log("[PDSUserGuideFunction::OnWebRequestEncounterErrorEvent][Enter]");
            // Outside the user's own personal office, errors are ignored and isDisconnected is
            // left unchanged.
            if (IsInSelfPersonalOffice())
            {
                isDisconnected = true;
                userGuideButton.SetBtnEnable(false);
            }
            Debug.Log("[PDSUserGuideFunction::OnWebRequestEncounterErrorEvent][Leave]");
        }

        private void OnWebRequestCheckWebRequestSuccessEvent(WebRequestCheckWebRequestSuccessEvent inEvent)
        {
            Debug.Log("[PDSUserGuideFunction::OnWebRequestCheckWebRequestSuccessEvent][Enter]");
            // The button is re-enabled here directly; DisableButton is consulted only in
            // UpdateView.
            if (IsInSelfPersonalOffice())
            {
                isDisconnected = false;
                userGuideButton.SetBtnEnable(true);
            }
            Debug.Log("[PDSUserGuideFunction::OnWebRequestCheckWebRequestSuccessEvent][Leave]");
        }

        private bool IsInSelfPersonalOffice()
        {
            // True only when the session and room exist, the room is a personal office, its custom
            // scene equals the join manager's personal office scene, and its creator is the
            // signed-in account; the && chain stops at the first null, so the later reads are
            // guarded.
            return null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
        }
    }
}
