/*
 * Drives a button that opens a portal from a list of portal models; opening uses the first entry,
 * while the last entry added decides whether the world checks run on click. Entries come from the
 * inspector or the SetupData overloads, which also write the anchor or custom-scene pose into
 * every entry. Setting CanOpenPortal swaps the button's animation clips and can show a
 * not-available hint. A click either raises a version-selection panel, asks a web service for the
 * target room's org type and, for container or persistent spaces, the user's validation, or checks
 * browser version and hand tracking, before CreatePortal waits DelayTime seconds and raises the
 * open event on the EventBus. Room-join and settings listeners are added in OnEnable and removed
 * in OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Altatro.Events;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using CommonComponent;
using CommonComponent.HandTracking;
using VRMeeting.Events.PDS;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;
using VRMeeting.Notification;
using Cysharp.Threading.Tasks;
using VRMeeting.Dialog;
using System;
using UniRx;
using VRMeeting.Webservice;
using VRMeeting.Data;

namespace VRMeeting.Altatro.Portal
{
    public class AltatroOpenSuperAppPortalUiHelper : MonoBehaviour
    {
        /// <summary>
        /// Localization key of the hint text; SetupNotAvailableHint puts a poster title or video
        /// label line before it when one is available.
        /// </summary>
        private const string notAvailableHintL10nKey = "STRING_ComingSoon_Hint";
        
        /// <summary>
        /// When set, its world position and Euler rotation are written into every entry on enable
        /// and on each SetupData call, unless a custom-scene pose was given first.
        /// </summary>
        [SerializeField] protected Transform anchor;
        /// <summary>
        /// Index 0 is the entry a portal opens with; GetData, GetOpenByUi and the click checks all
        /// read that slot.
        /// </summary>
        [SerializeField] protected List<AltatroSuperAppPortalModel> data;
        [SerializeField] protected GameObject NotAvailableHintGo;
        [SerializeField] protected TextMeshProUGUI NotAvailableHintText;
        [SerializeField] protected GameObject NormalBtnGo;
        /// <summary>
        /// Passed unchanged into the open event raised by CreatePortalDelayed.
        /// </summary>
        [SerializeField] protected string telemetryIndex;
        /// <summary>
        /// When true, opening is followed by a second event asking the current portal to move the
        /// user to the other room.
        /// </summary>
        [SerializeField] protected bool transitToOtherRoomDirectly;
        /// <summary>
        /// Home objects lose their collider in Awake on headsets other than Eyra, and lose their
        /// interactables on joining a room that is not the signed-in user's own personal office.
        /// </summary>
        [SerializeField] protected bool isHomeObject;

        protected InteractButton interactBtn;
        private AltatroOpenSuperAppPortalBtnSwitcher btnSwitcher;
        private AltatroDeeplinkPosterUiHelper posterUiHelper;
        /// <summary>
        /// While either retrieving flag is true, OnUiBtnClick ignores clicks and shows the
        /// access-invalid notification instead, so one click can start only one request chain.
        /// </summary>
        private bool isRetrievingUserValidationInOrgMeeting = false;
        private bool isRetrievingOrgMeetingType = false;
        /// <summary>
        /// Recomputed on each SetupData call from the Uri of the last entry; true routes clicks
        /// without a room token through the version and hand-tracking checks.
        /// </summary>
        private bool isWorldToOpenDialogue = false;

        // For custom scene case
        private bool isCustomScene = false;
        /// <summary>
        /// Used in place of the anchor pose once SetupCustomScenePosRot has run; isCustomScene is
        /// not reset anywhere in this class, so that pose wins for every later SetupData call.
        /// </summary>
        private Vector3 openPortalPos;
        private Vector3 openPortalRot;

        /// <summary>
        /// Holds the org type response between the type request and the validation callback, so the
        /// invalid-account branch can tell a container space from others.
        /// </summary>
        private OrgMeetingAndTypeModel cachedNextOrgMeetingData;
        private const string altatroWorldPrefix = "https://world.portal-host.example/";
        private const string altatroWorldStgPrefix = "https://world-stage.portal-host.example/";


        public List<AltatroSuperAppPortalModel> Data
        {
            get { return data; }
        }
        /// <summary>
        /// Seconds CreatePortal waits before opening; an auto property, so it is zero unless a
        /// caller sets it.
        /// </summary>
        public float DelayTime { get; set; }
        /// <summary>
        /// Besides storing the flag, the setter keeps the parent's switcher, the button's clips and
        /// the hint in step with it, so assign through the property rather than the field.
        /// </summary>
        public virtual bool CanOpenPortal
        {
            get
            {
                return canOpenPortal;
            }
            set
            {
                canOpenPortal = value;

                // Handle the hover out animation by btn switcher
                if (null == btnSwitcher)
                {
                    // Looked up lazily on the parent and cached; while missing, each assignment
                    // retries the lookup.
                    btnSwitcher = transform.parent.gameObject.GetComponent<AltatroOpenSuperAppPortalBtnSwitcher>();
                }

                if (null != btnSwitcher)
                {
                    btnSwitcher.CanOpenPortal = canOpenPortal;
                }

                if (null == interactBtn)
                {
                    interactBtn = gameObject.GetComponent<InteractButton>();
                }
                
                if (null != interactBtn)
                {
                    if (canOpenPortal)
                    {
                        // Openable buttons play the normal pressed and hover clips; locked ones
                        // use the coming-soon hover clips below.
                        interactBtn.SetPressedAnimationClipName("Active");
                        interactBtn.SetNormalHoverInAnimationClipName("Hover");
                        interactBtn.SetNormalHoverOutAnimationClipName("HoverOut");
                    }
                    else
                    {                        
                        interactBtn.SetPressedAnimationClipName("");    // Use hover in to keep hover effect, otherwise will just jump to normal state and seems not hover                        
                        interactBtn.SetNormalHoverInAnimationClipName("ComingSoonHover");
                        interactBtn.SetNormalHoverOutAnimationClipName("ComingSoonHoverOut");
                    }
                }

                // Only acts when the portal cannot be opened, so unlocking does not hide a hint
                // that is already shown.
                SetupNotAvailableHint();
            }
        }

        #region Mono functions

        protected virtual void Awake()
        {
            // Outside the Eyra headset a home object cannot be hit, because its box collider is
            // switched off before any interaction.
            if (this.isHomeObject && VRHeadSetDevice.Eyra != VRSystem.instance.CurrentHeadSetDevice)
            {
                BoxCollider boxCollider = this.GetComponent<BoxCollider>();
                if (null != boxCollider)
                {
                    boxCollider.enabled = false;
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][Awake] Disable the collider of button : " + gameObject.name);
                }
            }

            bool isViveVideoBtn = false;
            bool isBrowserBtn = false;
            // Only the first entry's OpenByUi tag picks the special video or browser handling
            // here.
            AltatroSuperAppPortalModel tempFirstData = null;
            if (null != this.data && this.data.Count > 0)
            {
                tempFirstData = this.data[0];
            }

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][Awake] Has first data: " + (tempFirstData != null));
            if(tempFirstData != null)
            {
                if(tempFirstData.OpenByUi == "TellemexVideoBtn")
                {
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][Awake] data.OpenByUi : " + tempFirstData.OpenByUi);
                    // The video button starts locked; this runs before OnEnable sets
                    // posterUiHelper, so the hint takes the video label branch rather than a
                    // poster title.
                    this.CanOpenPortal = false;                    
                    isViveVideoBtn = true;
                }

                if (tempFirstData.OpenByUi == "ViveBrowser")
                {
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][Awake] data.OpenByUi : " + tempFirstData.OpenByUi);                    
                    isBrowserBtn = true;
                }
            }

            // Browser and video buttons keep their inspector data as is; others unlock only when
            // at least one entry holds data, else the list is replaced by an empty one and the
            // setter is not called, so canOpenPortal keeps its field default.
            if (!(isViveVideoBtn || isBrowserBtn))
            { 
                if (IsDataEmpty())
                {
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][Awake] Data is empty, renew it");
                    this.data = new List<AltatroSuperAppPortalModel>();
                }
                else
                {
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][Awake] Data is not empty, keep it, and set it can open portal.");
                    CanOpenPortal = true;
                }
            }            
        }

        protected virtual void OnEnable()
        {
            // Announces focus by object name; OnDisable sends the matching leave event with the
            // same name.
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));

            EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            if (null != anchor)
            {                
                // Awake leaves data non-null, so this loop needs only the anchor check; entries
                // added later get their pose in SetupData.
                for (int i = 0; i < this.data.Count; i++)
                {
                    this.data[i].OpenOnPosition = anchor.transform.position;
                    this.data[i].OpenOnRotation = anchor.transform.rotation.eulerAngles;
                }                
            }

            if (null != this.transform.parent)
            {
                // The parent's poster helper supplies the hint title and a fallback portal
                // texture; it stays null when there is no parent.
                this.posterUiHelper = this.transform.parent.GetComponent<AltatroDeeplinkPosterUiHelper>();
            }
        }

        protected virtual void OnDisable()
        {
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));

            EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        #endregion

        #region Public functions              

        /// <summary>
        /// With entries present the given model replaces slot 0 directly, without copying, pose
        /// stamping or unlocking; with none it goes through the full SetupData path.
        /// </summary>
        public void UpdatePortalTransform(AltatroSuperAppPortalModel theData)
        {
            if (this.data.Count > 0)
            {
                this.data[0] = theData;
            }
            else
            {
                this.SetupData(theData);
            }
        }

        // The poster deeplink settings of the home space: the portal opens their uri or app.
        public void SetupData(AltatroHomeDeeplinkSettingModel inSetting)
        {
            if (null == inSetting)
            {
                Debug.LogError("[AltatroOpenSuperAppPortalUiHelper][SetupData] deeplink setting is null");
                return;
            }

            // Only these four settings are carried over; every other model field keeps its
            // default.
            AltatroSuperAppPortalModel portalData = new AltatroSuperAppPortalModel();
            portalData.Uri = inSetting.Uri;
            portalData.Password = inSetting.Password;
            portalData.IntentPackage = inSetting.IntentPackage;
            portalData.OpenByUi = inSetting.OpenByUiTag;
            SetupData(portalData);
        }

        /// <summary>
        /// Appends one entry, unlocks the button, restamps poses and recomputes the world flag, in
        /// that order.
        /// </summary>
        public virtual void SetupData(AltatroSuperAppPortalModel inData)
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetupData][Enter] go : "+ gameObject.GetInstanceID() +", name : " + this.gameObject.name);

            //Set variables 

            if (null == inData.PortalTexture)
            {
                // Without a texture the fields are copied into a fresh model, so the caller's
                // instance is not the one stored and later written to.
                AltatroSuperAppPortalModel tempData = new AltatroSuperAppPortalModel();
                tempData.RoomId = inData.RoomId;
                tempData.RoomToken = inData.RoomToken;
                tempData.Password = inData.Password;

                tempData.LanuncherScene = inData.LanuncherScene;
                tempData.sceneKey = inData.sceneKey;

                tempData.IntentPackage = inData.IntentPackage;
                tempData.IntentActivity = inData.IntentActivity;
                tempData.IntentExtraKey = inData.IntentExtraKey;
                tempData.IntentExtraMsg = inData.IntentExtraMsg;
                tempData.Uri = inData.Uri;
                tempData.OpenByUi = inData.OpenByUi;

                // A zero position counts as unset, so the copy keeps its default pose; the anchor
                // or custom pose below can still overwrite it.
                if(inData.OpenOnPosition != Vector3.zero)
                {
                    tempData.OpenOnPosition = inData.OpenOnPosition;
                    tempData.OpenOnRotation = inData.OpenOnRotation;
                }

                // Entries accumulate across calls; the first one added stays the one
                // CreatePortalDelayed opens.
                this.data.Add(tempData);
            }
            else
            {
                this.data.Add(inData);
            }
            

            if(null != this.data && this.data.Count > 0)
            {
                CanOpenPortal = true;
            }

            // If it is in custom scene, use the position that is already set
            if (isCustomScene)
            {
                // Every entry, including older ones, gets the same pose, so the custom pose also
                // overrides any pose carried in the input.
                for (int i = 0; i < this.data.Count; i++)
                {
                    this.data[i].OpenOnPosition = openPortalPos;
                    this.data[i].OpenOnRotation = openPortalRot;
                }
            }
            else if (null != anchor)
            {
                for (int i = 0; i < this.data.Count; i++)
                {
                    this.data[i].OpenOnPosition = anchor.transform.position;
                    this.data[i].OpenOnRotation = anchor.transform.rotation.eulerAngles;
                }
            }

            isWorldToOpenDialogue = false;
            // The last entry is the one just appended, so only the newest Uri decides the flag.
            if (null != this.data && this.data.Count > 0 && !string.IsNullOrEmpty(this.data[this.data.Count-1].Uri))
            {
                string outStr = "";
                bool val = this.CheckIfUriAltatroWorld(this.data[this.data.Count - 1].Uri, out outStr);
                if (val)
                {
                    isWorldToOpenDialogue = true;
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetupData] isWorldToOpenDialogue : " + isWorldToOpenDialogue);
                }
            }

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetupData][Leave]");

        }

        /// <summary>
        /// Appends only; it neither unlocks the button, stamps a pose nor recomputes
        /// isWorldToOpenDialogue.
        /// </summary>
        public void SetupCustomSceneDirectLinkData(CustomSceneDirectLinkData inData)
        {
            var theData = new AltatroSuperAppPortalModel();
            theData.IntentPackage = inData.intentPackage;
            theData.IntentActivity = inData.intentActivity;
            theData.Uri = inData.Uri;

            theData.OpenByUi = inData.Tag;

            this.data.Add(theData);

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetupCustomSceneDirectLinkData] OpenByUi: " + theData.OpenByUi);

        }

        /// <summary>
        /// Call before SetupData, since the custom pose is applied only when entries are added
        /// there.
        /// </summary>
        public void SetupCustomScenePosRot(Vector3 inOpenPortalPos, Vector3 inOpenPortalRot)
        {
            this.isCustomScene = true;
            this.openPortalPos = inOpenPortalPos;
            this.openPortalRot = inOpenPortalRot;
        }

        public virtual void OnFirstHandHoverEnter(Hand inHand, InputInfo inInfo)
        {
            EventBus.TriggerEvent(new AltatroInteractableObjHoverSeEvent());
        }

        public virtual void OnLastHandHoverEnter(Hand hand, InputInfo info)
        {
            
        }

        /// <summary>
        /// Decides which path a click takes: a version-selection panel, the org-type request chain,
        /// dialogs, or CreatePortal directly.
        /// </summary>
        public virtual void OnUiBtnClick()
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] CanOpenPortal : " + CanOpenPortal + ", isRetrievingOrgMeetingType : " + this.isRetrievingOrgMeetingType + ", isRetrievingUserValidationInOrgMeeting : " + isRetrievingUserValidationInOrgMeeting);
            AltatroSuperAppPortalModel tempFirstData = null;
            if(data.Count > 0)
            {
                Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] Use the first one data temporary");
                tempFirstData = this.data[0];
            }

            if (CanOpenPortal && !isRetrievingOrgMeetingType && !isRetrievingUserValidationInOrgMeeting)
            {
                if (null != tempFirstData && !string.IsNullOrEmpty(tempFirstData.RoomToken))
                {
                    // The current room's token, not the target's, decides whether a selection
                    // panel is offered.
                    var myRoomToken = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    // Check if it is org meeting 
                    if (ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeContainer(myRoomToken) && this.data.Count > 1)
                    {
                        Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick]  Found room token, is multi-version, open panel to select version");
                        // Open panel to select
                        var pos = this.transform.position - this.transform.forward.normalized + new UnityEngine.Vector3(0, 1.5f, 0);
                        EventBus.TriggerEvent(new CreateAltatroPortalRoomInfoPanelEvent(this.data, pos, this.transform.rotation));
                    }
                    else
                    {
                        Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] Found room token, check the meeting room's org type");
                        // Retrieve the org meeting type
                        isRetrievingOrgMeetingType = true;
                        RetrieveOrgMeetingTypeByRoomTokenInputData theInputData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
                        theInputData.roomToken = tempFirstData.RoomToken;

                        var vrMeetingWebServiceHelper = new VrMeetingWebServiceHelperForCustomScene();
                        vrMeetingWebServiceHelper.RetrieveOrgMeetingTypeByRoomTokenRequest(theInputData, OnRetrieveOrgMeetingTypeComplete, OnRetrieveOrgMeetingTypeFailed);
                    }
                }
                else
                {
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] No room token. isWorldToOpenDialogue:"+ this.isWorldToOpenDialogue);
                    if(this.isWorldToOpenDialogue)
                    {
                        var itIsRequiredVerifiedBrowserVer = IsViveBrowserVersionVerified(1.21f);
                        Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] it's VFB, make browser ver always verified");
                        itIsRequiredVerifiedBrowserVer = true;
                        // Hand tracking detected means a controller is required, so a dialog is
                        // shown instead of a portal.
                        var usingHandTracking = CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking;                        
                        Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] isViveBrowserVersionVerified:" + itIsRequiredVerifiedBrowserVer + " usingHandTracking:" + usingHandTracking);                        
                        if (!itIsRequiredVerifiedBrowserVer){
                            VRMeetingDialogManager.instance.OpenDialog(
                                "OpenViveBrowser",
                                VRMeetingDialogManager.DialogPriority.Info,
                                VRMeetingDialogManager.DialogType.AltatroConfirm,
                                "STRING_ViveBrowser_UpdateRequire_Title",
                                "STRING_ViveBrowser_UpdateRequire_Content",
                                "STRING_BtnHint_Confirm"
                                );
                            
                            
                        }else if (usingHandTracking)
                        {
                            VRMeetingDialogManager.instance.OpenDialog(
                                "OpenViveBrowser",
                                VRMeetingDialogManager.DialogPriority.Info,
                                VRMeetingDialogManager.DialogType.AltatroConfirm,
                                "STRING_ControllerRequired_Title",
                                "STRING_ControllerRequired_Content",
                                "STRING_BtnHint_Confirm"
                                );
                        }
                        // The expression equals verified and not hand tracking, so the portal
                        // opens exactly when neither dialog above was opened.
                        if(!(itIsRequiredVerifiedBrowserVer != true | usingHandTracking)) {
                            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] Not Wave XR, open portal directly");
                            this.CreatePortal();
                        }        
                    }else
                    {
                        Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] Is not world, just create portal");
                        this.CreatePortal();
                    }
                }

            }
            else
            {
                // Reached when locked or while a request is pending.
                Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnUiBtnClick] User might not to be able to open this portal, show notification");
                // Notification
                VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
            }
        }
        /// <summary>
        /// Parses the installed version string of the named package as a float; "1.20" gives 1.2,
        /// below 1.21, so false, and any string that does not parse also gives false.
        /// </summary>
        private bool IsViveBrowserVersionVerified(float minVersion)
        {
            string strVersion = AndroidIntentUtils.CheckOtherAppVersion("com.vive.browser.wave");
            if (float.TryParse(strVersion, out float currentVersion))
            {
                return currentVersion >= minVersion;
            }
            return false;
        }
        /// <summary>
        /// Closing is raised only when the button is openable, so a locked button cannot close a
        /// portal either.
        /// </summary>
        public virtual void OnPressedBtnClick()
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnPressedBtnClick] CanOpenPortal : " + CanOpenPortal);
            if (CanOpenPortal)
            {
                EventBus.TriggerEvent<AltatroCloseSuperAppPortalEvent>(new AltatroCloseSuperAppPortalEvent());
            }
        }

        #endregion


        #region Event callbacks

        /// <summary>
        /// Runs on each room join, after the new room's data is in the session.
        /// </summary>
        protected virtual void OnPlayerJoinedRoomEvent(PlayerJoinedRoomEvent inEvent)
        {
            bool isPersonalOfficeRoom = false;
            if(null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                // Counts as the user's own office only when the room is a personal office and its
                // creator is the signed-in account.
                isPersonalOfficeRoom = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice && CommonComponent.SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            }

            // Disable interaction
            if (this.isHomeObject && !isPersonalOfficeRoom)
            {
                Debug.Log("[AltatroOpenSuperAppPortalUiHelper] Disable interaction of btn : " + this.gameObject.name + ", because it is in other user's home, and this obj is a home object");

                HoverInteractable hoverInteractable = this.GetComponent<HoverInteractable>();
                if(null != hoverInteractable)
                {
                    // Destroying the components is permanent for this object; a later join into
                    // the user's own office does not restore them.
                    GameObject.Destroy(hoverInteractable);
                }

                HandTrackingInteractable handTrackingInteractable = this.GetComponent<HandTrackingInteractable>();
                if (null != handTrackingInteractable)
                {
                    GameObject.Destroy(handTrackingInteractable);
                }
            }
        }

        /// <summary>
        /// Empty string when there are no entries, otherwise the first entry's tag, which may
        /// itself be null.
        /// </summary>
        public virtual string GetOpenByUi()
        {
            AltatroSuperAppPortalModel tempFirstData = null;
            if (data.Count > 0)
            {
                tempFirstData = this.data[0];
            }
            
            if(tempFirstData == null)
            {
                return string.Empty;
            }

            return tempFirstData.OpenByUi;
        }

        /// <summary>
        /// Only a language change rebuilds the hint text; other setting changes are ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnPDSSettingsChangedEvent][Enter]");

            if (SettingsItemId.Language == inEvent.settingItemId)
            {
                SetupNotAvailableHint();
            }

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnPDSSettingsChangedEvent][Leave]");
        }
        #endregion


        #region Other functions

        /// <summary>
        /// Shows the hint and fills its text only when the portal cannot be opened.
        /// </summary>
        private void SetupNotAvailableHint()
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetupNotAvailableHint][Enter]");

            if (!canOpenPortal)
            {
                if (null != NotAvailableHintGo)
                {
                    NotAvailableHintGo.SetActive(true);
                }

                if (null != NotAvailableHintText)
                {
                    // A poster title takes priority; otherwise the first entry's video tag adds a
                    // label line above the localized hint.
                    if(null != this.posterUiHelper)
                    {
                        NotAvailableHintText.text = this.posterUiHelper.PosterTitle + "\n" + LanguageManager.Instance.GetTextValue(notAvailableHintL10nKey);
                    }
                    else
                    {
                        AltatroSuperAppPortalModel tempFirstData = null;
                        if (data.Count > 0)
                        {
                            tempFirstData = this.data[0];
                        }

                        if (null != tempFirstData && tempFirstData.OpenByUi == "TellemexVideoBtn")
                        {
                            NotAvailableHintText.text = LanguageManager.Instance.GetTextValue("STRING_Altatro_HintText_TellemexVideo") + "\n" + LanguageManager.Instance.GetTextValue(notAvailableHintL10nKey);
                        }
                        else
                        {
                            NotAvailableHintText.text = LanguageManager.Instance.GetTextValue(notAvailableHintL10nKey);
                        }
                    }                    
                }
            }

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetupNotAvailableHint][Leave]");
        }

        /// <summary>
        /// Parses the org type reply and either starts the account check, refuses guests, or opens
        /// the portal.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeComplete(string inStr)
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeComplete][Enter]");

            OrgMeetingAndTypeModel tempMeetingData = null;
            try
            {
                // JsonUtility throws on malformed text; the catch leaves the model null, which is
                // then handled like a non-container type.
                tempMeetingData = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
            }
            catch (Exception ex)
            {
                Debug.LogError("[AltatroForBusinessDevice][OnRetrieveOrgMeetingTypeComplete] Exception : " + ex.Message + ", raw string : " + inStr);
            }

            bool tempNeedCheckAccount = false;
            if (null == tempMeetingData)
            {
                Debug.LogError("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeComplete] tempMeetingData is null");
            }
            else
            {
                Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeComplete] tempMeetingData.orgMeetingType : " + tempMeetingData.orgMeetingType);
                // Only these two types need an account check; a null model or any other type goes
                // on to the guest check below.
                if (tempMeetingData.orgMeetingType == "container" || tempMeetingData.orgMeetingType == "persistent")
                {
                    tempNeedCheckAccount = true;
                }
            }

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeComplete] tempNeedCheckAccount : " + tempNeedCheckAccount);

            if (tempNeedCheckAccount)
            {
                // Kept for the validation callback, which reads its type in the invalid branch.
                cachedNextOrgMeetingData = tempMeetingData;
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(
                    tempMeetingData.roomToken,
                    OnRetrieveUserValidationInOrgMeetingComplete,
                    OnRetrieveUserValidationInOrgMeetingFailed
                );
            }
            else
            {
                Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeComplete] User IsGuest : " + VRMeetingDataManager.instance.UsersData.Me.IsGuest);

                if (VRMeetingDataManager.instance.UsersData.Me.IsGuest)
                {
                    VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
                }
                else
                {
                    this.CreatePortal();
                }
            }

            // Cleared on every path, after the follow-up request has been started when one is
            // needed.
            isRetrievingOrgMeetingType = false;
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeComplete][Leave]");
        }

        /// <summary>
        /// A failed type request still opens the portal, with no guest or account check.
        /// </summary>
        private void OnRetrieveOrgMeetingTypeFailed(string inErr)
        {
            isRetrievingOrgMeetingType = false;
            Debug.LogError("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveOrgMeetingTypeFailed] Err : " + inErr);
            this.CreatePortal();
        }

        /// <summary>
        /// A valid account opens the portal; an invalid one either sends the user home or shows the
        /// notification.
        /// </summary>
        private void OnRetrieveUserValidationInOrgMeetingComplete(bool inValid)
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveUserValidationInOrgMeetingComplete][Enter] inValid : " + inValid);
            if (inValid)
            {
                this.CreatePortal();
            }
            else
            {
                Debug.LogError("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveUserValidationInOrgMeetingComplete] This account is not valid");
                // The current user account is not valid in the target org meeting space
                if (null != cachedNextOrgMeetingData && cachedNextOrgMeetingData.orgMeetingType == ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER && VRMeetingDataManager.instance.UsersData.Me.IsGuest && ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
                {
                    Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveUserValidationInOrgMeetingComplete] Bring user back to his personal office");
                    cachedNextOrgMeetingData = null;
                    DialogUtils.OpenLeaveSessionDialogueWithCb(() =>
                    {
                        VRMeetingErrorHandlingManager.instance.GoSelfPersonalOffice();
                    });
                }
                else
                {
                    //err handling
                    VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
                }
            }

            // Cleared after either outcome so clicks are accepted again.
            isRetrievingUserValidationInOrgMeeting = false;

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveUserValidationInOrgMeetingComplete][Leave]");
        }

        private void OnRetrieveUserValidationInOrgMeetingFailed(string inErr)
        {
            Debug.LogError("[AltatroOpenSuperAppPortalUiHelper][OnRetrieveUserValidationInOrgMeetingFailed] Err : " + inErr);

            // A failed validation request is treated as access denied.
            VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
            isRetrievingUserValidationInOrgMeeting = false;
        }

        /// <summary>
        /// Returns at once; CreatePortalDelayed runs when the timer fires after DelayTime seconds.
        /// </summary>
        private void CreatePortal()
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][CreatePortal][Enter]");
            
            Observable.Timer(TimeSpan.FromSeconds(DelayTime)).Subscribe(_ => 
            {
                this.CreatePortalDelayed(); 
            });

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][CreatePortal][Leave]");
        }

        /// <summary>
        /// Opens with the first entry; an empty list means no access and only shows the
        /// notification.
        /// </summary>
        private void CreatePortalDelayed()
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][CreatePortalDelayed][Enter]");
            AltatroSuperAppPortalModel tempFirstData = null;
            if (data.Count > 0)
            {
                tempFirstData = this.data[0];
            }

            if (tempFirstData == null)
            {
                Debug.LogError("[AltatroOpenSuperAppPortalUiHelper][CreatePortalDelayed] tempFirstData is null, it means user cannot access this door");
                VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
                return;
            }

            // However, it is normal that the texture is null in business for now
            if (null != tempFirstData && null == tempFirstData.PortalTexture && null != this.posterUiHelper)
            {
                Debug.Log("[AltatroOpenSuperAppPortalUiHelper][CreatePortalDelayed] PortalTexture is null, use the texture on the poster");
                // The poster texture is written into the stored entry, so later opens reuse it
                // without asking the poster again.
                tempFirstData.PortalTexture = this.posterUiHelper.GetDownloadedPosterTexture();
            }

            // Raised before the transit request below, so listeners see the portal opened first.
            EventBus.TriggerEvent<AltatroOpenSuperAppPortalEvent>(new AltatroOpenSuperAppPortalEvent(tempFirstData, this.telemetryIndex, null));

            if (this.transitToOtherRoomDirectly)
            {
                Debug.Log("[AltatroOpenSuperAppPortalUiHelper][CreatePortalDelayed] transitToOtherRoomDirectly : " + transitToOtherRoomDirectly);
                EventBus.TriggerEvent<AltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent>(new AltatroAskCurrentSuperAppPortalTransitToOtherRoomEvent());
            }

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][CreatePortalDelayed][Leave]");
        }

        /// <summary>
        /// First entry or null; no copy is made, so changes by the caller affect the stored entry.
        /// </summary>
        public AltatroSuperAppPortalModel GetData()
        {
            AltatroSuperAppPortalModel tempFirstData = null;
            if (data.Count > 0)
            {
                tempFirstData = this.data[0];
            }

            return tempFirstData;
        }

        /// <summary>
        /// Forwards to the interact button, found lazily on this object; nothing happens when there
        /// is none.
        /// </summary>
        public void SetEnable(bool inEnable)
        {
            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetEnable][Enter]");

            if (null == interactBtn)
            {
                interactBtn = gameObject.GetComponent<InteractButton>();
            }

            if (null != interactBtn)
            {
                interactBtn.SetBtnEnable(inEnable);
            }

            Debug.Log("[AltatroOpenSuperAppPortalUiHelper][SetEnable][Leave]");
        }

        /// <summary>
        /// True for a null list, an empty list, or a list whose entries are all null or report
        /// empty through their own check.
        /// </summary>
        private bool IsDataEmpty()
        {
            if(null == this.data)
            {
                return true;
            }

            for(int i = 0; i < this.data.Count; i++)
            {
                if(null != this.data[i] && !this.data[i].IsDataEmpty())
                {
                    return false;
                }
            }

            return true;
        }        

        /// <summary>
        /// The prefix test runs on a lowercase copy of the Uri; on a match the out value is the Uri
        /// with the prefix text removed, and otherwise it is empty.
        /// </summary>
        private bool CheckIfUriAltatroWorld(string inUri, out string outWorldId)
        {

            if (inUri.ToLower().StartsWith(altatroWorldPrefix))
            {
                outWorldId = inUri.Replace(altatroWorldPrefix, "");
                return true;
            }

            if (inUri.ToLower().StartsWith(altatroWorldStgPrefix))
            {
                outWorldId = inUri.Replace(altatroWorldStgPrefix, "");
                return true;
            }

            outWorldId = "";
            return false;

        }
        #endregion        


        #region Private members
        /// <summary>
        /// Starts openable; Awake, SetupData and outside callers change it through CanOpenPortal.
        /// </summary>
        protected bool canOpenPortal = true;
        #endregion
    }
}
