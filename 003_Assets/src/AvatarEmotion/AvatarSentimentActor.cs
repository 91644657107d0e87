/*
 * Turns speech sentiment into a timed facial animation, using the base recognizer fixed to Google
 * natural-language sentiment, Google non-streaming speech-to-text and US English. Each result
 * carrying a document sentiment rebuilds a curve from the profile and restarts a timer. Update
 * evaluates that curve over the profile's PerformingTime and sends the score to the player each
 * frame. Once the time is up it keeps sending the neutral score 0. InitRecognizer must have
 * succeeded before StartActing, which sets the profile and starts recognition.
 */
using UnityEngine;
using VRPrototype.VoiceRecognition.EmotionRecognitionService;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRPrototype.VoiceRecognition.Utilities;
using VRPrototype.VoiceRecognition.Definitions;

namespace AvatarEmotion
{
    public class AvatarSentimentActor : EmotionRecognitionActor
    {
        /// <summary>
        /// Resources path of the profile used when StartActing receives none.
        /// </summary>
        private string defaultAssetPath = "DefaultAvatarEmotionProfile";

        private SentimentFactors defaultSentiment = new SentimentFactors
        {
            score = 0f
        };

        protected override EmotionRecognitionMethod recognitionMethod
        {
            get { return EmotionRecognitionMethod.GoogleNaturalLanguageProcessing; }
        }

        protected override SpeechToTextRecognitionMethod speechToTextMethod
        {
            get { return SpeechToTextRecognitionMethod.GoogleNonStreaming; }
        }

        protected override LanguageCode language
        {
            get { return LanguageCode.en_US; }
        }

        /// <summary>
        /// Seconds since the last result; a value at or above PerformingTime means the curve has
        /// finished.
        /// </summary>
        private float sentimentActTime;
        private AvatarEmotionProfile emotionProfile;
        /// <summary>
        /// Last score sent, used as the start of the next curve so that a new result blends from
        /// what the face shows now.
        /// </summary>
        private SentimentFactors currentSentiment;
        private AnimationCurve sentimentCurve;

        protected override void OnRecognition(EmotionRecognizeResult result)
        {
            // Results without a document-level sentiment leave the running animation untouched.
            if (!result.documentSentimentAnalyze)
            {
                return;
            }

            sentimentActTime = 0f;
            SetCurve(ref sentimentCurve, currentSentiment.score, result.documentSentimentScore.score);
        }

        public void StartActing(AvatarEmotionProfile profile = null)
        {
            if (!isInit)
            {
                Debug.LogWarning($"[AvatarSentimentActor::StartActing] emotion recognizer not init, abort...");
                return;
            }

            ProfileInit(profile);
            RecognizerStart();
            // Starting at PerformingTime makes Update send the default score instead of evaluating
            // sentimentCurve, which stays null until the first result arrives.
            sentimentActTime = emotionProfile.PerformingTime;
            Debug.Log($"[AvatarSentimentActor::StartActing] start acting");
        }

        public void StopActing()
        {
            if (!isInit)
            {
                Debug.LogWarning($"[AvatarSentimentActor::StopActing] emotion recognizer not init, abort...");
                return;
            }

            RecognizerStop();
            Debug.Log($"[AvatarSentimentActor::StopActing] stop acting");
        }

        private void Update()
        {
            if (emotionProfile == null)
            {
                return;
            }

            if (sentimentActTime < emotionProfile.PerformingTime)
            {
                // Progress is elapsed time over duration, clamped: with PerformingTime 2 and 0.5 s
                // elapsed, the curve is read at 0.25. A PerformingTime of 0 or less skips the
                // curve altogether.
                currentSentiment = GetSentimentFactors(Mathf.Clamp01(sentimentActTime / emotionProfile.PerformingTime));
                SetSentiment(currentSentiment);
                sentimentActTime += Time.deltaTime;
                return;
            }

            currentSentiment = defaultSentiment;
            SetSentiment(defaultSentiment);
        }

        private void ProfileInit(AvatarEmotionProfile profile)
        {
            // An explicit profile always replaces the current one. Without it, a profile already
            // set is kept, and only an empty slot is filled from Resources.
            if (profile != null)
            {
                emotionProfile = profile;
                return;
            }

            if (emotionProfile == null)
            {
                emotionProfile = Resources.Load<AvatarEmotionProfile>(defaultAssetPath);
            }
        }

        private void RecognizerStart()
        {
            // Checking IsEnable stops repeated StartActing calls from starting the recognizer
            // again.
            if (!emotionRecognition.IsEnable())
            {
                emotionRecognition.StartRecognizing();
                Debug.Log($"[AvatarSentimentActor] recognizer started");
            }
        }

        private void RecognizerStop()
        {
            if (emotionRecognition.IsEnable())
            {
                emotionRecognition.StopRecognizing();
                Debug.Log($"[AvatarEmotionActor] recognizer stopped");
            }
        }

        /// <summary>
        /// Takes a copy of the profile curve's keys, so the profile itself is not altered. It pins
        /// the first key to initialWeight and scales every later key by factor. With keys 0, 1, 0,
        /// a current score of 0.2 and a new score of -0.8, the result is 0.2, -0.8, 0. Keyframe is
        /// a struct, so each edited copy must be written back into the array.
        /// </summary>
        private void SetCurve(ref AnimationCurve animationCurve, float initialWeight, float factor)
        {
            var keyframes = emotionProfile.PerformingCurve.keys;
            var keyframe = keyframes[0];
            keyframe.value = initialWeight;
            keyframes[0] = keyframe;

            for (int i = 1; i < keyframes.Length; i++)
            {
                keyframe = keyframes[i];
                keyframe.value *= factor;
                keyframes[i] = keyframe;
            }

            animationCurve = new AnimationCurve(keyframes);
        }

        private SentimentFactors GetSentimentFactors(float progress)
        {
            return new SentimentFactors
            {
                score = sentimentCurve.Evaluate(progress)
            };
        }
    }
}
