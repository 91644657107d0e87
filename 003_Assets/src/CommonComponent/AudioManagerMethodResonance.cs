/*
 * Routes spawned sources through the audio spatializer by creating each new AudioSource with
 * spatialize and spatializePostEffects turned on. SetAudioTo2D, in turn, turns spatialize off as
 * well as setting spatial blend to 0, so a source switched to 2D leaves the spatializer too.
 */
using UnityEngine;

namespace CommonComponent
{
    public class AudioManagerMethodResonance : AudioManagerMethodDefault
    {
        public override void SetAudioTo2D(GameObject clipObjectInstance)
        {
            AudioSource audioSource = clipObjectInstance.GetComponent<AudioSource>();
            audioSource.spatialize          = false;
            audioSource.spatialBlend        = 0f;
        }

        protected override void AddAudioToSpawnedObject(GameObject clipObjectInstance, AudioComponent audioComponentInstance, GameObject targetObject)
        {
            AudioSource audioSource = clipObjectInstance.AddComponent<AudioSource>();
            audioSource.spatialize          = true;
            audioSource.spatializePostEffects = true;
            AudioComponentSync audioComponentSync = clipObjectInstance.AddComponent<AudioComponentSync>();
            audioComponentSync.InitializeAudioSource(audioComponentInstance);
            audioComponentSync.AttachToObject(targetObject);
        }

    }
}
