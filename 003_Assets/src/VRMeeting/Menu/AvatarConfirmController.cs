using System;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The menu in front of the mirror after the avatar setup: continue, calibrate again, edit the height,
    /// or click the portrait to edit the avatar.
    /// </summary>
    public class AvatarConfirmController : MenuController
    {
        [SerializeField] private Button continueButton = null;
        [SerializeField] private Button recalibrateButton = null;
        [SerializeField] private Button editHeightButton = null;
        [SerializeField] private Button portraitButton = null;
        [SerializeField] private RawImage avatarIcon = null;
        [SerializeField] private Texture2D defaultMaleIcon = null;
        [SerializeField] private Texture2D defaultFemaleIcon = null;

        public event Action OnContinueCallback;
        public event Action OnRecalibrateCallback;
        public event Action OnEditHeightInfoClickCallback;
        public event Action OnPortraitClickedCallback;

        /// <summary>
        /// Listeners are added once here. An unset button is skipped, but its public handler can
        /// still be called directly.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            AddListener(continueButton, OnContinueClicked);
            AddListener(recalibrateButton, OnRecalibrateClicked);
            AddListener(editHeightButton, OnEditHeightClicked);
            AddListener(portraitButton, OnPortraitClicked);
        }

        // The height can be edited by hand only on the devices that support it.
        public void SetEditHeightButtonActive(bool active)
        {
            if (null != editHeightButton)
            {
                editHeightButton.gameObject.SetActive(active);
            }
        }

        public void SetAvatarIcon(Texture2D avatarSnapshot, bool isMale)
        {
            if (null != avatarIcon)
            {
                // A missing snapshot falls back to the default icon for the given gender. If that
                // icon is unset too, the texture is cleared.
                avatarIcon.texture = null != avatarSnapshot ? avatarSnapshot : (isMale ? defaultMaleIcon : defaultFemaleIcon);
            }
        }

        public void OnContinueClicked()
        {
            // Events with no subscriber are null, so a click does nothing until a listener is
            // attached.
            OnContinueCallback?.Invoke();
        }

        public void OnRecalibrateClicked()
        {
            OnRecalibrateCallback?.Invoke();
        }

        public void OnEditHeightClicked()
        {
            OnEditHeightInfoClickCallback?.Invoke();
        }

        public void OnPortraitClicked()
        {
            OnPortraitClickedCallback?.Invoke();
        }

        private static void AddListener(Button button, UnityEngine.Events.UnityAction action)
        {
            if (null != button)
            {
                button.onClick.AddListener(action);
            }
        }
    }
}
