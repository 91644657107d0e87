using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Scrolls the address book list of the PDS menu by the touchpad (or touch screen) moves.
    /// </summary>
    public class PDSAddressbookMenuActionsController : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect scrollRect = null;
        [SerializeField]
        private float moveSpeed = 1.0f;

        private void Awake()
        {
            if (null == scrollRect)
            {
                scrollRect = GetComponentInChildren<ScrollRect>(true);
            }
        }

        public void MoveByHoldTouchPad(float deltaX, float deltaY)
        {
            if (null == scrollRect || null == scrollRect.content)
            {
                return;
            }
            // The deltas are in touchpad units: move the content by the same part of its size.
            Rect contentRect = scrollRect.content.rect;
            Vector2 position = scrollRect.normalizedPosition;
            // Example: moveSpeed 1, content width 500 and deltaX 50 shift the position by 0.1.
            // Clamp01 keeps it in 0..1, and a zero size is skipped to avoid dividing by it.
            if (scrollRect.horizontal && contentRect.width > 0f)
            {
                position.x = Mathf.Clamp01(position.x + deltaX * moveSpeed / contentRect.width);
            }
            if (scrollRect.vertical && contentRect.height > 0f)
            {
                position.y = Mathf.Clamp01(position.y + deltaY * moveSpeed / contentRect.height);
            }
            scrollRect.normalizedPosition = position;
        }

        /// <summary>
        /// Stops the leftover scroll velocity so the list halts when the touch ends.
        /// </summary>
        public void OnInteractionFinish()
        {
            if (null != scrollRect)
            {
                scrollRect.StopMovement();
            }
        }
    }
}
