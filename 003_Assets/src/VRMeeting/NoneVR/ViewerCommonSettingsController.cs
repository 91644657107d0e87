/*
 * Wraps the settings screen. uiRoot toggles visibility, the canvas camera can be set, and text
 * follows the Language setting. Back from the held WaitLoginStateSettingCanvasController is routed
 * to backCallback, and OnSendLogBtnClick forwards to sendLogCallback, so the owner decides what
 * each action opens.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonSettingsController : MonoBehaviour
    {
        [SerializeField] private ViewerCommonSettingsView settingsView;
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Canvas uiCanvas;

        [SerializeField] private WaitLoginStateSettingCanvasController oldSettingsController;

        /// <summary>
        /// Both callbacks are set by the owner and invoked through a null check, so a click with an
        /// unset callback only logs.
        /// </summary>
        public Action backCallback;
        public Action sendLogCallback;

        private void Awake()
        {
            if (oldSettingsController != null)
            {
                // Overwrites any backCallback the settings canvas controller already had, so its
                // back action ends in OnBackBtnClick.
                oldSettingsController.backCallback = OnBackBtnClick;
            }
        }

        private void OnEnable()
        {
            // Refreshed on enable because language changes made while the object is disabled are
            // not received.
            ChangeChatViewLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void ChangeChatViewLanguage()
        {
            settingsView.ChangeLanguage();
        }

        public void SetCanvasRenderCamera(Camera theCamera)
        {
            if (uiCanvas != null)
            {
                uiCanvas.worldCamera = theCamera;
            }
        }

        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
        }

        public bool IsUiVisible()
        {
            if (uiRoot != null)
            {
                return uiRoot.activeSelf;
            }

            return false;
        }

        private void OnBackBtnClick()
        {
            Debug.Log($"[{nameof(ViewerCommonSettingsController)}::{nameof(OnBackBtnClick)}]");

            backCallback?.Invoke();
        }

        /// <summary>
        /// Public entry for the send-log action; it only logs and forwards to sendLogCallback.
        /// </summary>
        public void OnSendLogBtnClick()
        {
            Debug.Log($"[{nameof(ViewerCommonSettingsController)}::{nameof(OnSendLogBtnClick)}]");

            sendLogCallback?.Invoke();
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only the Language item triggers a refresh.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeChatViewLanguage();
            }
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
