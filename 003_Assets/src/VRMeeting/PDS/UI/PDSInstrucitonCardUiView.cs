/*
 * Drives an instruction card that shows localized title and body text and plays open and close
 * animations through an Animator. On enable it subscribes to settings-change events, fills the
 * texts and fires the MoveUp trigger. On disable it unsubscribes and forgets any close in
 * progress. OnClose either raises closedEvent at once or runs a coroutine that fires the Closed
 * trigger and raises closedEvent once that animation has played through. A language change
 * received while enabled refills the texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SmartLocalization;
using CommonComponent;
using VRMeeting.Communication;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using Google.Protobuf;

using UnityEngine.Events;

namespace VRMeeting.PDS.UI{
    public class PDSInstrucitonCardUiView : MonoBehaviour
    {
        [SerializeField] private string titleStringKey;
        [SerializeField] private string contentStringKey;
        [SerializeField] private string contentStringKeyNonEyra;
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private TextMeshProUGUI contentText;
        [SerializeField] private Animator animator;
        [SerializeField] private UnityEvent closedEvent;

        /// <summary>
        /// Holds the running close coroutine. Non-null means a close is under way, so repeated
        /// OnClose calls are ignored until OnDisable clears the handle, which lets a re-enabled
        /// card be closed again.
        /// </summary>
        private Coroutine waitForCloseAnimationCoroutine = null;

        public void OnClose()
        {
            // With no animator there is nothing to wait for, so the closed event is raised
            // immediately.
            if (animator == null)
            {
                closedEvent.Invoke();
                return;
            }

            if (waitForCloseAnimationCoroutine != null)
            {
                Debug.Log($"[PDSInstrucitonCardUiView][OnClose] already closing");
                return;
            }

            waitForCloseAnimationCoroutine = StartCoroutine(WaitForCloseAnimationCoroutine());
        }

        private IEnumerator WaitForCloseAnimationCoroutine()
        {
            // Close animation start
            animator.SetTrigger("Closed");

            // wait animation finished
            yield return new WaitUntil(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f);//transitioning to some other animation - wait until transition finished
            // The first wait lets the Closed trigger take effect. This one holds until the current
            // state's normalized time passes 1, which is one full play of its clip, and only then
            // is the close event raised.
            yield return new WaitWhile(() => animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f);//wait for the animation to complete

            // invoke close event (hide instruction card)
            closedEvent.Invoke();
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            SetupL10nHintTexts();

            animator.SetTrigger("MoveUp");
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);

            waitForCloseAnimationCoroutine = null;
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (inEvent != null)
            {
                if (inEvent.settingItemId == SettingsItemId.Language)
                {
                    SetupL10nHintTexts();
                }
            }
        }

        private void SetupL10nHintTexts()
        {
            if (null != titleText)
            {
                titleText.text = LanguageManager.Instance.GetTextValue(titleStringKey);
            }

            if (null != contentText)
            {
                contentText.text = LanguageManager.Instance.GetTextValue(contentStringKey);

                // The non-Eyra key overrides the general one only on non-Eyra headsets, and only
                // when it is set. With an empty non-Eyra key, every headset shows
                // contentStringKey's text.
                if(VRSystem.instance.CurrentHeadSetDevice != VRHeadSetDevice.Eyra && !string.IsNullOrEmpty(contentStringKeyNonEyra))
                {
                    contentText.text = LanguageManager.Instance.GetTextValue(contentStringKeyNonEyra);
                }
            }
        }
    }
}
