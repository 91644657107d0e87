/*
 * Drives an Animator as an interact reaction. SetupSource stores the animator and the names of its
 * play and default states, and hands AnimatorPlay and StopPlay to the base class through
 * SetActions. It then starts a coroutine that puts the animator in its default state. IsExecuting
 * and GetPlayingTime read layer 0 to tell whether the play state is current and how far through it
 * is.
 */
using UnityEngine;
using System.Collections;

namespace VRMeeting.Interact
{
    public class InteractAnimator : InteractReactionBase
    {
        public Animator animator;
        public string stateDefault;
        public string statePlay;
        private int playStateLayer = 0;

        protected override bool IsExecuting()
        {
            if (animator != null)
            {
                // True only while the play state is the current state on layer 0; any other state,
                // including the default, counts as not executing.
                if (animator.GetCurrentAnimatorStateInfo(playStateLayer).IsName(statePlay))
                {
                    return true;
                }
            }

            return false;
        }

        protected override double GetPlayingTime()
        {
            if (animator != null)
            {
                AnimatorStateInfo currentInfo = animator.GetCurrentAnimatorStateInfo(playStateLayer);

                if (currentInfo.IsName(statePlay))
                {
                    // This is normalized time, not seconds: 0.5 is halfway through one cycle. A
                    // looping state goes past 1, e.g. 2.5 is halfway through its third loop.
                    return animator.GetCurrentAnimatorStateInfo(playStateLayer).normalizedTime;
                }
            }

            return 0;
        }

        public void SetupSource(Animator ani, string playName, string defaultName)
        {
            Debug.Log("[InteractAnimator][SetupSource]");

            // A null animator leaves the earlier fields and actions untouched.
            if (ani == null)
            {
                Debug.LogError("[InteractAnimator][SetupSource]: Can't find animator");
                return;
            }

            statePlay = playName;
            stateDefault = defaultName;

            animator = ani;
            SetActions(null, AnimatorPlay, StopPlay);

            StartCoroutine(PlayDefaultAnimator());
        }

        IEnumerator PlayDefaultAnimator()
        {
            Debug.Log("[InteractAnimator][PlayAnimator]");
            if (animator == null)
            {
                Debug.LogError("[InteractAnimator][PlayAnimator]: Can't find animator");
                yield break;
            }

            // Waits at most one frame for initialization, then plays the default state whether or
            // not the animator is ready.
            if (!animator.isInitialized)
            {
                yield return null;
            }

            if (!string.IsNullOrEmpty(stateDefault))
            {
                animator.gameObject.SetActive(true);
                animator.Play(stateDefault);
            }
        }

        public void AnimatorPlay(double dTime = 0)
        {
            Debug.Log("[InteractAnimator]:[AnimatorPlay]" + statePlay);
            if (animator == null)
            {
                Debug.LogError("[InteractAnimator]:[AnimatorPlay]: animator is null");
                return;
            }

            animator.gameObject.SetActive(true);
            // dTime is a normalized start time, so 0.5 starts halfway through the play state. In
            // InteractAudio the same parameter is in seconds.
            animator.Play(statePlay, playStateLayer, (float)dTime);
        }

        public void StopPlay()
        {
            Debug.Log("[InteractAnimator]:[StopPlay]");

            if (animator == null)
            {
                return;
            }

            animator.StopPlayback();
            // Returning to the default state is what leaves the play state; with no default name
            // the animator stays where it is.
            if (!string.IsNullOrEmpty(stateDefault))
            {
                animator.Play(stateDefault);
            }
        }

    }
}
