/*
 * Plays one named Animator state on demand and holds the animator frozen otherwise. SetAnimator
 * finds the target object by name, takes its Animator, sets its speed to zero and registers
 * AnimatorPlay and StopPlay as the play and stop actions. SetAnimatorPlay then supplies the state
 * name and the button. SetAnimatorSpeed and SetPlayNormalizeTime store a speed and a default start
 * point, which AnimatorPlay applies. IsExecuting and GetPlayingTime expose the playing flag and
 * the state's normalized progress.
 */
using UnityEngine;
using common = CommonComponent;

namespace VRMeeting.SpaceInteract
{
    public class SpaceInteractAnimatorController : SpaceInteractObjectBase
    {
        public Animator animator;
        public string stateName;
        private bool isExecuting = false;
        /// <summary>
        /// Negative infinity marks that no default start time has been set.
        /// </summary>
        private float normalizedTime = Mathf.NegativeInfinity;
        private float speed = 1f;

        protected override bool IsExecuting()
        {
            return isExecuting; 
        }

        protected override double GetPlayingTime()
        {
            if(animator != null)
            {
                // Only layer 0 is checked, and any other current state reports 0.
                var actionInfo = animator.GetCurrentAnimatorStateInfo(0);
                if (actionInfo.IsName(stateName))
                {
                    // normalizedTime counts loops, so 1.5 means halfway through the second pass.
                    return animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
                }
                else
                {
                    return 0.0;
                }              
            }
            else
            {
                return 0.0;
            }
        }

        public void SetAnimator(int nId, string parameters, Transform parent)
        {
            // Any early return here leaves the actions unregistered and the transform unparented.
            if (string.IsNullOrEmpty(parameters))
            {
                Debug.LogError("[SpaceInteractAnimatorController][SetAnimator] Audio name is null or empty");
                return;
            }

            GameObject go = GameObject.Find(parameters);
            if (go == null)
            {
                Debug.LogError("[SpaceInteractAnimatorController][SetAnimator] cannot find " + parameters);
                return;
            }

            animator = go.GetComponent<Animator>();
            if (animator == null)
            {
                Debug.LogError("[SpaceInteractAnimatorController][SetSource] cannot find Animator on " + parameters);
                return;
            }
            // Speed zero holds the animator on its current frame until AnimatorPlay restores the
            // stored speed.
            animator.speed = 0.0f;
            transform.SetParent(parent);

            SetControllerActions(nId.ToString(), null, AnimatorPlay, StopPlay);
        }

        public void SetAnimatorPlay(string parameters, GameObject goButton)
        {
            Debug.Log("[SpaceInteractAnimatorController][SetAnimatorPlay][Enter]");
            stateName = parameters;

            SetBtnClickListener(goButton);
            Debug.Log("[SpaceInteractAnimatorController][SetAnimatorPlay][Leave]");
        }

        public void SetAnimatorSpeed(string parameter)
        {
            Debug.Log("[SpaceInteractAnimatorController][SetAnimatorSpeed][Enter] parameter: " + parameter);
            // On a parse failure, float.TryParse writes 0 into speed, so a later play runs at
            // speed zero.
            if (float.TryParse(parameter, out this.speed))
            {
                Debug.Log("[SpaceInteractAnimatorController][SetAnimatorSpeed] speed: " + this.speed.ToString());
            }
            else
            {
                Debug.LogError("[SpaceInteractAnimatorController][SetAnimatorSpeed][Leave] float.TryParse error");
            }

            Debug.Log("[SpaceInteractAnimatorController][SetAnimatorSpeed][Leave]");
        }

        public void SetPlayNormalizeTime(string parameter)
        {
            Debug.Log("[SpaceInteractAnimatorController][SetPlayNormalizeTime][Enter] parameter: " + parameter);
            // On failure, normalizedTime becomes 0 instead of staying at negative infinity, so a
            // later play with dTime 0 starts from 0.
            if (float.TryParse(parameter, out this.normalizedTime))
            {
                Debug.Log("[SpaceInteractAnimatorController][SetPlayNormalizeTime] normalizedTime: " + this.normalizedTime.ToString());
            }
            else
            {
                Debug.LogError("[SpaceInteractAnimatorController][SetPlayNormalizeTime][Leave] float.TryParse error");
            }
            Debug.Log("[SpaceInteractAnimatorController][SetPlayNormalizeTime][Leave]");

        }

        public void AnimatorPlay(double dTime = 0.0)
        {
            Debug.Log("[SpaceInteractAnimatorController]:[AnimatorPlay]" + stateName);
            
            if(animator == null)
            {
                Debug.LogError("[SpaceInteractAnimatorController]:[AnimatorPlay]: animator is null");
                return;
            }

            if(string.IsNullOrEmpty(stateName))
            {
                Debug.LogError("[SpaceInteractAnimatorController]:[AnimatorPlay]: stateName is null or empty");
                return;
            }

            animator.speed = this.speed;
            // dTime 0 means no explicit position. With normalizedTime 0.5 and dTime 0, the state
            // starts at 0.5. With dTime 0.2 it starts at 0.2 whatever is stored. With nothing
            // stored and dTime 0 it starts at 0.
            float startTime = (dTime == 0.0 && !float.IsNegativeInfinity(this.normalizedTime)) ? this.normalizedTime : (float)dTime;
            // Layer -1 lets the Animator pick the first layer that holds the named state.
            animator.Play(stateName, -1, startTime);
            isExecuting = true;
        }

        public void StopPlay()
        {
            Debug.Log("[SpaceInteractAnimatorController]:[StopPlay]");
            isExecuting = false;
            if (animator == null)
            {
                return;
            }
            animator.StopPlayback();
            // Zeroing the speed, rather than disabling the Animator, keeps the current pose on
            // screen.
            animator.speed = 0.0f;
        }
    }
}
