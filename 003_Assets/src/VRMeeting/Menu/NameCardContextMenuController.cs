/*
 * Drives a name card's context menu. Initialize stores the user id and shows the menu only while
 * the meeting's current state id equals privateTalkStateId; it then starts a coroutine that checks
 * every quarter second whether that user can take a private talk and enables the button to match.
 * OnEnable restarts this polling once a user id is set, and OnDisable stops it. Clicking the
 * button raises a PrivateTalkMenuEvent for the user and disables the button until the next poll.
 */
using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.PrivateTalk;

namespace VRMeeting.Menu
{
    public class NameCardContextMenuController : MonoBehaviour
    {
        private NameCardContextMenuView contextMenuView;
        private const float updatePrivateTalkButtonStateFrequency = 0.25f; // In seconds
        private const int privateTalkStateId = 39;

        /// <summary>
        /// This is non-null exactly while polling runs, and Start and Stop use it as a guard, so
        /// repeated calls never start a second coroutine.
        /// </summary>
        private IEnumerator updatePrivateTalkButtonStateCoroutine;

        private string userId;

        private void Awake()
        {
            contextMenuView = GetComponent<NameCardContextMenuView>();
        }

        private void OnEnable()
        {
            // Before Initialize has supplied a user id, there is nothing to poll.
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }

            StartUpdatePrivateTalkButtonState();
        }

        private void OnDisable()
        {
            StopUpdatePrivateTalkButtonState();
        }

        public void Initialize(string userId)
        {
            this.userId = userId;

            var curStateId = VRMeetingStateManager.instance.GetCurStateId();
            var isPrivateTalkOn = curStateId == privateTalkStateId;
            if (!isPrivateTalkOn)
            {
                SetMenuRootEnable(false);
                return;
            }

            SetMenuRootEnable(true);

            StartUpdatePrivateTalkButtonState();
        }

        private void SetMenuRootEnable(bool isEnable)
        {
            contextMenuView.SetMenuRootEnable(isEnable);
        }

        private void StartUpdatePrivateTalkButtonState()
        {
            if (updatePrivateTalkButtonStateCoroutine == null)
            {
                updatePrivateTalkButtonStateCoroutine = CoroutineUpdatePrivateTalkButtonState();
                StartCoroutine(updatePrivateTalkButtonStateCoroutine);
            }
        }

        private void StopUpdatePrivateTalkButtonState()
        {
            if (updatePrivateTalkButtonStateCoroutine != null)
            {
                StopCoroutine(updatePrivateTalkButtonStateCoroutine);
                updatePrivateTalkButtonStateCoroutine = null;
            }
        }

        private IEnumerator CoroutineUpdatePrivateTalkButtonState()
        {
            while (true)
            {
                // The wait comes first, so the button keeps its current state for up to 0.25 s
                // after polling starts.
                yield return new WaitForSeconds(updatePrivateTalkButtonStateFrequency);

                var isUserAvaiblePrivateTalk = VRMeetingPrivateTalkManager.IsUserAvailablePrivateTalk(userId);
                contextMenuView.SetPrivateTalkButtonEnable(isUserAvaiblePrivateTalk);
            }
        }

        public void OnPrivateTalkButtonClick()
        {
            EventBus.TriggerEvent(new PrivateTalkMenuEvent(userId, true));
            // Disabled at once so repeat clicks do nothing; the next poll may enable it again.
            contextMenuView.SetPrivateTalkButtonEnable(false);
        }
    }
}
