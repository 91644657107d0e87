using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Emoji;
using VRMeeting.Events.Emoji;

namespace VRMeeting.Menu.Emoji
{
    /// <summary>
    /// The emoji option menu of one hand: shows the emojis to choose from, marks the selected one,
    /// and sends ChangeSelfEmojiEvent for the hand when an option is chosen.
    /// </summary>
    public class EmojiOptionMenuController : MonoBehaviour
    {
        /// <summary>
        /// One entry per emoji button, filled in the inspector. Entries that are null, or have no
        /// button or no mark, are skipped rather than failing.
        /// </summary>
        [Serializable]
        public class EmojiOption
        {
            public EmojiType emojiType;
            public Button button;
            public GameObject selectedMark;
        }

        [SerializeField] private List<EmojiOption> options = new List<EmojiOption>();

        private Hand currentHand = Hand.RIGHT;
        private EmojiType selectedEmoji = EmojiType.None;

        public Hand CurrentHand { get { return currentHand; } }
        public EmojiType SelectedEmoji { get { return selectedEmoji; } }

        private void Awake()
        {
            foreach (EmojiOption option in options)
            {
                if (option != null && option.button != null)
                {
                    // The type is copied into a local before the lambda so each listener keeps the
                    // type of its own option.
                    EmojiType emojiType = option.emojiType;
                    option.button.onClick.AddListener(() => OnEmojiOptionClicked(emojiType));
                }
            }
        }

        /// <summary>
        /// Only events sent after this call use the new hand. The current selection mark is left as
        /// it is.
        /// </summary>
        public void SetCurrentHand(Hand handId)
        {
            currentHand = handId;
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// At most one mark is shown, the one whose type matches. A type with no option, such as
        /// None, hides every mark.
        /// </summary>
        public void SetSelectedEmoji(EmojiType emojiType)
        {
            selectedEmoji = emojiType;
            foreach (EmojiOption option in options)
            {
                if (option != null && option.selectedMark != null)
                {
                    option.selectedMark.SetActive(option.emojiType == emojiType);
                }
            }
        }

        /// <summary>
        /// The mark is updated before the event is sent, so the menu already shows the choice when
        /// listeners run.
        /// </summary>
        public void OnEmojiOptionClicked(EmojiType emojiType)
        {
            Debug.Log($"[EmojiOptionMenuController][OnEmojiOptionClicked] emoji: {emojiType}, hand: {currentHand}");
            SetSelectedEmoji(emojiType);
            EventBus.TriggerEvent(new ChangeSelfEmojiEvent(emojiType, currentHand));
        }
    }
}
