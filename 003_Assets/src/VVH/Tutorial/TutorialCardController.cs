using System;
using UnityEngine;

namespace VVH.Tutorial
{
    /// <summary>
    /// A "what's new" card of the home tutorial: opened with a callback that runs when the user confirms it.
    /// </summary>
    public class TutorialCardController : MonoBehaviour
    {
        [SerializeField] private GameObject cardRoot = null;

        private Action onConfirmCallback;

        public bool IsOpened { get; private set; }

        public void OpenCard(Action confirmCallback)
        {
            // Replaces any earlier callback that was not confirmed yet.
            onConfirmCallback = confirmCallback;
            IsOpened = true;
            gameObject.SetActive(true);
            if (cardRoot != null)
            {
                cardRoot.SetActive(true);
            }
        }

        public void CloseCard()
        {
            // Only cardRoot is hidden; the component's own object stays active.
            IsOpened = false;
            if (cardRoot != null)
            {
                cardRoot.SetActive(false);
            }
        }

        // Called by the card's confirm button.
        public void OnConfirmBtnClick()
        {
            CloseCard();
            Action callback = onConfirmCallback;
            // Cleared before invoking, so it runs at most once and may reopen the card with a new
            // callback.
            onConfirmCallback = null;
            callback?.Invoke();
        }
    }
}
