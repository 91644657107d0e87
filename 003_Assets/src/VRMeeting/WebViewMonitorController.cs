/*
 * Drives the fold-out arm of an extra web-view monitor with legacy Animation clips and tracks its
 * pose in curStatus. Unfold and Fold choose the full raise clip or the partial C30 clip, play it
 * forward or backward, and a WaitForAnimation coroutine settles the status and raises completion
 * events. After unfolding, and on the monitor open-start and close-complete events, the controller
 * waits for the arm to stop and may play the turn clip to switch between the full and C30 poses,
 * depending on whether the main screen is on. Event bus messages fold or unfold it from outside.
 */
using System.Collections;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Menu;
using VRMeeting.Events.WebView;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting
{
    public class WebViewMonitorController : MonoBehaviour
    {
        /// <summary>
        /// Each resting pose has a matching _Progress value that is set while its clip plays;
        /// Unfold, Fold and the completion handlers move between them.
        /// </summary>
        public enum Status
        {
            Arm_Raise, //open position
            Arm_C30_Raise, //slightly open position
            Arm_Turn_C30, //open position when do rotate
            Arm_C30_Down,
            Arm_Down, //close position
            Arm_Raise_Progress,
            Arm_C30_Raise_Progress,
            Arm_Turn_C30_Progress,
            Arm_C30_Down_Progress,
            Arm_Down_Progress
        }

        /// <summary>
        /// Only indices 0 to 2 are read here, as the full raise, C30 raise and turn clips; folding
        /// plays the raise clips backward.
        /// </summary>
        [SerializeField]
        private string[] animStateName = new string[] { "Arm_Raise",
            "Arm_C30_Raise",
            "Arm_Turn_C30",
            "Arm_C30_Down",
            "Arm_Down"};//the animations names

        [SerializeField]
        //the animations of the monitor
        private Animation animations;
        private AnimationState nowAnimState;//record anim state
        /// <summary>
        /// Only the latest WaitForAnimation is kept, so a new Fold or Unfold can stop the old one
        /// before it fires its callback.
        /// </summary>
        private IEnumerator currentCoroutine;//record current animation called in coroutine
        private Status curStatus = Status.Arm_Down;

        public Status CurStatus { get { return curStatus; } }

        private BigScreenMenuRoot bigScreenMenuRoot;

        [SerializeField]
        private GameObject WebViewObjRoot;
        private bool isScreenOn = false;


        [SerializeField]
        private GameObject CurveScreenObj;

        public bool IsScreenOn => isScreenOn;

        private void OnEnable()
        {
            // Enabling resets the pose record to Arm_Down without touching the animation itself.
            bigScreenMenuRoot = gameObject.GetComponentInChildren<BigScreenMenuRoot>();
            nowAnimState = animations[animStateName[0]];
            curStatus = Status.Arm_Down;

            EventBus.StartListeningEvent<MonitorCloseCompleteEvent>(OnMonitorCloseComplete);
            EventBus.StartListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            EventBus.StartListeningEvent<VRMeetingMultiplayerExtraScreenCloseEvent>(OnExtraScreenClose);
            EventBus.StartListeningEvent<SetExtraBigScreenFoldUnFoldEvent>(OnSetExtraBigScreenFoldUnFold);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<MonitorCloseCompleteEvent>(OnMonitorCloseComplete);
            EventBus.StopListeningEvent<MonitorOpenStartEvent>(OnMonitorOpenStart);
            EventBus.StopListeningEvent<VRMeetingMultiplayerExtraScreenCloseEvent>(OnExtraScreenClose);
            EventBus.StopListeningEvent<SetExtraBigScreenFoldUnFoldEvent>(OnSetExtraBigScreenFoldUnFold);
        }

        private void OnDestroy()
        {
            Debug.Log("[WebViewMonitorController::OnDestroy]");
            StopAllCoroutines();
        }

        public GameObject GetWebViewScreenRoot()
        {
            return WebViewObjRoot;
        }

        public GameObject GetCurveScreenObject()
        {
            return CurveScreenObj;
        }

        private void OnSetExtraBigScreenFoldUnFold(SetExtraBigScreenFoldUnFoldEvent theEvent)
        {
            Debug.Log("[WebViewMonitorController][OnSetExtraBigScreenFoldUnFold] unfold:" + theEvent.unfold.ToString() + ", curStatus:" + curStatus.ToString());
            // Folding applies only to a raised or raising arm and unfolding only to a lowered or
            // lowering one, so repeated requests do nothing. An arm already resting raised just
            // re-sends the ready event.
            if (!theEvent.unfold)
            {
                if (curStatus == Status.Arm_Raise || curStatus == Status.Arm_Raise_Progress
                || curStatus == Status.Arm_C30_Raise || curStatus == Status.Arm_C30_Raise_Progress)
                {
                    Fold(OnFoldComplete);
                }
            }
            else
            {
                if (curStatus == Status.Arm_Down || curStatus == Status.Arm_Down_Progress
                || curStatus == Status.Arm_C30_Down || curStatus == Status.Arm_C30_Down_Progress)
                {
                    Unfold(OnUnfoldComplete);
                }

                if (curStatus == Status.Arm_Raise || curStatus == Status.Arm_C30_Raise)
                {
                    EventBus.TriggerEvent(new WebViewMonitorReadyEvent(bigScreenMenuRoot.gameObject));
                }
            }
        }

        //unfold the monitor
        public void Unfold(System.Action unfoldCallback)
        {
            Debug.Log("[WebViewMonitorController][Unfold]");
            isScreenOn = true;
            EventBus.TriggerEvent(new WebViewMonitorOpenStartEvent(bigScreenMenuRoot.gameObject));

            // Stopping the previous wait keeps a reversed fold from also firing its own callback.
            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }

            // The full raise is used when the main screen is off, unless a C30 fold is mid-way,
            // which is then reversed on its own clip. If a clip is already playing only its speed
            // changes, so a partly folded arm reverses from its current time rather than
            // restarting.
            if (!BigScreensManager.instance.IsMainScreenOn() && curStatus != Status.Arm_C30_Down_Progress)
            {
                curStatus = Status.Arm_Raise_Progress;
                nowAnimState = animations[animStateName[0]];
                nowAnimState.speed = 1f;
                if (!animations.isPlaying)
                {
                    nowAnimState.time = 0f;
                    animations.Play(animStateName[0]);
                }
            }
            else
            {
                curStatus = Status.Arm_C30_Raise_Progress;
                nowAnimState = animations[animStateName[1]];
                nowAnimState.speed = 1f;
                if (!animations.isPlaying)
                {
                    nowAnimState.time = 0f;
                    animations.Play(animStateName[1]);
                }
            }

            currentCoroutine = WaitForAnimation(animations, unfoldCallback);
            StartCoroutine(currentCoroutine);

            //when unfold need to use turning anim
            StartCoroutine(WaitMonitorUnfoldDoneAndDoRotate());
        }

        //fold the monitor
        public void Fold(System.Action foldCallback)
        {
            Debug.Log("[WebViewMonitorController][Fold]");
            isScreenOn = false;
            EventBus.TriggerEvent(new WebViewMonitorCloseStartEvent(bigScreenMenuRoot.gameObject));

            if (currentCoroutine != null)
            {
                StopCoroutine(currentCoroutine);
            }

            // Raise clips are played backward from their end to fold; a full raise or full raise
            // in progress folds to Arm_Down, every other state to Arm_C30_Down.
            if (curStatus == Status.Arm_Raise || curStatus == Status.Arm_Raise_Progress)
            {
                curStatus = Status.Arm_Down_Progress;
                nowAnimState = animations[animStateName[0]];
                nowAnimState.speed = -1f;
                if (!animations.isPlaying)
                {
                    nowAnimState.time = nowAnimState.length;
                    animations.Play(animStateName[0]);
                }
            }
            else
            {
                curStatus = Status.Arm_C30_Down_Progress;
                nowAnimState = animations[animStateName[1]];
                nowAnimState.speed = -1f;
                if (!animations.isPlaying)
                {
                    nowAnimState.time = nowAnimState.length;
                    animations.Play(animStateName[1]);
                }
            }

            currentCoroutine = WaitForAnimation(animations, foldCallback);
            StartCoroutine(currentCoroutine);
        }

        /// <summary>
        /// Any status other than Arm_Raise_Progress settles as Arm_C30_Raise; listeners get the
        /// open-complete event and then the ready event.
        /// </summary>
        private void OnUnfoldComplete()
        {
            if (curStatus == Status.Arm_Raise_Progress)
            {
                curStatus = Status.Arm_Raise;
            }
            else
            {
                curStatus = Status.Arm_C30_Raise;
            }
            EventBus.TriggerEvent(new WebViewMonitorOpenCompleteEvent(bigScreenMenuRoot.gameObject));

            EventBus.TriggerEvent(new WebViewMonitorReadyEvent(bigScreenMenuRoot.gameObject));
        }

        /// <summary>
        /// Folding also asks for the web-view big screen object to be disabled.
        /// </summary>
        private void OnFoldComplete()
        {
            if (curStatus == Status.Arm_Down_Progress)
            {
                curStatus = Status.Arm_Down;
            }
            else
            {
                curStatus = Status.Arm_C30_Down;
            }
            EventBus.TriggerEvent(new WebViewMonitorCloseCompleteEvent(bigScreenMenuRoot.gameObject));
            EventBus.TriggerEvent(new EnableDisableWebViewBigScreenObjEvent(false));
        }

        /// <summary>
        /// Polls once per frame, for at least one frame, until the Animation component stops, then
        /// invokes the callback. A raise clip running backward is cut off once its time reaches
        /// 1.75, so a clip of length 3 folds over 1.25 seconds of playback and its first 1.75
        /// seconds are never shown.
        /// </summary>
        private IEnumerator WaitForAnimation(Animation animation, System.Action animCompleteCallback)
        {
            do
            {
                if (nowAnimState.speed == -1f)
                {
                    //for the Arm_Raise And Arm_C30_Raise anim,make it can break the animation we need
                    if (nowAnimState.name == animStateName[0] || nowAnimState.name == animStateName[1])
                    {
                        if (nowAnimState.time <= 1.75f)
                        {
                            animations.Stop();
                        }
                    }
                }
                yield return null;
            } while (animation.isPlaying);

            animCompleteCallback?.Invoke();
        }

        private void OnMonitorOpenStart(MonitorOpenStartEvent theEvent)
        {
            // Ignored while the screen is off; otherwise the pose is rechecked once the arm stops
            // moving.
            if (!isScreenOn)
            {
                return;
            }
            StartCoroutine(WaitMonitorUnfoldDoneAndDoRotate());
        }

        /// <summary>
        /// Waits at least one frame and then until no clip plays, so the turn starts only after a
        /// raise or fold ends.
        /// </summary>
        private IEnumerator WaitMonitorUnfoldDoneAndDoRotate()
        {
            do
            {
                yield return null;
            } while (animations.isPlaying);
            DoRotate();
        }

        //do rotation between down and unfold
        private void DoRotate()
        {
            // With the main screen off the arm should rest in the full raise pose, reached by
            // playing the turn clip backward; with it on, the C30 pose, reached by playing it
            // forward. A lowered arm or one already in the matching pose is left alone, and the
            // status jumps to the target pose with no _Progress value.
            bool isReverse = !BigScreensManager.instance.IsMainScreenOn();
            Debug.Log("WebView DoRotate: " + isReverse.ToString() + ", curStatus:" + curStatus.ToString());
            if (curStatus == Status.Arm_Down || curStatus == Status.Arm_Down_Progress
            || curStatus == Status.Arm_C30_Down || curStatus == Status.Arm_C30_Down_Progress)
            {
                Debug.Log("WebView monitor DoRotate: is down isReverse :" + isReverse.ToString() + "status is " + curStatus.ToString() + ", so don't rotate");
                return;
            }

            if (isReverse && curStatus == Status.Arm_Raise)
            {
                Debug.Log("WebView monitor DoRotate: " + isReverse.ToString() + "status is " + curStatus.ToString() + ", so don't rotate");
                return;
            }

            if (!isReverse && curStatus == Status.Arm_C30_Raise)
            {
                Debug.Log("WebViews monitor DoRotate: " + isReverse.ToString() + "status is " + curStatus.ToString() + ", so don't rotate");
                return;
            }

            curStatus = isReverse ? Status.Arm_Raise : Status.Arm_C30_Raise;
            nowAnimState = animations[animStateName[2]];
            nowAnimState.speed = isReverse ? -1 : 1;
            if (!animations.isPlaying)
            {
                nowAnimState.time = isReverse ? nowAnimState.length : 0f;
                animations.Play(animStateName[2]);
            }
        }

        /// <summary>
        /// Same recheck as OnMonitorOpenStart, for the close-complete event.
        /// </summary>
        private void OnMonitorCloseComplete(MonitorCloseCompleteEvent theEvent)
        {
            if (!isScreenOn)
            {
                return;
            }
            StartCoroutine(WaitMonitorUnfoldDoneAndDoRotate());
        }

        private void OnExtraScreenClose(VRMeetingMultiplayerExtraScreenCloseEvent theEvent)
        {
            Debug.Log("WebViewMonitorController::OnExtraScreenClose");
            isScreenOn = false;
            // Covers every raised or raising state, including Arm_Turn_C30. Stopping the clip
            // first makes Fold take its not-playing branch and start the reverse clip from its
            // end.
            if (curStatus == Status.Arm_Raise
            || curStatus == Status.Arm_Raise_Progress || curStatus == Status.Arm_C30_Raise || curStatus == Status.Arm_C30_Raise_Progress || curStatus == Status.Arm_Turn_C30)
            {
                if (animations.isPlaying)
                {
                    animations.Stop();
                }
                Fold(OnFoldComplete);
            }
        }
    }
}
