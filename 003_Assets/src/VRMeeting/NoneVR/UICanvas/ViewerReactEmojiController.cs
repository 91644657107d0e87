using System;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Emoji;

namespace VRMeeting.NoneVR.UICanvas
{
    // The react panel of the viewer's control bar: one button for each emoji; the host can lock it.
    public class ViewerReactEmojiController : MonoBehaviour
    {
        [Serializable]
        public class EmojiButtonItem
        {
            public EmojiType emojiType = EmojiType.None;
            public Button button = null;
        }

        [SerializeField] private EmojiButtonItem[] emojiButtons = new EmojiButtonItem[0];
        [SerializeField] private GameObject lockIcon = null;

        public Action<EmojiType> emojiClickCallback = null;
        public Action<EmojiType, bool> emojiPointerDownUpCallback = null;
        public Action<bool> panelVisibleCallback = null;

        private int hoveringItemCount = 0;
        private bool isLocked = false;

        public bool IsItemHovering => hoveringItemCount > 0;
        public bool IsLocked => isLocked;

        private void Awake()
        {
            foreach (EmojiButtonItem item in emojiButtons)
            {
                if (item != null && item.button != null)
                {
                    // The type is read once in Awake, so later edits to the item's emojiType don't
                    // change what the button sends.
                    EmojiType type = item.emojiType;
                    item.button.onClick.AddListener(() => OnEmojiButtonClick(type));
                }
            }
            // Applies the initial lock state to the buttons and icon before any click can arrive.
            UpdateLockState();
        }

        private void OnEnable()
        {
            panelVisibleCallback?.Invoke(true);
        }

        private void OnDisable()
        {
            // Reset on hide so IsItemHovering starts false when the panel is next shown.
            hoveringItemCount = 0;
            panelVisibleCallback?.Invoke(false);
        }

        public void OnEmojiButtonClick(EmojiType type)
        {
            if (isLocked)
            {
                return;
            }
            emojiClickCallback?.Invoke(type);
        }

        // Called by the buttons' event triggers, with the emoji's index in EmojiType.
        public void OnEmojiButtonPointerDown(int type)
        {
            // A locked panel reports no press.
            if (!isLocked)
            {
                emojiPointerDownUpCallback?.Invoke((EmojiType)type, true);
            }
        }

        /// <summary>
        /// The release is reported even while locked, so a press made before the lock still gets
        /// its matching up.
        /// </summary>
        public void OnEmojiButtonPointerUp(int type)
        {
            emojiPointerDownUpCallback?.Invoke((EmojiType)type, false);
        }

        public void OnItemHoverEnter()
        {
            hoveringItemCount++;
        }

        public void OnItemHoverExit()
        {
            // Floored at zero, so an extra exit can't leave the count negative and block later
            // enters.
            hoveringItemCount = Mathf.Max(0, hoveringItemCount - 1);
        }

        /// <summary>
        /// Locking also makes every button non-interactable, on top of the click check in
        /// OnEmojiButtonClick.
        /// </summary>
        public void OnHostControlBeRequestedToLockEmojiEvent(bool isLock)
        {
            isLocked = isLock;
            UpdateLockState();
        }

        private void UpdateLockState()
        {
            foreach (EmojiButtonItem item in emojiButtons)
            {
                if (item != null && item.button != null)
                {
                    item.button.interactable = !isLocked;
                }
            }
            if (lockIcon != null)
            {
                lockIcon.SetActive(isLocked);
            }
        }
    }
}
