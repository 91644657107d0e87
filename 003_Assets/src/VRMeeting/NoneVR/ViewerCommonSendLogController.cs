/*
 * Wraps the send-log screen. It shows, hides and reports the screen through uiRoot, points the
 * canvas at a given camera, and keeps the view's text in the current language. The back action of
 * the held SendLogCanvasController is routed through this class to the public backCallback, which
 * the owner sets.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.NoneVR.UICanvas;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonSendLogController : MonoBehaviour
    {
        [SerializeField] private ViewerCommonSendLogView sendLogView;
        [SerializeField] private GameObject uiRoot;
        [SerializeField] private Canvas uiCanvas;

        /// <summary>
        /// Existing send-log canvas controller whose back action is redirected to this class in
        /// Awake.
        /// </summary>
        [SerializeField] private SendLogCanvasController oldSendLogController;

        public Action backCallback;

        /// <summary>
        /// Awake runs once, before the first enable, so the redirect is in place for the object's
        /// whole lifetime.
        /// </summary>
        private void Awake()
        {
            if (oldSendLogController != null)
            {
                oldSendLogController.backCallback = OnBackBtnClick;
            }
        }

        private void OnEnable()
        {
            // Refreshed on every enable because the listener is removed while the object is
            // disabled, and a language change in that time would be missed.
            ChangeChatViewLanguage();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void ChangeChatViewLanguage()
        {
            sendLogView.ChangeLanguage();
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

        /// <summary>
        /// Uses activeSelf, so the result ignores inactive parents; returns false when uiRoot is
        /// unassigned.
        /// </summary>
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
            Debug.Log($"[{nameof(ViewerCommonSendLogController)}::{nameof(OnBackBtnClick)}]");

            // Does nothing when the owner has not set backCallback.
            backCallback?.Invoke();
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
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
