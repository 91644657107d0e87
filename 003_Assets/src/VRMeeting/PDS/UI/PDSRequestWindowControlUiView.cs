/*
 * Shows a request-for-control prompt with the requester's name, an avatar icon, and accept and
 * reject buttons whose labels are localized. Callers set the name, the button states and the user
 * whose avatar should be loaded. The avatar is requested from VRMeetingAvatarSnapshotManager,
 * which reports back through the success or failure handler here. While loading and after a
 * failure the default icon is shown, and only the success handler switches to the avatar icon. The
 * labels are filled on enable and again on each language settings change received while enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Users;
using CommonComponent;
using VRMeeting.Common;
using VRMeeting.Events.PDS;
using VRMeeting.PDS;
using SmartLocalization;
using VRMeeting.PDS.UI.ContentWindow;
namespace VRMeeting.PDS.UI{
    public class PDSRequestWindowControlUiView : MonoBehaviour
    {
        [SerializeField] private InteractButton acceptBtn;
        [SerializeField] private InteractButton cancelBtn;
        [SerializeField] private TextMeshPro requesterName;
        [SerializeField] private SpriteRenderer avatarIcon;
        /// <summary>
        /// avatarIconGo and defaultAvatarIconGo are switched as a pair: each step below activates
        /// one and deactivates the other.
        /// </summary>
        [SerializeField] private GameObject avatarIconGo;
        [SerializeField] private GameObject defaultAvatarIconGo;

        [SerializeField] private TextMeshPro someoneRequestControlText;

        [SerializeField] private TextMeshPro acceptBtnText;

        [SerializeField] private TextMeshPro cancelBtnText;

        private void OnEnable()
        {
            SetupL10nHintTexts();

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }
        

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        public void LoadAndShowAvatarIcon(global::VRMeeting.Users.User inUser)
        {
            Debug.Log($"[PDSRequestWindowControlUiView][LoadAndShowAvatarIcon][Enter]");

            if (null != inUser)
            {
                Debug.Log($"[PDSRequestWindowControlUiView][LoadAndShowAvatarIcon] Try to load icon for user : {SyncStringUtils.GetHideString(inUser.Profile.Name,1)}");

                // The default icon is shown first, so an avatar from an earlier request is not
                // left visible while the new snapshot loads.
                avatarIconGo.SetActive(false);
                defaultAvatarIconGo.SetActive(true);

                // The result may arrive later through OnLoadedAvatarSucceed or
                // OnLoadedAvatarFailed; until then the default icon stays up.
                VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(inUser,OnLoadedAvatarSucceed,OnLoadedAvatarFailed);                
            }
            else
            {
                Debug.LogError($"[PDSRequestWindowControlUiView][LoadAndShowAvatarIcon] inUser is null");
            }

            Debug.Log($"[PDSRequestWindowControlUiView][LoadAndShowAvatarIcon][Leave]");
        }

        private void OnLoadedAvatarSucceed(Texture2D inTexture, int inGenderIdx, bool inIsDefaultAvatar)
        {
            Debug.Log($"[PDSRequestWindowControlUiView][OnLoadedAvatarSucceed]");

            // A null texture is only logged here. SetupAvatarTexture still receives it together
            // with the gender index and default-avatar flag, and the avatar icon is shown either
            // way.
            if (null != inTexture)
            {
                Debug.Log($"[PDSRequestWindowControlUiView][OnLoadedAvatarSucceed] Texture width : {inTexture.width}, height : {inTexture.height}");
            }
            else
            {
                Debug.LogError($"[PDSRequestWindowControlUiView][OnLoadedAvatarSucceed] Texture is null");
            }

            // The texture goes onto the avatar icon's material rather than into the sprite, along
            // with the gender index and default-avatar flag from the loader.
            VRMeetingAvatarSnapshotManager.SetupAvatarTexture(inTexture, avatarIcon.material, inGenderIdx,inIsDefaultAvatar);

            avatarIconGo.SetActive(true);
            defaultAvatarIconGo.SetActive(false);
        }

        private void OnLoadedAvatarFailed(string inErrMsg)
        {
            Debug.LogError($"[PDSRequestWindowControlUiView][OnLoadedAvatarFailed] Err : {inErrMsg}");

            avatarIconGo.SetActive(false);
            defaultAvatarIconGo.SetActive(true);
        }

        public void SetUserName(string inName)
        {
            Debug.Log($"[PDSRequestWindowControlUiView][SetUserName] inName : {inName}");
            requesterName.text = inName;
        }

        /// <summary>
        /// Both button setters skip the call when the button reference is not assigned in the
        /// inspector.
        /// </summary>
        public void SetAcceptBtnEnable(bool inEnable)
        {
            Debug.Log($"[PDSRequestWindowControlUiView][SetAcceptBtnEnable] inEnable : {inEnable}");
            if (null != acceptBtn) acceptBtn.SetBtnEnable(inEnable);
        }

        public void SetCancelBtnEnable(bool inEnable)
        {
            Debug.Log($"[PDSRequestWindowControlUiView][SetCancelBtnEnable] inEnable : {inEnable}");
            if (null != cancelBtn) cancelBtn.SetBtnEnable(inEnable);
        }

        #region PDSSettingsChangedEvent
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null != inEvent)
            {
                if (inEvent.settingItemId == SettingsItemId.Language)
                {
                    SetupL10nHintTexts();
                }
            }
        }
        #endregion

        /// <summary>
        /// Fills the three labels from fixed localization keys and skips any label left unassigned.
        /// Calling it again overwrites them with the current language's text.
        /// </summary>
        private void SetupL10nHintTexts()
        {
            if (null != someoneRequestControlText)
            {
                someoneRequestControlText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_AcceptRejectPermissionWindow_SomeOneRequestMsg");
            }
            if (null != acceptBtnText)
            {
                acceptBtnText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_AcceptRejectPermissionWindow_AcceptBtnText");
            }
            if (null != cancelBtnText)
            {
                cancelBtnText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_AcceptRejectPermissionWindow_RejectBtnText");
            }
        }  
        
    }
}
