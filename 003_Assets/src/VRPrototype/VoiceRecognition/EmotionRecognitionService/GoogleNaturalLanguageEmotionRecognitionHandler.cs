using System.Collections;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    /// Emotion recognition by natural language processing: each text the speech to text recognizes is sent to the natural
    /// language service (Google Cloud Natural Language, documents:analyzeSentiment), whose sentiment of the whole text and
    /// of each sentence is the recognized emotion
    /// </summary>
    public class GoogleNaturalLanguageEmotionRecognitionHandler : STTEmotionRecognitionHandler
    {
        // the service's address, from the server setting (naturalLanguageUrl)
        internal static string serviceUrl = string.Empty;

        /// <summary>
        /// SetEmotionRecognitionLanguage rejects any language not listed here and keeps the
        /// previous one.
        /// </summary>
        private readonly LanguageCode[] supportedLanguages =
        {
            LanguageCode.en_US, LanguageCode.zh_CN, LanguageCode.zh_TW, LanguageCode.de_DE, LanguageCode.fr_FR, LanguageCode.ja_JP, LanguageCode.ko_KR
        };

        private LanguageCode language = LanguageCode.en_US;

        protected override void AnalyzeSpeechDocument(string speechDocument, float confidence)
        {
            // Blank or whitespace texts are never sent, so no result or callback follows for them.
            if (!string.IsNullOrWhiteSpace(speechDocument))
            {
                // Each text gets its own request. Responses can finish, and invoke the callback,
                // in a different order than the texts arrived.
                StartCoroutine(AnalyzeSentiment(speechDocument));
            }
        }

        private IEnumerator AnalyzeSentiment(string text)
        {
            // The language tag is the enum name with '_' turned into '-', so ja_JP is sent as
            // "ja-JP".
            var request = new JObject
            {
                ["document"] = new JObject { ["type"] = "PLAIN_TEXT", ["content"] = text, ["language"] = language == LanguageCode.en_US ? "en-US" : language.ToString().Replace('_', '-') },
                ["encodingType"] = "UTF8",
            };
            using (var www = new UnityWebRequest(serviceUrl, "POST"))
            {
                www.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(request.ToString())) { contentType = "application/json" };
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");
                yield return www.SendWebRequest();

                // A failed request is only logged, so subscribers never hear about it.
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.LogErrorFormat("[GoogleNaturalLanguageEmotionRecognitionHandler::AnalyzeSentiment] {0}: {1}", www.error, www.downloadHandler.text);
                    yield break;
                }
                // A body that does not parse as a JSON object throws here, which ends this
                // coroutine without a callback.
                JObject response = JObject.Parse(www.downloadHandler.text);
                // Only sentiment is filled in. The emotion flags stay false and the emotion scores
                // stay zero. A missing "sentences" array gives an empty array.
                var result = new EmotionRecognizeResult
                {
                    analyzedDocument = text,
                    languageCode = language,
                    documentSentimentAnalyze = true,
                    documentSentimentScore = Sentiment(response["documentSentiment"]),
                    sentenceAnalysis = (response["sentences"] as JArray ?? new JArray()).Select(s => new EmotionRecognizeSentenceAnalysis
                    {
                        sentence = (string)s["text"]?["content"],
                        sentenceSentimentAnalyze = true,
                        sentimentScore = Sentiment(s["sentiment"]),
                    }).ToArray(),
                };
                // Skipped when nothing is subscribed, for example when the last callback was
                // removed while the request was in flight.
                onEmotionRecognizeCallback?.Invoke(result);
            }
        }

        private static EmotionRecognizeSentimentScore Sentiment(JToken sentiment)
        {
            // A missing sentiment or score counts as 0, which is labeled neutral.
            float score = (float?)sentiment?["score"] ?? 0f;
            return new EmotionRecognizeSentimentScore { score = score, label = score > 0f ? "positive" : score < 0f ? "negative" : "neutral" };
        }

        protected override bool SetEmotionRecognitionLanguage(LanguageCode language)
        {
            if (!IsEmotionRecognitionLanguageSupport(language))
            {
                return false;
            }
            this.language = language;
            return true;
        }

        protected override LanguageCode GetEmotionRecognitionCurrentLanguage()
        {
            return language;
        }

        protected override LanguageCode[] GetEmotionRecognitionSupportedLanguages()
        {
            return supportedLanguages;
        }

        protected override bool IsEmotionRecognitionLanguageSupport(LanguageCode queryLanguage)
        {
            return supportedLanguages.Contains(queryLanguage);
        }
    }
}
