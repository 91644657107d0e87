/*
 * Drives the scene manager's default emotion recognition from the keyboard and logs each result it
 * delivers. Start subscribes OnRecognition to the default recognition. Update then starts
 * recognizing while Space is held, stops it once Space is released, and logs whenever the
 * handler's running state changes. OnRecognition builds one multi-line string from a result,
 * adding only the sections the result flags as analyzed. The manager fills DefaultRecognition only
 * when its createDefaultMachine option is set and registration succeeds; otherwise it stays null.
 */
using UnityEngine;

using VRPrototype.VoiceRecognition.Utilities;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService.Example
{
    public class EmotionRecognitionExample : MonoBehaviour
    {
        /// <summary>
        /// Last running state seen, so a change is logged once per transition rather than on every
        /// frame.
        /// </summary>
        private bool isHandlerRunning = false;
        // Start is called before the first frame update
        void Start()
        {
            // start
            SceneMonoSingleton<EmotionRecognitionManager>.Instance.DefaultRecognition.RegisterCallback(new System.Action<EmotionRecognizeResult>(OnRecognition));
        }

        // Update is called once per frame
        void Update()
        {
            // GetKey is true on every frame the key is held, so the IsEnable checks below keep
            // start and stop from being requested again each frame.
            if (Input.GetKey(KeyCode.Space))
            {
                if (!SceneMonoSingleton<EmotionRecognitionManager>.Instance.DefaultRecognition.IsEnable())
                {
                    SceneMonoSingleton<EmotionRecognitionManager>.Instance.DefaultRecognition.StartRecognizing();
                    Debug.Log("[EmotionRecognitionExample] recognizer started");
                }

            }
            else
            {
                if (SceneMonoSingleton<EmotionRecognitionManager>.Instance.DefaultRecognition.IsEnable())
                {
                    SceneMonoSingleton<EmotionRecognitionManager>.Instance.DefaultRecognition.StopRecognizing();
                    Debug.Log("[EmotionRecognitionExample] recognizer stopped");
                }

            }

            // check recognition whether is running
            if (isHandlerRunning != SceneMonoSingleton<EmotionRecognitionManager>.Instance.DefaultRecognition.IsHandlerRunning())
            {
                // cache new status, test purpose
                isHandlerRunning = SceneMonoSingleton<EmotionRecognitionManager>.Instance.DefaultRecognition.IsHandlerRunning();

                // check
                Debug.Log("[EmotionRecognitionExample] recognizer handler status changed: " + isHandlerRunning.ToString());
            }
        }

        // emotion recognize 
        private void OnRecognition(EmotionRecognizeResult result)
        {
            string info = "";

            // The analyzed text, language and both document flags are always logged; the next two
            // sections depend on those flags.
            info += string.Format("\n Overall Info: \n\t analyzed_doc: {0} " +
                "\n\t language: {1} \n\t sentimentSupport: {2} \n\t emotionSupport: {3}",
                result.analyzedDocument, result.languageCode, result.documentSentimentAnalyze, result.documentEmotionAnalyze);

            if (result.documentSentimentAnalyze)
            {
                info += string.Format("\n\n Document Sentiment: \n\t Label: {0} \n\t Score: {1}",
                    result.documentSentimentScore.label, result.documentSentimentScore.score);
            }

            if (result.documentEmotionAnalyze)
            {
                info += string.Format("\n\n Document Emotion: \n\t Anger: {0} \n\t Disgust: {1} \n\t Fear: {2} \n\t Joy: {3} \n\t Sadness: {4}",
                    result.documentEmotionScore.anger, result.documentEmotionScore.disgust, result.documentEmotionScore.fear, result.documentEmotionScore.joy, result.documentEmotionScore.sadness);
            }

            // A null or empty sentence array skips the whole per-sentence section.
            if (result.sentenceAnalysis != null && result.sentenceAnalysis.Length > 0)
            {
                info += string.Format("\n\n SentenceAnalysis, length:{0}", result.sentenceAnalysis.Length);

                // Each sentence is listed by index with its text.
                for (int index = 0; index < result.sentenceAnalysis.Length; ++index)
                {
                    info += string.Format("\n\t Index: {0} \n\t\t Sentence: {1}",
                        index, result.sentenceAnalysis[index].sentence);

                    // Sentence-level flags are checked on their own and do not depend on the
                    // document-level flags above.
                    if (result.sentenceAnalysis[index].sentenceSentimentAnalyze)
                    {
                        info += string.Format("\n\t\t Sentiment: \n\t\t\t Label: {0} \n\t\t\t Score: {1}",
                            result.sentenceAnalysis[index].sentimentScore.label, result.sentenceAnalysis[index].sentimentScore.score);
                    }

                    if (result.sentenceAnalysis[index].sentenceEmotionAnalyze)
                    {
                        info += string.Format("\n\t\t Emotion: \n\t\t\t Anger: {0} \n\t\t\t Disgust: {1} \n\t\t\t Fear: {2} \n\t\t\t Joy: {3} \n\t\t\t Sadness: {4}",
                            result.sentenceAnalysis[index].emotionScore.anger, result.sentenceAnalysis[index].emotionScore.disgust, result.sentenceAnalysis[index].emotionScore.fear,
                            result.sentenceAnalysis[index].emotionScore.joy, result.sentenceAnalysis[index].emotionScore.sadness);
                    }

                }
            }
            // The whole result goes out as a single log entry per callback.
            Debug.LogFormat("[EmotionRecognitionExample] OnRecognition: {0}", info);
        }
    }
}
