using UnityEngine;

namespace VRMeeting.Tutorial
{
    /// <summary>
    /// One step of a tutorial; the steps are chained through NextTutorial and run by the TutorialDevice.
    /// </summary>
    public abstract class ITutorial : MonoBehaviour
    {
        [SerializeField]
        private ITutorial nextTutorial = null;

        [SerializeField]
        private float voiceDelay = 0f;

        public ITutorial NextTutorial
        {
            get { return nextTutorial; }
            set { nextTutorial = value; }
        }

        public abstract string TutorialName();

        public abstract bool IsTutorialDone();

        public abstract void StartTutorial();

        public abstract void UpdateTutorial();

        public abstract void StopTutorial();

        /// <summary>
        /// By default a step is never canceled.
        /// </summary>
        public virtual bool IsTutorialCanceled()
        {
            return false;
        }

        // The voice-over clips played when the step starts (none by default: the device plays nothing for null).
        public virtual string[] GetVoiceName()
        {
            return null;
        }

        /// <summary>
        /// The inspector value, 0 unless set. Overrides may ignore it.
        /// </summary>
        public virtual float GetVoiceDelay()
        {
            return voiceDelay;
        }
    }
}
