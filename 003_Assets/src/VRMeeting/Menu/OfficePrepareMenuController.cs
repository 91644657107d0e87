using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The menu shown before entering someone's personal office: whose office it is, and the buttons to ask the owner
    /// to let the user in or to go back to the lobby.
    /// </summary>
    public class OfficePrepareMenuController : MenuController
    {
        /// <summary>
        /// Any of these references may be left unassigned in the Inspector; each setter then does
        /// nothing instead of throwing.
        /// </summary>
        [SerializeField] private TMP_Text ownerNameText = null;
        [SerializeField] private TMP_Text descriptionText = null;
        [SerializeField] private Button requestButton = null;
        [SerializeField] private Button cancelButton = null;
        [SerializeField] private CanvasGroup canvasGroup = null;
        [SerializeField] private TMP_Text ownerStatusText = null;
        [SerializeField] private TMP_Text errorText = null;
        [SerializeField] private GameObject loadingIcon = null;

        /// <summary>
        /// Assigned by the code that opens this menu; a click while unassigned is ignored.
        /// </summary>
        public Action OnRequestButtonClickedCallback;
        public Action OnCancelButtonClickedCallback;

        /// <summary>
        /// Listeners are added once here; both only forward to the assignable callbacks below.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (null != requestButton)
            {
                requestButton.onClick.AddListener(OnRequestButtonClicked);
            }
            if (null != cancelButton)
            {
                cancelButton.onClick.AddListener(OnCancelButtonClicked);
            }
        }

        // Shows the office that is being joined and enables the buttons.
        public void Init()
        {
            // Without a data manager, session data or current room, the name and description are
            // shown empty.
            VRMeeting.Session.FileRoomData fileRoomData = null;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.SessionData)
            {
                fileRoomData = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;
            }

            if (null != ownerNameText)
            {
                ownerNameText.text = null != fileRoomData ? fileRoomData.ownerName : string.Empty;
            }
            if (null != descriptionText)
            {
                descriptionText.text = null != fileRoomData ? fileRoomData.description : string.Empty;
            }
            // Init puts the menu back in its usable state, so buttons disabled or a faded canvas
            // from earlier use do not carry over.
            SetRequestButtonEnabled(true);
            SetCancelButtonEnabled(true);
            SetCanvasGroupAlpha(1f);
        }

        public void SetRequestButtonEnabled(bool enabled)
        {
            if (null != requestButton)
            {
                requestButton.interactable = enabled;
            }
        }

        public void SetCancelButtonEnabled(bool enabled)
        {
            if (null != cancelButton)
            {
                cancelButton.interactable = enabled;
            }
        }

        public void SetCanvasGroupAlpha(float alpha)
        {
            if (null != canvasGroup)
            {
                canvasGroup.alpha = alpha;
            }
        }

        // Shows whether the office owner is online, busy or away.
        public void SetOwnerStatus(VRMeeting.AgoraRtm.OwnerStatus status)
        {
            if (null != ownerStatusText)
            {
                // The enum name is shown as it is.
                ownerStatusText.text = status.ToString();
            }
        }

        public void SetErrorText(string text)
        {
            if (null != errorText)
            {
                errorText.text = text ?? string.Empty;
                // A null or empty text hides the label, so SetErrorText(null) clears the error.
                errorText.gameObject.SetActive(!string.IsNullOrEmpty(text));
            }
        }

        public void SetLoadingIconActive(bool active)
        {
            if (null != loadingIcon)
            {
                loadingIcon.SetActive(active);
            }
        }

        public void OnRequestButtonClicked()
        {
            OnRequestButtonClickedCallback?.Invoke();
        }

        public void OnCancelButtonClicked()
        {
            OnCancelButtonClickedCallback?.Invoke();
        }
    }
}
