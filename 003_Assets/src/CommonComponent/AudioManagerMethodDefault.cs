/*
 * Spawns, plays, fades and stops sound objects built from a template GameObject whose
 * AudioComponent holds the playback settings. SpawnClipObject enforces the per-name instance limit
 * through AudioManager and returns a new object named like the template, with audio components
 * attached. Play then starts that object and returns its duration in seconds for use as a destroy
 * delay. Stop fades it out and destroys it. Subclasses replace the protected virtual hooks to use
 * other spatial audio sources.
 */
using UnityEngine;

namespace CommonComponent
{
    public class AudioManagerMethodDefault : AudioManagerMethod
    {
        public virtual void SetAudioTo2D(GameObject clipObjectInstance)
        {
            clipObjectInstance.GetComponent<AudioSource>().spatialBlend = 0;
        }

        /// <summary>
        /// Play calls this virtually, so subclasses can redirect the fade's volume to another
        /// component.
        /// </summary>
        protected virtual void SetAudioVolume(GameObject clipObjectInstance, float volume)
        {
            clipObjectInstance.GetComponent<AudioSource>().volume = volume;
        }

        protected virtual void AddAudioToSpawnedObject(GameObject clipObjectInstance, AudioComponent audioComponentInstance, GameObject targetObject)
        {
            clipObjectInstance.AddComponent<AudioSource>();
            AudioComponentSync audioComponentSync = clipObjectInstance.AddComponent<AudioComponentSync>();
            audioComponentSync.InitializeAudioSource(audioComponentInstance);
            audioComponentSync.AttachToObject(targetObject);
        }

        //? Spawn an audioSource prefab from passed Game Object
        public GameObject SpawnClipObject(GameObject clipObject, GameObject targetObject)
        {
            AudioComponent audioComponentInstance = null;

            //? Instantiate a copy of the audio object
            if (null != clipObject)
            {
                audioComponentInstance = clipObject.GetComponent<AudioComponent>();
            }
            else
            {
                Debug.LogError("[AudioManagerMethodDefault::SpawnClipObject] clipObject is null");
                return null;
            }

            if (audioComponentInstance == null)
            {
                Debug.LogWarning("[AudioManagerMethodDefault::SpawnClipObject] AudioComponentInstance is not found!");
                return null;
            }

            GameObject audioSourceObject = null;

            // The lookup is keyed by the template's name, which is also the name each spawned
            // object receives below.
            audioComponentInstance.CurrentInstances = AudioManager.instance.GetAllAudioSources(clipObject.name).Count;

            // With MaxInstances 2 and two sources found, the first one of that name is stopped
            // before a third is made; the count isn't recomputed afterwards.
            if (audioComponentInstance.CurrentInstances >= audioComponentInstance.MaxInstances)
            {
                AudioManager.instance.StopFirstAudioOfName(clipObject.name);
            }

            audioSourceObject = new GameObject(clipObject.name);
            AddAudioToSpawnedObject(audioSourceObject, audioComponentInstance, targetObject);

            return audioSourceObject;
        }

        public void LerpAudioSourceVolume(AudioComponentSync componentSync, float lerpTime, float newVolume)
        {
            componentSync.LerpAudioSourceVolume(lerpTime, newVolume);
        }

        public void LerpAudioSourcePitch(AudioComponentSync componentSync, float lerpTime, float newPitch)
        {
            componentSync.LerpAudioSourcePitch(lerpTime, newPitch);
        }

        //? Set up Audio clip and start playing it. Finally, return the clip length to set the appropriate destroy delay.
        public virtual float Play(GameObject audioSourceObject, GameObject clipObject)
        {
            // Without an AudioComponent, the clip plays at once with no delay, fade or seek.
            AudioComponent audioComponentInstance = clipObject.GetComponent<AudioComponent>();
            AudioSource audioSource = audioSourceObject.GetComponent<AudioSource>();

            if (audioComponentInstance != null)
            {
                audioSource.PlayDelayed(audioComponentInstance.Delay);
                if (audioComponentInstance.FadeInOnStartSound && audioComponentInstance.FadeInTime > 0)
                {
                    // Volume is zeroed just after playback is scheduled, so the lerp rises from
                    // silence to Volume over FadeInTime seconds.
                    SetAudioVolume(audioSourceObject, 0f);
                    LerpAudioSourceVolume(audioSourceObject.GetComponent<AudioComponentSync>(), audioComponentInstance.FadeInTime, audioComponentInstance.Volume);
                }

                // Starts this clip at the same relative point as the source registered as Music,
                // if there is one.
                if (audioComponentInstance.DynamicTempoSeek && !audioComponentInstance.StartFromBeginning)
                {
                    AudioSource currentMusic = null;
                    if (AudioManager.instance.InAudioDictionarylist("Music"))
                    {
                        currentMusic = AudioManager.instance.GetAudioSource("Music");
                    }
                    if (currentMusic != null)
                    {
                        audioSource.time = GetRelativeSeekPosition(currentMusic.time, currentMusic.clip.length, audioSource.clip.length);
                    }
                }

                // Pitch 0 counts as 1 to avoid dividing by zero; a 10 s clip at pitch 2 with Delay
                // 0.5 returns 10 / 2 + 0.5 = 5.5 s.
                return ((audioSource.clip.length / (audioSource.pitch != 0 ? audioSource.pitch : 1f)) + audioComponentInstance.Delay);
            }
            else
            {
                Debug.LogWarning("[AudioManagerMethodDefault::Play] AudioComponentInstance is not found *" + clipObject.name + "*!");
                audioSource.Play();
                return (audioSource.clip.length / (audioSource.pitch != 0 ? audioSource.pitch : 1f));
            }
        }

        //? Simply stop the Audio clip
        public void Stop(GameObject audioObject)
        {
            // Objects without AudioComponentSync are neither faded nor destroyed.
            AudioComponentSync componentSync = audioObject.GetComponent<AudioComponentSync>();

            if (componentSync)
            {
                LerpAudioSourceVolume(componentSync, componentSync.FadeOutTime, 0f);
                // The extra 0.1 s lets the volume lerp reach zero before the object is destroyed.
                Object.Destroy(audioObject, (componentSync.FadeOutTime + 0.1f));
            }
        }

        /// <summary>
        /// Maps the position proportionally: 30 s into a 60 s music clip becomes 30 × (40 / 60) =
        /// 20 s in a 40 s clip.
        /// </summary>
        protected float GetRelativeSeekPosition(float originalSeekPosition, float originalClipLength, float targetClipLength)
        {
            return (originalSeekPosition * (targetClipLength / originalClipLength));
        }
    }
}
