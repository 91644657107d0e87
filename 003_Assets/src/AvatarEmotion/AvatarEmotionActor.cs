using UnityEngine;
using VRPrototype.VoiceRecognition.EmotionRecognitionService;
using VRPrototype.VoiceRecognition.SpeechToTextService;
using VRPrototype.VoiceRecognition.Definitions;

namespace AvatarEmotion
{
    /// <summary>
    /// Shows the emotions recognized in the user's speech on the avatar's face: each recognized emotion fades in and out
    /// along the profile's performing curve, scaled by the profile's strengths
    /// </summary>
    public class AvatarEmotionActor : EmotionRecognitionActor
    {
        /// <summary>
        /// Loaded with Resources.Load, so the path is relative to a Resources folder and has no
        /// file extension.
        /// </summary>
        private string defaultAssetPath = "DefaultAvatarEmotionProfile";

        private EmotionFactors neutralEmotion = new EmotionFactors
        {
            neutral = 1f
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
        /// float.MaxValue means no performance is running: Update shows neutral, CurrentProgress
        /// gives 1 and GetEmotionFactors gives neutral.
        /// </summary>
        private float emotionActTime = float.MaxValue;
        private AvatarEmotionProfile emotionProfile;
        private EmotionFactors startEmotion;
        private EmotionFactors targetEmotion;

        protected override void OnRecognition(EmotionRecognizeResult result)
        {
            // A result with no analysis, or one that comes before a profile is set, is dropped.
            if (!(result.documentEmotionAnalyze || result.documentSentimentAnalyze) || emotionProfile == null)
            {
                return;
            }

            EmotionPerformingStrengths strengths = emotionProfile.PerformingStrengths;
            EmotionRecognizeEmotionScore score = result.documentEmotionScore;
            if (!result.documentEmotionAnalyze)
            {
                // a sentiment only: its positive side is joy and its negative side sadness, as the emotion players show a sentiment
                float sentiment = result.documentSentimentScore.score;
                // For example, a sentiment of 0.6 becomes joy 0.6 and sadness 0, and -0.4 becomes
                // joy 0 and sadness 0.4.
                score = new EmotionRecognizeEmotionScore { joy = Mathf.Max(sentiment, 0f), sadness = Mathf.Max(-sentiment, 0f) };
            }
            EmotionFactors recognized = new EmotionFactors
            {
                anger = score.anger * strengths.anger,
                disgust = score.disgust * strengths.disgust,
                fear = score.fear * strengths.fear,
                joy = score.joy * strengths.joy,
                sadness = score.sadness * strengths.sadness
            };
            float total = recognized.anger + recognized.disgust + recognized.fear + recognized.joy + recognized.sadness;
            // Neutral fills what the scaled emotions leave: a total of 0.7 gives 0.3, and 1 or
            // more gives 0. A neutral strength of 0 or less counts as 1.
            recognized.neutral = Mathf.Clamp01(1f - total) * (strengths.neutral > 0f ? strengths.neutral : 1f);

            // Taken before the start, target and clock are replaced, so a new result blends from
            // the face as shown now instead of jumping.
            startEmotion = GetEmotionFactors(CurrentProgress());
            targetEmotion = recognized;
            emotionActTime = 0f;
        }

        public void StartActing(AvatarEmotionProfile profile = null)
        {
            if (!isInit)
            {
                Debug.LogWarning("[AvatarEmotionActor::StartActing] emotion recognizer not init, abort...");
                return;
            }

            // A null profile keeps the current one, or loads the default the first time.
            ProfileInit(profile);
            if (!emotionRecognition.IsEnable())
            {
                emotionRecognition.StartRecognizing();
            }
            startEmotion = neutralEmotion;
            targetEmotion = neutralEmotion;
            emotionActTime = float.MaxValue;
            Debug.Log("[AvatarEmotionActor::StartActing] start acting");
        }

        public void StopActing()
        {
            if (!isInit)
            {
                Debug.LogWarning("[AvatarEmotionActor::StopActing] emotion recognizer not init, abort...");
                return;
            }

            if (emotionRecognition.IsEnable())
            {
                emotionRecognition.StopRecognizing();
            }
            // The clock is stopped before setting neutral so Update keeps the face neutral instead
            // of resuming the performance.
            emotionActTime = float.MaxValue;
            SetEmotion(neutralEmotion);
            Debug.Log("[AvatarEmotionActor::StopActing] stop acting");
        }

        private void Update()
        {
            if (emotionProfile == null)
            {
                return;
            }

            // The emotion is set before time advances, so the first frame of a performance shows
            // progress 0.
            if (emotionActTime < emotionProfile.PerformingTime)
            {
                SetEmotion(GetEmotionFactors(CurrentProgress()));
                emotionActTime += Time.deltaTime;
                return;
            }

            SetEmotion(neutralEmotion);
        }

        private float CurrentProgress()
        {
            // A performing time of 0 or less would divide by zero, so it counts as already
            // finished.
            if (emotionProfile == null || emotionProfile.PerformingTime <= 0f || emotionActTime == float.MaxValue)
            {
                return 1f;
            }
            // For example, 0.5 s into a 2 s performance gives 0.25.
            return Mathf.Clamp01(emotionActTime / emotionProfile.PerformingTime);
        }

        /// <summary>
        /// Emotion at a point of the performance: the curve goes from the start (0) to the recognized emotion and back
        /// </summary>
        private EmotionFactors GetEmotionFactors(float progress)
        {
            if (emotionProfile == null || emotionProfile.PerformingCurve == null || emotionActTime == float.MaxValue)
            {
                return neutralEmotion;
            }
            // Clamped so curve values outside 0 to 1 don't push past the start or target emotion.
            float weight = Mathf.Clamp01(emotionProfile.PerformingCurve.Evaluate(progress));
            EmotionFactors blended = (1f - weight) * startEmotion + weight * targetEmotion;
            // At the end the face is neutral, whatever the curve's last value.
            if (progress >= 1f)
            {
                return neutralEmotion;
            }
            return blended;
        }

        private void ProfileInit(AvatarEmotionProfile profile)
        {
            if (profile != null)
            {
                emotionProfile = profile;
                return;
            }

            // If the asset isn't found this stays null, and Update and OnRecognition then do
            // nothing.
            if (emotionProfile == null)
            {
                emotionProfile = Resources.Load<AvatarEmotionProfile>(defaultAssetPath);
            }
        }
    }
}
