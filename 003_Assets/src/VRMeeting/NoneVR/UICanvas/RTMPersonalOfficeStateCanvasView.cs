/*
 * Drives a personal-office panel. It shows the owner's name, office ID and guest code, a presence
 * status, a request-to-enter button, a loading indicator, an error line and an avatar image.
 * Callers push state in through the public setters. OnLanguageChange rewrites the static labels
 * from localization keys and can run again whenever the language switches. Each setter null-checks
 * the component it writes to, so unassigned references are skipped. SetupAvatarTexture also logs
 * an error when its image is missing.
 */
using UnityEngine;
using TMPro;
using SmartLocalization;
using UnityEngine.UI;
using VRMeeting.Users;
using System;

namespace VRMeeting.NoneVR.UICanvas
{
    public class RTMPersonalOfficeStateCanvasView : VRMeeting.Menu.MenuView
    {
        [SerializeField] private TextMeshProUGUI ownerNameLabel = default;
        [SerializeField] private TextMeshProUGUI ownerNameText = default;
        [SerializeField] private TextMeshProUGUI roomIdLabel = default;
        [SerializeField] private TextMeshProUGUI roomIdText = default;
        [SerializeField] private TextMeshProUGUI passwordLabel = default;
        [SerializeField] private TextMeshProUGUI passwordText = default;
        [SerializeField] private TextMeshProUGUI backButtonLabel = default;
        [SerializeField] private TextMeshProUGUI requestButtonLabel = default;

        [SerializeField] private GameObject roomAvailableStatusObject = default;
        [SerializeField] private TextMeshProUGUI roomAvailableStatusLabel = default;
        [SerializeField] private GameObject roomBusyStatusObject = default;
        [SerializeField] private TextMeshProUGUI roomBusyStatusLabel = default;
        [SerializeField] private GameObject roomDoNotDisturbStatusObject = default;
        [SerializeField] private TextMeshProUGUI roomDoNotDisturbStatusLabel = default;
        [SerializeField] private GameObject roomOfflineStatusObject = default;
        [SerializeField] private TextMeshProUGUI roomOfflineStatusLabel = default;
        [SerializeField] private Button requestButton = default;
        [SerializeField] private GameObject loadingCircle = default;
        [SerializeField] private TextMeshProUGUI errorMsgText = default;
        [SerializeField] private TextMeshProUGUI welcomeText = default;
        [SerializeField] private TextMeshProUGUI userName = default;
        [SerializeField] private Image userImage = default;

        /// <summary>
        /// Sets only the labels; the values beside them come from SetRoomInfo. All four status
        /// labels are filled regardless of which status is currently shown, so a later
        /// SetRoomStatus call needs no re-localization.
        /// </summary>
        public void OnLanguageChange()
        {
            SetText(ownerNameLabel, LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_Owner"));
            SetText(roomIdLabel, LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OfficeID"));
            SetText(passwordLabel, LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OfficeGuestCode"));
            SetText(backButtonLabel, LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel"));
            SetText(requestButtonLabel, LanguageManager.Instance.GetTextValue("STRING_LobbyUI_PersonalSpace_Btn_RequestToEnter"));

            SetText(roomAvailableStatusLabel, LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OwnerStatus_Available"));
            SetText(roomBusyStatusLabel, LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OwnerStatus_Busy"));
            SetText(roomDoNotDisturbStatusLabel, LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OwnerStatus_DoNotDisturb"));
            SetText(roomOfflineStatusLabel, LanguageManager.Instance.GetTextValue("STRING_PersonalOffice_OwnerStatus_Offline"));
        }

        /// <summary>
        /// A null or empty owner name becomes the literal "Unknown", which is not localized. roomId
        /// and roomPassword are written as given, so null or empty values there go straight to
        /// SetText.
        /// </summary>
        public void SetRoomInfo(string ownerName, string roomId, string roomPassword)
        {
            if (String.IsNullOrEmpty(ownerName))
            {
                ownerName = "Unknown";
            }
            SetText(ownerNameText, ownerName);
            SetText(roomIdText, roomId);
            SetText(passwordText, roomPassword);
        }

        /// <summary>
        /// Each status object is active only when roomStatus equals its value, so at most one of
        /// the four is visible, and a value matching none of them hides all four. Example: Busy
        /// shows the busy object and hides the Available, DoNotDisturb and Offline objects.
        /// </summary>
        public void SetRoomStatus(PersonalOfficeRoomStatus roomStatus)
        {
            SetGameObjectActive(roomAvailableStatusObject, roomStatus == PersonalOfficeRoomStatus.Available);
            SetGameObjectActive(roomBusyStatusObject, roomStatus == PersonalOfficeRoomStatus.Busy);
            SetGameObjectActive(roomDoNotDisturbStatusObject, roomStatus == PersonalOfficeRoomStatus.DoNotDisturb);
            SetGameObjectActive(roomOfflineStatusObject, roomStatus == PersonalOfficeRoomStatus.Offline);
        }

        /// <summary>
        /// Assigns only when the value differs from the button's current interactable state; a
        /// missing button is ignored.
        /// </summary>
        public void SetRequestButtonInteractable(bool value)
        {
            if (requestButton != null && requestButton.interactable != value)
            {
                requestButton.interactable = value;
            }
        }

        public void SetLoadingCircleVisible(bool value)
        {
            SetGameObjectActive(loadingCircle, value);
        }

        public void SetUserNameText(string value)
        {
            if (userName != null)
            {
                userName.SetText(value);
            }
        }

        public void SetErrorMessage(string value)
        {
            SetText(errorMsgText, value);
        }

        /// <summary>
        /// The texture comes from the self-avatar snapshot cache, not from the user argument; the
        /// user's profile name is read only for the log lines. userImage.material is captured
        /// before the load, so whichever callback runs writes into that same material. On failure
        /// the supplied defaultAvatarIcon is applied with gender index 1 and the default flag set
        /// to true.
        /// </summary>
        public void SetupAvatarTexture(User user, Texture2D defaultAvatarIcon)
        {
            if (userImage == null)
            {
                Debug.LogError("[RTMPersonalOfficeStateCanvasView::SetupAvatarTexture] Can't find image component");
                return;
            }

            var usedMaterial = userImage.material;
            VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshotFromCache
            (
                succCallback: (texture, genderIdx, isDefaultAvatar) =>
                {
                    Debug.Log("[RTMPersonalOfficeStateCanvasView::OnLoadedAvatarSucceed] name:" + SyncStringUtils.GetHideString(user.Profile.Name, 1) + ", isDefault:" + isDefaultAvatar.ToString());
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, usedMaterial, genderIdx, isDefaultAvatar);
                },

                failedCallback: (errorMsg) =>
                {
                    Debug.LogError("[RTMPersonalOfficeStateCanvasView::OnLoadedAvatarFailed] name:" + SyncStringUtils.GetHideString(user.Profile.Name, 1) + ", msg:" + errorMsg);
                    // Gender index for the fallback icon; the success path instead uses the index
                    // reported by the cache.
                    var defaultGenderIndex = 1;
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, usedMaterial, defaultGenderIndex, true);
                }
            );
        }

        /// <summary>
        /// Skips SetActive when the object is null or already in the requested state.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        /// <summary>
        /// Protected, so subclasses may call it as well; a null component is skipped.
        /// </summary>
        protected void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
