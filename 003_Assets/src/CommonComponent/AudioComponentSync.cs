using System.Collections;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Sets up the audio source of a spawned sound from its audio component, keeps it at the object it belongs to,
    /// and fades its volume or pitch.
    /// </summary>
    public class AudioComponentSync : MonoBehaviour
    {
        Transform attachedTarget;
        Coroutine volumeCoroutine;
        Coroutine pitchCoroutine;

        public float FadeOutTime { get; private set; }

        /// <summary>
        /// Looked up on every use, so a subclass can return a source held inside another component.
        /// </summary>
        protected virtual AudioSource Source => GetComponent<AudioSource>();

        public void InitializeAudioSource(AudioComponent audioComponent)
        {
            AudioSource source = Source;
            if (source == null || audioComponent == null)
            {
                return;
            }
            source.clip = audioComponent.Clip;
            source.volume = audioComponent.Volume;
            source.pitch = audioComponent.Pitch;
            source.loop = audioComponent.Loop;
            // Playing is started by the audio manager method, with any delay, not when the object
            // wakes.
            source.playOnAwake = false;
            FadeOutTime = audioComponent.FadeOutTime;
        }

        /// <summary> Plays the sound at the target's place (none: where it is). </summary>
        public void AttachToObject(GameObject target)
        {
            attachedTarget = target != null ? target.transform : null;
            if (attachedTarget != null)
            {
                transform.position = attachedTarget.position;
            }
        }

        /// <summary>
        /// LateUpdate runs after Update has moved objects, so the sound follows its target in the
        /// same frame.
        /// </summary>
        void LateUpdate()
        {
            // A destroyed target compares equal to null, so the sound then stays at its last
            // place.
            if (attachedTarget != null)
            {
                transform.position = attachedTarget.position;
            }
        }

        public void LerpAudioSourceVolume(float lerpTime, float newVolume)
        {
            // A new fade replaces the running one, so two fades never fight over the volume.
            if (volumeCoroutine != null)
            {
                StopCoroutine(volumeCoroutine);
            }
            volumeCoroutine = StartCoroutine(Lerp(lerpTime, Source.volume, newVolume, v => Source.volume = v));
        }

        public void LerpAudioSourcePitch(float lerpTime, float newPitch)
        {
            if (pitchCoroutine != null)
            {
                StopCoroutine(pitchCoroutine);
            }
            pitchCoroutine = StartCoroutine(Lerp(lerpTime, Source.pitch, newPitch, p => Source.pitch = p));
        }

        IEnumerator Lerp(float lerpTime, float from, float to, System.Action<float> apply)
        {
            float elapsed = 0.0f;
            // A lerpTime of 0 or less skips the loop and applies the end value at once.
            while (elapsed < lerpTime)
            {
                apply(Mathf.Lerp(from, to, elapsed / lerpTime));
                // Example: lerpTime 2 at 0.5 s per frame applies 0, 0.25, 0.5 and 0.75 of the way,
                // then the end value.
                elapsed += Time.deltaTime;
                yield return null;
            }
            apply(to);
        }
    }
}
