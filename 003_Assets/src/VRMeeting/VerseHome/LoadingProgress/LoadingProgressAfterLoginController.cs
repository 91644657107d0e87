/*
 * Shows a simulated progress bar after login, driven by events on the shared event bus.
 * StartLoadingProgressEvent resets and shows the bar, then starts a loop that creeps forward,
 * slows past 70% and ends only once the bar is full and a ready signal has arrived.
 * ViverseBusinessOrgLoadedEvent, or a login manager reporting no org info, provides that signal
 * and speeds the bar up. StopLoadingProgressEvent cancels the loop and runs a fast fill to the
 * end. Either ending hides the bar and announces it through LoadingProgressUiVisibleEvent.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.UserLoginEvent;

namespace VRMeeting.VerseHome.LoadingProgress
{
    #region Event
    /// <summary>
    /// These are marker classes with no data; only their type matters to listeners on the event
    /// bus.
    /// </summary>
    public class StartLoadingProgressEvent
    {
        public StartLoadingProgressEvent()
        {

        }
    }

    public class StopLoadingProgressEvent
    {
        public StopLoadingProgressEvent()
        {

        }
    }

    public class AvatarLoadedEvent
    {
        public AvatarLoadedEvent()
        {

        }
    }
    public class ViverseBusinessOrgLoadedEvent
    {
        public ViverseBusinessOrgLoadedEvent()
        {

        }
    }
    #endregion
    public class LoadingProgressAfterLoginController : MonoBehaviour
    {
        [SerializeField] private GameObject objProgress;
        [SerializeField] private Slider sliderProgress;
        [SerializeField] private TextMeshProUGUI textProgress;
        [SerializeField] private TextMeshProUGUI textProgressNumber;
        /// <summary>
        /// Localization keys: index 0 is shown at the start and index 1 past 40%, so at least two
        /// entries are needed.
        /// </summary>
        [SerializeField] private List<string> listProgressText;
        /// <summary>
        /// The amount added to the slider on each loop step.
        /// </summary>
        private float progressSpeed;
        /// <summary>
        /// Set once loading is ready; until then the running loop keeps going even when the bar is
        /// full.
        /// </summary>
        private bool readyFinish;
        private Coroutine runingProgressCoroutine;

        private const float progressSpeedVerySlow = 0.00004f;
        private const float progressSpeedSlow = 0.0002f;
        private const float progressSpeedMid = 0.001f;
        private const float progressSpeedHigh = 0.007f;

        private void OnEnable()
        {
            // The bar stays hidden until a start event arrives.
            this.objProgress.SetActive(false);
            CommonComponent.EventBus.StartListeningEvent<StartLoadingProgressEvent>(OnStartLoadingProgressEvent);
            CommonComponent.EventBus.StartListeningEvent<StopLoadingProgressEvent>(OnStopLoadingProgressEvent);
            CommonComponent.EventBus.StartListeningEvent<ViverseBusinessOrgLoadedEvent>(OnViverseBusinessOrgLoadedEvent);
        }
        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<StartLoadingProgressEvent>(OnStartLoadingProgressEvent);
            CommonComponent.EventBus.StopListeningEvent<StopLoadingProgressEvent>(OnStopLoadingProgressEvent);
            CommonComponent.EventBus.StopListeningEvent<ViverseBusinessOrgLoadedEvent>(OnViverseBusinessOrgLoadedEvent);
        }
        private void OnStartLoadingProgressEvent(StartLoadingProgressEvent theEvent)
        {
            Debug.Log("[LoadingProgressAfterLoginController]:[OnStartLoadingProgressEvent]");
            this.readyFinish = false;
            this.sliderProgress.value = 0;
            this.progressSpeed = progressSpeedMid;
            this.textProgressNumber.text = "0%";
            this.textProgress.transform.localPosition = new Vector3(0, 115, 0);
            this.objProgress.SetActive(true);
            CommonComponent.EventBus.TriggerEvent(new LoadingProgressUiVisibleEvent(objProgress, true));

            this.textProgress.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.listProgressText[0]);
            // The coroutine is stored so that a stop event can cancel it.
            this.runingProgressCoroutine = StartCoroutine(this.RuningProgress());
        }
        private void OnAvatarLoadedEvent(AvatarLoadedEvent theEvent)
        {
            Debug.Log("[LoadingProgressAfterLoginController]:[OnAvatarLoadedEvent]");
            this.readyFinish = true;
            this.progressSpeed = progressSpeedHigh;
        }
        private void OnViverseBusinessOrgLoadedEvent(ViverseBusinessOrgLoadedEvent theEvent)
        {
            Debug.Log("[LoadingProgressAfterLoginController]:[OnViverseBusinessOrgLoadedEvent]");
            this.readyFinish = true;
            this.progressSpeed = progressSpeedHigh;
        }
        private void OnStopLoadingProgressEvent(StopLoadingProgressEvent theEvent)
        {
            Debug.Log("[LoadingProgressAfterLoginController]:[OnStopLoadingProgressEvent]");
            if (this.runingProgressCoroutine != null)
            {
                StopCoroutine(this.runingProgressCoroutine);
                this.runingProgressCoroutine = null;
            }
            this.readyFinish = true;
            // At 0.021 per step, a bar starting at 0 fills in 48 steps of at least 10 ms each.
            this.progressSpeed = 0.021f;
            StartCoroutine(this.FinishProgress());
        }
        private IEnumerator FinishProgress()
        {
            // Only the slider moves here; the percentage text keeps its last value.
            while (this.sliderProgress.value < 1)
            {
                this.sliderProgress.value += this.progressSpeed;
                yield return new WaitForSeconds(0.01f);
            }

            this.objProgress.SetActive(false);
            CommonComponent.EventBus.TriggerEvent(new LoadingProgressUiVisibleEvent(objProgress, false));
        }
        private IEnumerator RuningProgress()
        {
            // The loop ends only when the slider has reached 1 and readyFinish is set.
            while (this.sliderProgress.value < 1 || this.readyFinish == false)
            {
                // A login manager reporting no org info counts as ready, just like
                // ViverseBusinessOrgLoadedEvent.
                if (VRMeetingUserLoginManager.instance != null && VRMeetingUserLoginManager.instance.IsNoOrgUserInfo)
                {
                    this.readyFinish = true;
                    this.progressSpeed = progressSpeedHigh;
                }

                this.sliderProgress.value += this.progressSpeed;
                // The percentage is truncated, not rounded: 0.456 shows as 45%.
                this.textProgressNumber.text = ((int)(this.sliderProgress.value * 100)).ToString() + "%";

                if (this.sliderProgress.value > 0.4 && this.textProgress.text != SmartLocalization.LanguageManager.Instance.GetTextValue(this.listProgressText[1]))
                {
                    this.textProgress.text = SmartLocalization.LanguageManager.Instance.GetTextValue(this.listProgressText[1]);
                }
                // Before the ready signal, the step drops from 0.001 to 0.0002 past 70%. Reaching
                // 0.7 takes about 700 steps, and the last 0.3 would take 1500 more. Once
                // readyFinish is set, this branch is skipped and the high speed of 0.007 stays.
                if (this.sliderProgress.value > 0.7 && this.readyFinish == false &&  this.progressSpeed != progressSpeedSlow)
                {
                    this.progressSpeed = progressSpeedSlow;
                }
                // Each step waits at least 10 ms and frame timing can make it longer, so the step
                // counts give only a minimum duration.
                yield return new WaitForSeconds(0.01f);
            }
            Debug.Log("[LoadingProgressAfterLoginController]:[RuningProgress]: Finish");
            this.objProgress.SetActive(false);
            CommonComponent.EventBus.TriggerEvent(new LoadingProgressUiVisibleEvent(objProgress, false));
        }
    }
}
