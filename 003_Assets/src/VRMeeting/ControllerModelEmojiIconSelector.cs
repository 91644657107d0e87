using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Emoji;

namespace VRMeeting
{
    /// <summary> Shows the icon of the chosen emoji on the controller model. </summary>
    public class ControllerModelEmojiIconSelector : MonoBehaviour
    {
        [Serializable]
        public class EmojiIcon
        {
            public EmojiType emojiType;
            public Texture2D texture;
        }

        [SerializeField] private Renderer iconRenderer = null;
        [SerializeField] private List<EmojiIcon> emojiIcons = new List<EmojiIcon>();

        public EmojiType CurrentEmojiType { get; private set; }

        /// <summary>
        /// CurrentEmojiType is set before any check, so it tracks the request even when there is no
        /// renderer. The first matching entry wins; with no match, the previous texture stays on
        /// the icon.
        /// </summary>
        public void SetEmojiTexture(EmojiType emojiType)
        {
            CurrentEmojiType = emojiType;
            if (iconRenderer == null)
            {
                return;
            }
            foreach (EmojiIcon emojiIcon in emojiIcons)
            {
                if (emojiIcon != null && emojiIcon.emojiType == emojiType)
                {
                    iconRenderer.material.mainTexture = emojiIcon.texture;
                    return;
                }
            }
        }
    }
}
