using System.Collections.Generic;
using BRARIBEX.UnityPlugin.Vive3DSP;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Plays the app's sounds from their clip prefabs (with the spatializer set for the project) and keeps
    /// the sounds playing by name, to find or stop them.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        static AudioManager audioManager;

        public static AudioManager instance
        {
            get
            {
                // Unity's bool check also treats a destroyed manager as missing, so the scene is
                // searched again.
                if (!audioManager)
                {
                    // Null when no active AudioManager is in the scene.
                    audioManager = FindObjectOfType(typeof(AudioManager)) as AudioManager;
                }
                return audioManager;
            }
        }

        [SerializeField] AudioSpatializerSetting spatializerSetting;

        readonly Dictionary<string, List<GameObject>> audioDictionary = new Dictionary<string, List<GameObject>>();
        AudioManagerMethodDefault method;

        public AudioSpatializerSetting SpatializerSetting => spatializerSetting;

        AudioManagerMethodDefault Method
        {
            get
            {
                // Chosen once, on first use; a later change to the spatializer setting does not
                // affect this manager.
                if (method == null)
                {
                    AudioSpatializer spatializer = spatializerSetting != null ? spatializerSetting.CurrentSpatializer : AudioSpatializer.Default;
                    switch (spatializer)
                    {
                        case AudioSpatializer.Resonance: method = new AudioManagerMethodResonance(); break;
                        case AudioSpatializer.ViveCustomized: method = new AudioManagerMethodVive3D(); break;
                        default: method = new AudioManagerMethodDefault(); break;
                    }
                }
                return method;
            }
        }

        /// <summary> Plays the sound of a clip prefab at the target object; returns the playing object. </summary>
        public GameObject Play(GameObject clipObject, GameObject targetObject = null, bool is2D = false)
        {
            GameObject audioObject = Method.SpawnClipObject(clipObject, targetObject);
            if (audioObject == null)
            {
                return null;
            }
            // World position is kept while parenting, so the place set by AttachToObject stays.
            audioObject.transform.SetParent(transform, true);
            if (is2D)
            {
                Method.SetAudioTo2D(audioObject);
            }

            List<GameObject> playing;
            // Sounds are keyed by the prefab's name, so two prefabs with the same name share one
            // list and one instance limit.
            if (!audioDictionary.TryGetValue(clipObject.name, out playing))
            {
                playing = new List<GameObject>();
                audioDictionary[clipObject.name] = playing;
            }
            playing.Add(audioObject);

            float length = Method.Play(audioObject, clipObject);
            AudioComponent audioComponent = clipObject.GetComponent<AudioComponent>();
            // Looping sounds are not destroyed here; they stay until stopped by name.
            if (audioComponent == null || !audioComponent.Loop)
            {
                // Example: a 4 s clip at pitch 2 with a 0.5 s delay is destroyed after 2.5 s.
                Destroy(audioObject, length);
            }
            return audioObject;
        }

        // The objects of a sound that still play.
        List<GameObject> Playing(string audioName)
        {
            List<GameObject> playing;
            if (audioName == null || !audioDictionary.TryGetValue(audioName, out playing))
            {
                // A new empty list for unknown or null names, so changing it never touches the
                // dictionary.
                return new List<GameObject>();
            }
            // Destroyed objects compare equal to null in Unity, so finished sounds are pruned from
            // the stored list.
            playing.RemoveAll(obj => obj == null);
            return playing;
        }

        public bool InAudioDictionarylist(string audioName)
        {
            return Playing(audioName).Count > 0;
        }

        public AudioSource GetAudioSource(string audioName)
        {
            List<GameObject> playing = Playing(audioName);
            return playing.Count > 0 ? playing[0].GetComponent<AudioSource>() : null;
        }

        public List<AudioSource> GetAllAudioSources(string audioName)
        {
            List<AudioSource> sources = new List<AudioSource>();
            foreach (GameObject obj in Playing(audioName))
            {
                AudioSource source = obj.GetComponent<AudioSource>();
                if (source != null)
                {
                    sources.Add(source);
                }
            }
            return sources;
        }

        public void StopFirstAudioOfName(string audioName)
        {
            List<GameObject> playing = Playing(audioName);
            if (playing.Count > 0)
            {
                Method.Stop(playing[0]);
                // Untracked at once, though the object lives on until its fade-out ends.
                playing.RemoveAt(0);
            }
        }

        public void StopAllAudiosOfName(string audioName)
        {
            foreach (GameObject obj in Playing(audioName).ToArray())
            {
                Method.Stop(obj);
            }
            // Objects still fading out are no longer tracked under this name.
            audioDictionary.Remove(audioName);
        }

        public void StopAllAudio()
        {
            // Keys are copied because StopAllAudiosOfName removes entries during the loop.
            foreach (string audioName in new List<string>(audioDictionary.Keys))
            {
                StopAllAudiosOfName(audioName);
            }
        }
    }
}
