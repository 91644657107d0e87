/*
 * Plays spawned sounds through a Vive3DSPAudioSource placed beside a plain AudioSource. It reaches
 * the underlying Unity source through the component's audioSource property for volume, seek, pitch
 * and clip length. AddAudioToSpawnedObject builds the components in a fixed order and uses
 * AudioComponentVive3DSync instead of the base sync component. Play mirrors the default flow but
 * starts playback at once rather than after Delay.
 */
using BRARIBEX.UnityPlugin.Vive3DSP;
using UnityEngine;


namespace CommonComponent
{
    public class AudioManagerMethodVive3D : AudioManagerMethodDefault
    {
        public override void SetAudioTo2D(GameObject clipObjectInstance)
        {
            // Set spatialBlend to 0 in order to disable 3dSPL extension
            clipObjectInstance.GetComponent<Vive3DSPAudioSource>().audioSource.spatialBlend = 0;
            // spatialize is cleared on the plain AudioSource as well, so the object no longer goes
            // through the spatializer.
            clipObjectInstance.GetComponent<AudioSource>().spatialize = false;
        }

        protected override void SetAudioVolume(GameObject clipObjectInstance, float volume)
        {
            // Play's fade-in reaches this override, so the zeroed volume lands on the Vive3DSP
            // component's audioSource.
            clipObjectInstance.GetComponent<Vive3DSPAudioSource>().audioSource.volume = volume;
        }

        public override float Play(GameObject audioSourceObject, GameObject clipObject)
        {
            // Both branches dereference this component, so the spawned object must have been built
            // by this class's AddAudioToSpawnedObject.
            Vive3DSPAudioSource vive3DSPAudioSource = audioSourceObject.GetComponent<Vive3DSPAudioSource>();

            AudioComponent audioComponentInstance = clipObject.GetComponent<AudioComponent>();
            if (audioComponentInstance != null)
            {
                vive3DSPAudioSource.Play();// NOTE: No delayed play for 3D audio. It was affecting intro cinemachine, causing false 3D positioning;
                if (audioComponentInstance.FadeInOnStartSound && audioComponentInstance.FadeInTime > 0)
                {
                    SetAudioVolume(audioSourceObject, 0f);
                    LerpAudioSourceVolume(audioSourceObject.GetComponent<AudioComponentSync>(), audioComponentInstance.FadeInTime, audioComponentInstance.Volume);
                }

                if (audioComponentInstance.DynamicTempoSeek && !audioComponentInstance.StartFromBeginning)
                {
                    AudioSource currentMusic = null;
                    if (AudioManager.instance.InAudioDictionarylist("Music"))
                    {
                        currentMusic = AudioManager.instance.GetAudioSource("Music");
                    }
                    if (currentMusic != null)
                    {
                        // The seek is applied to the wrapped source after Play, using the same
                        // proportional mapping as the default variant.
                        vive3DSPAudioSource.audioSource.time = GetRelativeSeekPosition(currentMusic.time, currentMusic.clip.length, vive3DSPAudioSource.audioSource.clip.length);
                    }
                }

                // Delay is still added to the returned length even though playback above isn't
                // delayed; a 12 s clip at pitch 1 with Delay 2 returns 14 s.
                return ((vive3DSPAudioSource.audioSource.clip.length / (vive3DSPAudioSource.audioSource.pitch != 0 ? vive3DSPAudioSource.audioSource.pitch : 1f)) + audioComponentInstance.Delay);
            }
            else
            {
                Debug.LogWarning("[Play_3DSP] AudioComponentInstance is not found *" + clipObject.name + "*!");
                vive3DSPAudioSource.Play();
                return (vive3DSPAudioSource.audioSource.clip.length / (vive3DSPAudioSource.audioSource.pitch != 0 ? vive3DSPAudioSource.audioSource.pitch : 1f));
            }
        }

        protected override void AddAudioToSpawnedObject(GameObject clipObjectInstance, AudioComponent audioComponentInstance, GameObject targetObject)
        {
            clipObjectInstance.AddComponent<AudioSource>();

            //! NOTE: The Vive3DSPAudioSource behaviour is temporarily disabled while the sync component is added and initialized, then enabled again.

            Behaviour halo = clipObjectInstance.AddComponent<Vive3DSPAudioSource>();
            halo.enabled = false;
            AudioComponentVive3DSync audioComponentSync = clipObjectInstance.AddComponent<AudioComponentVive3DSync>();

            audioComponentSync.InitializeAudioSource(audioComponentInstance);
            audioComponentSync.AttachToObject(targetObject);
            halo.enabled = true;
        }
    }
}
