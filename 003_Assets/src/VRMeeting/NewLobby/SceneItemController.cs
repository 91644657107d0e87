using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SmartLocalization;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// One scene card of the personal space selection: picture, title, lock icon; reports its index when pressed.
    /// </summary>
    public class SceneItemController : MonoBehaviour
    {
        [SerializeField] private InteractButton sceneBtn = default;
        [SerializeField] private Image sceneImage = default;
        [SerializeField] private TMP_Text sceneTitleText = default;
        [SerializeField] private GameObject lockIcon = default;

        private int index;
        private string customSceneKey;
        private string customSceneTitleKey;
        private Action<int> onPressedCallback;

        /// <summary>
        /// The listener is added in Awake and removed in OnDestroy, so a destroyed card is not left
        /// subscribed to its button.
        /// </summary>
        private void Awake()
        {
            if (sceneBtn != null)
            {
                sceneBtn.pressedEvent.AddListener(OnPressed);
            }
        }

        private void OnDestroy()
        {
            if (sceneBtn != null)
            {
                sceneBtn.pressedEvent.RemoveListener(OnPressed);
            }
        }

        public void SetIndex(int inIndex)
        {
            index = inIndex;
        }

        public void SetCustomSceneKey(string inKey)
        {
            customSceneKey = inKey;
        }

        public string GetCustomSceneKey()
        {
            return customSceneKey;
        }

        public void SetCustomSceneTitle(string localizationKey)
        {
            // The key is kept even when no title text is bound, so GetCustomSceneTitleKey still
            // returns it.
            customSceneTitleKey = localizationKey;
            if (sceneTitleText != null)
            {
                string title = LanguageManager.Instance.GetTextValue(localizationKey);
                // When the lookup gives null or empty, the key itself is shown, so an untranslated
                // card is never blank.
                sceneTitleText.text = string.IsNullOrEmpty(title) ? localizationKey : title;
            }
        }

        public string GetCustomSceneTitleKey()
        {
            return customSceneTitleKey;
        }

        public void SetSceneTex(Sprite sceneSprite)
        {
            if (sceneImage != null)
            {
                sceneImage.sprite = sceneSprite;
            }
        }

        public void SetLockIcon(bool isLock)
        {
            if (lockIcon != null)
            {
                lockIcon.SetActive(isLock);
            }
        }

        public void SetBtnEnable(bool isEnable)
        {
            if (sceneBtn != null)
            {
                sceneBtn.SetBtnEnable(isEnable);
            }
        }

        public void SetIconForcePressed(bool isPressed)
        {
            if (sceneBtn != null)
            {
                sceneBtn.ForceBtnStateToPressed(isPressed);
            }
        }

        public void SetPressedCallback(Action<int> callback)
        {
            // This replaces any earlier callback, so only one receiver is ever told about a press.
            onPressedCallback = callback;
        }

        private void OnPressed()
        {
            // Reports the index from SetIndex, or 0 if it was never set. Nothing happens when no
            // callback has been given.
            onPressedCallback?.Invoke(index);
        }
    }
}
