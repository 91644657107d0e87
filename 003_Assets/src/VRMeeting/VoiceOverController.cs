using System.Collections;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Plays a voice-over clip (a guide's spoken line) in the user's language after a delay. The clips are
    /// resources under voicePath, one folder per language code (e.g. Audios/VO/en-US/FTU_CreateAvatar).
    /// </summary>
    public class VoiceOverController : MonoBehaviour
    {
        private const string DefaultLanguage = "en-US";

        [SerializeField]
        private string voicePath = "Audios/VO/";

        [SerializeField]
        private AudioSource voiceSource = null;

        private Coroutine playCoroutine;

        public bool IsPlaying
        {
            get { return voiceSource != null && voiceSource.isPlaying; }
        }

        private void Awake()
        {
            // Set up in Awake so StopVoice and IsPlaying have a source before the first PlayVoice.
            EnsureAudioSource();
        }

        /// <summary>
        /// Plays the voice named voiceName after delay seconds. is3DSound plays it from this object's position;
        /// an empty language means the current ui language.
        /// </summary>
        public void PlayVoice(string voiceName, float delay, bool is3DSound = false, string language = "")
        {
            // Any pending or playing voice stops first. A call with an empty name or a missing
            // clip therefore leaves silence.
            StopVoice();
            if (string.IsNullOrEmpty(voiceName))
            {
                return;
            }

            AudioClip clip = LoadClip(voiceName, string.IsNullOrEmpty(language) ? CurrentLanguage() : language);
            if (clip == null)
            {
                Debug.LogWarning("[VoiceOverController::PlayVoice] No voice clip: " + voiceName);
                return;
            }

            EnsureAudioSource();
            voiceSource.clip = clip;
            // 1 plays the clip fully positioned at this object; 0 plays it as flat 2D sound.
            voiceSource.spatialBlend = is3DSound ? 1f : 0f;
            // Kept so StopVoice can cancel a voice that is still waiting out its delay.
            playCoroutine = StartCoroutine(PlayAfterDelay(delay));
        }

        public void StopVoice()
        {
            if (playCoroutine != null)
            {
                StopCoroutine(playCoroutine);
                playCoroutine = null;
            }
            if (voiceSource != null && voiceSource.isPlaying)
            {
                voiceSource.Stop();
            }
        }

        private IEnumerator PlayAfterDelay(float delay)
        {
            // With a zero or negative delay the clip starts before PlayVoice returns, because a
            // coroutine runs to its first yield at once.
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            voiceSource.Play();
            // Cleared once the clip has started. From then on StopVoice stops the source directly.
            playCoroutine = null;
        }

        // The clip in the given language, else in the default language.
        private AudioClip LoadClip(string voiceName, string language)
        {
            // voicePath must end with "/". "Audios/VO/" + "de-DE" + "/" + "FTU_CreateAvatar" gives
            // "Audios/VO/de-DE/FTU_CreateAvatar", and "Audios/VO/en-US/FTU_CreateAvatar" is tried
            // next.
            AudioClip clip = Resources.Load<AudioClip>(voicePath + language + "/" + voiceName);
            if (clip == null && language != DefaultLanguage)
            {
                clip = Resources.Load<AudioClip>(voicePath + DefaultLanguage + "/" + voiceName);
            }
            return clip;
        }

        private static string CurrentLanguage()
        {
            // Falls back to en-US when no localization culture is loaded.
            if (SmartLocalization.LanguageManager.Instance != null && SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture != null)
            {
                return SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
            }
            return DefaultLanguage;
        }

        private void EnsureAudioSource()
        {
            if (voiceSource == null)
            {
                voiceSource = GetComponent<AudioSource>();
                if (voiceSource == null)
                {
                    voiceSource = gameObject.AddComponent<AudioSource>();
                }
                // Set only on a source found or added here. A source assigned in the inspector
                // keeps its own setting.
                voiceSource.playOnAwake = false;
            }
        }
    }
}
