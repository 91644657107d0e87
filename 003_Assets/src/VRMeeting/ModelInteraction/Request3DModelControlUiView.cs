/*
 * Displays a control request: the requester's avatar and name, a localized prompt, and accept and
 * reject buttons whose enabled state the controller sets. While enabled, it listens for settings
 * changes and localizes its texts again when the language changes. OnEnable and OnDisable pair the
 * subscription, so a hidden window receives no events. The avatar loads asynchronously, and a
 * default icon stays visible until a load succeeds.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Users;

namespace VRMeeting.ModelInteraction
{
    public class Request3DModelControlUiView : MonoBehaviour
    {
        [SerializeField]
        InteractButton acceptBtn;

        [SerializeField]
        InteractButton cancelBtn;

        [SerializeField]
        private TextMeshPro requesterName;

        [SerializeField]
        SpriteRenderer avatarIcon;

        [SerializeField]
        GameObject avatarIconGo;

        [SerializeField]
        GameObject defaultAvatarIconGo;

        [SerializeField]
        TextMeshPro someoneRequestControlText;

        [SerializeField]
        TextMeshPro acceptBtnText;

        [SerializeField]
        TextMeshPro cancelBtnText;

        /// <summary>
        /// Texts are set on every enable, so a language change made while the window was hidden is
        /// picked up when it next opens.
        /// </summary>
        private void OnEnable()
        {
            SetupL10nHintTexts();

            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// Removes the handler added in OnEnable, so repeated show and hide cycles do not stack
        /// subscriptions.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        public void LoadAndShowAvatarIcon(User inUser)
        {
            Debug.Log("[Request3DModelControlUiView][LoadAndShowAvatarIcon][Enter]");

            if (inUser != null)
            {
                Debug.Log("[Request3DModelControlUiView][LoadAndShowAvatarIcon] Try to load icon for user : " + SyncStringUtils.GetHideString(inUser.Profile.Name));
                // The default icon is shown while loading, so the previous requester's avatar is
                // hidden until the new one arrives.
                avatarIconGo.SetActive(false);
                defaultAvatarIconGo.SetActive(true);

                // The result comes back through the success or failure handler below.
                VRMeetingAvatarSnapshotManager.instance.LoadAvatarSnapshot(inUser, OnLoadedAvatarSucceed, OnLoadedAvatarFailed);
            }
            else
            {
                Debug.LogError("[Request3DModelControlUiView][LoadAndShowAvatarIcon] inUser is null");
            }

            Debug.Log("[Request3DModelControlUiView][LoadAndShowAvatarIcon][Leave]");
        }

        private void OnLoadedAvatarSucceed(Texture2D inTexture, int inGenderIdx, bool inIsDefaultAvatar)
        {
            Debug.Log("[Request3DModelControlUiView][OnLoadedAvatarSucceed]");

            // The texture is written into the icon's material before the icon is made visible.
            VRMeetingAvatarSnapshotManager.SetupAvatarTexture(inTexture, avatarIcon.material, inGenderIdx, inIsDefaultAvatar);

            avatarIconGo.SetActive(true);
            defaultAvatarIconGo.SetActive(false);

        }

        /// <summary>
        /// Failure leaves the default icon showing.
        /// </summary>
        private void OnLoadedAvatarFailed(string inErrMsg)
        {
            Debug.LogError("[Request3DModelControlUiView][OnLoadedAvatarFailed] Err : " + inErrMsg);

            avatarIconGo.SetActive(false);
            defaultAvatarIconGo.SetActive(true);
        }

        public void SetUserName(string inName)
        {
            Debug.Log("[Request3DModelControlUiView][SetUserName] inName : " + inName);
            requesterName.text = inName;
        }

        public void SetAcceptBtnEnable(bool inEnable)
        {
            Debug.Log("[Request3DModelControlUiView][SetAcceptBtnEnable] inEnable : " + inEnable);
            // An unassigned button reference is skipped instead of throwing.
            if (null != acceptBtn)
            {
                acceptBtn.SetBtnEnable(inEnable);
            }
        }

        public void SetCancelBtnEnable(bool inEnable)
        {
            Debug.Log("[Request3DModelControlUiView][SetCancelBtnEnable] inEnable : " + inEnable);
            if (null != cancelBtn)
            {
                cancelBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Only a language change needs work here; other settings are ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null == inEvent)
            {
                return;
            }

            if (SettingsItemId.Language == inEvent.settingItemId)
            {
                SetupL10nHintTexts();
            }
        }

        /// <summary>
        /// Each label is optional; any left unassigned is skipped.
        /// </summary>
        private void SetupL10nHintTexts()
        {
            if (null != someoneRequestControlText)
            {
                someoneRequestControlText.text = LanguageManager.Instance.GetTextValue("STRING_3dModel_AcceptRejectPermissionWindow_SomeOneRequestMsg");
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
