/*
 * Shows the avatar-select UI and keeps its text in step with the language setting. Each enable
 * refreshes the view's language and starts listening for settings changes, and each disable stops
 * listening. At Awake it hooks the older custom-avatar controller's back button so that pressing
 * it fires selectAvatarCallback. Visibility is simply the active state of uiRoot.
 */
using System;
using UnityEngine;
using VRMeeting.Extensions;
using VRMeeting.Language.PDS;
using VRMeeting.NoneVR.UICanvas;
using VRMeeting.Events.PDS;
using CommonComponent;
using UniRx;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonAvatarSelectController : MonoBehaviour
    {
        [SerializeField] ViewerCommonAvatarSelectView avatarSelectView;
        [SerializeField] GameObject uiRoot;
        [SerializeField] Canvas uiCanvas;
        [SerializeField] WaitLoginStateCanvasCustomAvatarController oldAvatarSelectController;

        public Action selectAvatarCallback;

        #region unity callback
        void Awake()
        {
            if (oldAvatarSelectController != null)
            {
                // Assignment replaces any back callback already set there, and it happens once at
                // Awake, so a controller assigned later is not hooked.
                oldAvatarSelectController.backCallback = OnCustomAvatarBackBtnClick;
            }
        }
        void OnEnable()
        {
            // Refreshing on enable catches language changes made while disabled, because listening
            // stops in OnDisable.
            ChangeChatViewLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        #endregion

        void ChangeChatViewLanguage()
        {
            avatarSelectView.ChangeLanguage();
        }

        public void SetCanvasRenderCamera(Camera theCamera)
        {
            if (uiCanvas != null)
                uiCanvas.worldCamera = theCamera;
        }
        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }
        public bool IsUiVisible()
        {
            // With no root assigned the UI reports hidden instead of throwing.
            if (uiRoot != null)
                return uiRoot.activeSelf;

            return false;
        }

        void OnCustomAvatarBackBtnClick()
        {
            Debug.Log("[ViewerCommonAvatarSelectController::OnCustomAvatarBackBtnClick]");
            // With no listener assigned, the back press only logs.
            selectAvatarCallback?.Invoke();
        }
        void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Changes to any other settings item are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeChatViewLanguage();
            }
        }
        void SetGameObjectActive(GameObject obj, bool value)
        {
            // A null object is ignored, and SetActive is skipped when the state already matches.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
