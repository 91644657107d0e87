using TMPro;
using UnityEngine;

namespace VRMeeting.UI
{
    /// <summary>
    /// A one-line text that scrolls sideways while hovered when it is wider than its viewport.
    /// </summary>
    public class HoverScrollableText : MonoBehaviour
    {
        [SerializeField] private TMP_Text text = null;
        [SerializeField] private RectTransform viewport = null;
        [SerializeField] private float scrollSpeed = 50f;

        private bool isHovering = false;
        /// <summary>
        /// Captured in Awake. Scrolling and reset are relative to it, so other code must not move
        /// the text after Awake.
        /// </summary>
        private Vector2 originalTextPos;

        private void Awake()
        {
            if (text != null)
            {
                originalTextPos = text.rectTransform.anchoredPosition;
            }
        }

        public bool IsLongEnoughForScroll()
        {
            if (text == null || viewport == null)
            {
                return false;
            }
            return text.preferredWidth > viewport.rect.width;
        }

        public void OnHoverEnter()
        {
            isHovering = true;
        }

        public void OnHoverExit()
        {
            isHovering = false;
            ResetPosition();
        }

        private void OnDisable()
        {
            // Disabling mid-hover clears the state, so re-enabling does not resume from a scrolled
            // offset.
            isHovering = false;
            ResetPosition();
        }

        private void Update()
        {
            if (!isHovering || text == null || viewport == null)
            {
                return;
            }
            // Overflow is how far the text sticks out. E.g. preferred width 300 and viewport 200
            // give 100; at speed 50 the text slides left for 2 s, then jumps back to the start.
            float overflow = text.preferredWidth - viewport.rect.width;
            if (overflow <= 0f)
            {
                return;
            }
            // Scroll to the left, then start again once the whole text has passed.
            Vector2 pos = text.rectTransform.anchoredPosition;
            pos.x -= scrollSpeed * Time.deltaTime;
            if (pos.x < originalTextPos.x - overflow)
            {
                pos.x = originalTextPos.x;
            }
            text.rectTransform.anchoredPosition = pos;
        }

        private void ResetPosition()
        {
            if (text != null)
            {
                text.rectTransform.anchoredPosition = originalTextPos;
            }
        }
    }
}
