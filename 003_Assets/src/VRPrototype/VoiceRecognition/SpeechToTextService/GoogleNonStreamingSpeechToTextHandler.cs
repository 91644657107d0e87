/*
 * Sends recorded audio clips to the Google Cloud Speech-to-Text v1p1beta1 recognize endpoint as
 * one JSON POST and turns the reply into a SpeechToTextRecognizeResult. The current language code,
 * the optional alternative codes and the inherited keyword list live in fields, and each request
 * coroutine reads them when it builds the "config" object, so language and keyword changes only
 * affect requests started afterwards. The API key is read in encrypted form on awake and decrypted
 * by whichever request first finds serviceKey empty; it is then appended to the URL as the "key"
 * query parameter. Progress goes out through the status callback and transcripts through the
 * result callback, while isProcessing marks a request in flight.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.Networking;
using VRPrototype.VoiceRecognition.Utilities;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Non-streaming handler whose overrides supply the language mapping, the keyword support flag
    /// and the two audio entry points the base class exposes.
    /// </summary>
    public class GoogleNonStreamingSpeechToTextHandler : NonStreamingSpeechToTextHandler
    {
        /// <summary>
        /// List returned by GetSupprtedLanguages and checked by IsLanguageSupport; SetLanguage and
        /// SetAlternativeLanguage also map ru_RU, which this array does not contain.
        /// </summary>
        private LanguageCode[]              supportLanguages = new LanguageCode[] 
        {   LanguageCode.en_US, LanguageCode.zh_CN, LanguageCode.zh_TW, 
            LanguageCode.de_DE, LanguageCode.fr_FR, LanguageCode.ja_JP, 
            LanguageCode.ko_KR

        };
        /// <summary>
        /// Base endpoint; workingServiceUrl is this plus "?key=" plus serviceKey.
        /// </summary>
        internal static string              serviceUrl = @"https://speech.googleapis.com/v1p1beta1/speech:recognize/";
        private string                      serviceApiKeyParameter = "key";
        /// <summary>
        /// Encrypted form copied from the license data on awake; it becomes usable as serviceKey
        /// only after DecryptString2.
        /// </summary>
        private string                      encryptedServiceKey = "";
        /// <summary>
        /// Stays empty until a request coroutine decrypts it, and that emptiness is the test both
        /// coroutines use to decide whether to decrypt.
        /// </summary>
        private string                      serviceKey = "";
        /// <summary>
        /// Built on awake while serviceKey is still empty, so it ends in "key=" until a request
        /// coroutine rebuilds it with the decrypted key.
        /// </summary>
        private string                      workingServiceUrl = "";

        /// <summary>
        /// Names of fields inside the request's config object; their values come from the clip's
        /// frequency and from the language fields below.
        /// </summary>
        private string                      jsonConfigSampleRateFieldKey = "sampleRateHertz";
        private string                      jsonConfigLanguageCodeFieldKey = "languageCode";
        private string                      jsonConfigAlterLanguageCodeFieldKey = "alternativeLanguageCodes";

        //this value should match to jsonConfigLanguageCodeFieldValue when using jsonConfigAlterLanguageCodeFieldValue
        //https://cloud.google.com/speech-to-text/docs/languages
        private string                      jsonConfigLanguageCodeFieldValue = "en-US";
        /// <summary>
        /// Written only by SetAlternativeLanguage; when null or empty the request carries no
        /// alternativeLanguageCodes field.
        /// </summary>
        private string[]                     jsonConfigAlterLanguageCodeFieldValue;

        /// <summary>
        /// Keyword fields are added to config only when keywordList has entries.
        /// </summary>
        private string                      jsonConfigPhrasesFieldKey = "phrases";
        private string                      jsonConfigSpeechContextFieldKey = "speechContexts";
        private string                      jsonConfigEnableWorldTimeOffsetsFieldKey = "enableWordTimeOffsets";

        private string                      jsonAudioContentKey = "content";

        /// <summary>
        /// Top-level request shape is {"config": {...}, "audio": {"content": base64}}.
        /// </summary>
        private string                      jsonRequestConfigFieldKey = "config";
        private string                      jsonRequestAudioFieldKey = "audio";

        /// <summary>
        /// An "error" object in the reply is read for its numeric code and message by
        /// GetErrorResponse.
        /// </summary>
        private string                      jsonResponseErrorFieldKey = "error";
        private string                      jsonResponseErrorCodeFieldKey = "code";
        private string                      jsonResponseErrorMessageFieldKey = "message";

        /// <summary>
        /// Transcripts are read from results[0].alternatives[i], each with a transcript and a
        /// confidence.
        /// </summary>
        private string                      jsonResponseResultsFieldKey = "results";
        private string                      jsonResponseAlternativeFieldKey = "alternatives";
        private string                      jsonResponseTranscriptFieldKey = "transcript";
        private string                      jsonResponseTranscriptConfidenceFieldKey = "confidence";


        //avoid frequently recognize
        private bool                        isProcessing = false;
        /// <summary>
        /// Handle of a running WaitProcessing coroutine; WaitProcessing sets it back to null when
        /// it finishes.
        /// </summary>
        private Coroutine                   waitProcessCoroutine = null;
        /// <summary>
        /// First-in first-out list: WaitProcessing takes index 0 and removes it after starting it.
        /// </summary>
        private List<SpeechToTextTask>      needToProcessQueue = new List<SpeechToTextTask>();

        protected override void OnHandlerAwake()
        {
            base.OnHandlerAwake();
            // Only the encrypted key is fetched here; decryption waits until the first request
            // needs it.
            encryptedServiceKey = VRMeeting.VRMeetingLicenseManager.Instance.LicenseData.googleS2T.nonStreamingAuth;
            workingServiceUrl = serviceUrl + "?" + serviceApiKeyParameter + "=" + serviceKey;
        }

        /// <summary>
        /// Nothing to set up, because the key and URL are resolved lazily inside the request
        /// coroutines.
        /// </summary>
        public override void Init() { }
        public override bool IsInitialized()
        {
            return true;
        }

        /// <summary>
        /// Keywords are supported by sending them as speechContexts phrases in each request.
        /// </summary>
        public override bool IsSupportKeywordRecognize()
        {
            return true;
        }

        /// <summary>
        /// Maps the enum to the code string sent as languageCode, e.g. zh_TW gives "zh-TW" and
        /// zh_CN gives "zh"; any unmapped value resets to "en-US" and returns false.
        /// </summary>
        public override bool SetLanguage(LanguageCode language)
        {
            switch (language)
            {
                case LanguageCode.en_US:
                    jsonConfigLanguageCodeFieldValue = "en-US";
                    return true;
                case LanguageCode.zh_CN:
                    jsonConfigLanguageCodeFieldValue = "zh";
                    return true;
                case LanguageCode.zh_TW:
                    jsonConfigLanguageCodeFieldValue = "zh-TW";
                    return true;
                case LanguageCode.de_DE:
                    jsonConfigLanguageCodeFieldValue = "de-DE";
                    return true;
                case LanguageCode.fr_FR:
                    jsonConfigLanguageCodeFieldValue = "fr-FR";
                    return true;
                case LanguageCode.ja_JP:
                    jsonConfigLanguageCodeFieldValue = "ja-JP";
                    return true;
                case LanguageCode.ko_KR:
                    jsonConfigLanguageCodeFieldValue = "ko-KR";
                    return true;
                case LanguageCode.ru_RU:
                    jsonConfigLanguageCodeFieldValue = "ru-RU";
                    return true;
                default:
                    jsonConfigLanguageCodeFieldValue = "en-US";
                    return false;
            }
        }

        /// <summary>
        /// Replaces the alternative language codes sent with later requests; a null list clears
        /// them.
        /// </summary>
        public override void SetAlternativeLanguage(List<LanguageCode> languages)
        {
            List<string> languageCodeList = new List<string>();
            languageCodeList.Clear();
            if (null != languages)
            {
                for (int i = 0; i < languages.Count; ++i)
                {
                    switch (languages[i])
                    {
                        case LanguageCode.en_US:
                            languageCodeList.Add("en-US");
                            break;
                        case LanguageCode.zh_CN:
                            languageCodeList.Add("zh");
                            break;
                        case LanguageCode.zh_TW:
                            languageCodeList.Add("zh-TW");
                            break;
                        case LanguageCode.de_DE:
                            languageCodeList.Add("de-DE");
                            break;
                        case LanguageCode.fr_FR:
                            languageCodeList.Add("fr-FR");
                            break;
                        case LanguageCode.ja_JP:
                            languageCodeList.Add("ja-JP");
                            break;
                        case LanguageCode.ko_KR:
                            languageCodeList.Add("ko-KR");
                            break;
                        case LanguageCode.ru_RU:
                            languageCodeList.Add("ru-RU");
                            break;
                        // Unmapped codes are skipped, so [ja_JP, Unknown] yields ["ja-JP"].
                        default:
                            break;
                    }
                }
            } 
            else
            {
                jsonConfigAlterLanguageCodeFieldValue = null;
                // should clear
                return;
            }
            // When none of the given languages map, the previously stored array is left unchanged.
            if (languageCodeList.Count > 0)
            {
                jsonConfigAlterLanguageCodeFieldValue = languageCodeList.ToArray();
            }
        }

        /// <summary>
        /// Reverses SetLanguage's mapping from the stored code string, so "zh" comes back as zh_CN;
        /// any other string gives Unknown.
        /// </summary>
        public override LanguageCode GetCurrentLanguage()
        {
            switch (jsonConfigLanguageCodeFieldValue)
            {
                case "en-US":
                    return LanguageCode.en_US;
                case "zh":
                    return LanguageCode.zh_CN;
                case "zh-TW":
                    return LanguageCode.zh_TW;
                case "de-DE":
                    return LanguageCode.de_DE;
                case "fr-FR":
                    return LanguageCode.fr_FR;
                case "ja-JP":
                    return LanguageCode.ja_JP;
                case "ko-KR":
                    return LanguageCode.ko_KR;
                case "ru-RU":
                    return LanguageCode.ru_RU;
                default:
                    return LanguageCode.Unknown;
            }
        }

        public override LanguageCode[] GetSupprtedLanguages()
        {
            return supportLanguages;
        }

        public override bool IsLanguageSupport(LanguageCode queryLanguage)
        {
            // Checked against supportLanguages only, via LINQ Contains.
            if (supportLanguages.Contains(queryLanguage))
            {
                return true;
            }
            return false;
        }

        protected override void ProcessAudioToText(AudioClip audioClip, Action<SpeechToTextRecognizeResult> processedResultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyStatusCallback)
        {
            // Sends the given clip directly, without the copy that the Ex path makes.
            StartCoroutine(ProcessAudioToTextCoroutine(audioClip, processedResultCallback, notifyStatusCallback));
        }

        /// <summary>
        /// Wraps the inputs in a SpeechToTextTask and then starts the request immediately with that
        /// task's fields, not through needToProcessQueue.
        /// </summary>
        protected override void ProcessAudioToTextEx(AudioClip audioClip, Action<SpeechToTextRecognizeResult> processedResultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyStatusCallback)
        {
            // wrap input data
            SpeechToTextTask waitTask = new SpeechToTextTask(audioClip, processedResultCallback, notifyStatusCallback);
            ExecuteAudioToTextCoroutine(waitTask.sourceAudioClip, waitTask.resultCb, waitTask.notifyCb);
        }

        private void ExecuteAudioToTextCoroutine(AudioClip inAudioClip, Action<SpeechToTextRecognizeResult> inResultCb, Action<SpeechToTextHandlerProcessingResponse> inNotifyCb)
        {
            Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ExecuteAudioToTextCoroutine]");
            StartCoroutine(ProcessAudioToTextCoroutineEx(inAudioClip, inResultCb, inNotifyCb));
        }

        /// <summary>
        /// Polls once per frame until isProcessing turns false, then starts at most one queued task
        /// and exits.
        /// </summary>
        private IEnumerator WaitProcessing()
        {
            while(true == isProcessing)
            {
                yield return null;
            }

            if (needToProcessQueue.Count > 0)
            {
                SpeechToTextTask task = needToProcessQueue[0];
                // Starting the coroutine runs it up to its first yield, so isProcessing is already
                // true again before the task is removed from the queue.
                ExecuteAudioToTextCoroutine(task.sourceAudioClip, task.resultCb, task.notifyCb);
                needToProcessQueue.RemoveAt(0);
            } else
            {
                Debug.Log("[GoogleNonStreamingSpeechToTextHandler::WaitProcessing] no task in queue");
            }
            // Clearing the handle lets callers tell that no waiter is running any more.
            waitProcessCoroutine = null;
            yield break;
        }

        /// <summary>
        /// Ex request path: copies the clip, builds and sends the request, reports status and a
        /// result, destroys the copy and clears isProcessing on both exit paths.
        /// </summary>
        private IEnumerator ProcessAudioToTextCoroutineEx(AudioClip inCombinedAudio, Action<SpeechToTextRecognizeResult> inResultCb, Action<SpeechToTextHandlerProcessingResponse> inNotifyCb)
        {
            Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] coroutine started");
            // Set before any work so WaitProcessing keeps waiting until this request has finished.
            isProcessing = true;
            {
                // Private copy of the clip, destroyed at the end of this coroutine; the request is
                // built only from the copy.
                AudioClip tempDupAudio = AudioClip.Create("recTest", inCombinedAudio.samples, inCombinedAudio.channels, inCombinedAudio.frequency, false);
                // Interleaved buffer holding every channel, e.g. 16000 samples in stereo needs
                // 32000 floats.
                float[] soundData = new float[inCombinedAudio.samples * inCombinedAudio.channels];
                // If GetData fails, the copy is sent with whatever data it was created with.
                if (true == inCombinedAudio.GetData(soundData, 0))
                {
                    tempDupAudio.SetData(soundData, 0);
                }

                // Decrypts the key once and rebuilds the URL; later requests skip this while
                // serviceKey is non-empty.
                if (true == string.IsNullOrEmpty(serviceKey))
                {
                    Debug.Log("[GoogleNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Service key is empty, try to setup it");
                    serviceKey = VRMeeting.VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString2(encryptedServiceKey);
                    workingServiceUrl = serviceUrl + "?" + serviceApiKeyParameter + "=" + serviceKey;
                }

                UnityWebRequest www = new UnityWebRequest(workingServiceUrl, "POST");

                JSONObject requestJSON = new JSONObject();
                JSONObject config = new JSONObject();
                // Frequency is sent as a string, e.g. 16000 becomes "16000".
                config.AddField(jsonConfigSampleRateFieldKey, tempDupAudio.frequency.ToString());
                config.AddField(jsonConfigLanguageCodeFieldKey, jsonConfigLanguageCodeFieldValue);

                // Only non-empty codes go into the array, and the field is added only when the
                // stored array has entries.
                if (null != jsonConfigAlterLanguageCodeFieldValue && jsonConfigAlterLanguageCodeFieldValue.Length > 0)
                {
                    JSONObject altLanguageCodes = new JSONObject(JSONObject.Type.ARRAY);
                    for (int i = 0; i < jsonConfigAlterLanguageCodeFieldValue.Length; ++i)
                    {
                        if (false == string.IsNullOrEmpty(jsonConfigAlterLanguageCodeFieldValue[i]))
                        {
                            altLanguageCodes.Add(jsonConfigAlterLanguageCodeFieldValue[i]);
                        }
                    }
                    config.AddField(jsonConfigAlterLanguageCodeFieldKey, altLanguageCodes);
                }

                // Keyword dictionary keys become speechContexts.phrases, and enableWordTimeOffsets
                // is switched on together with them.
                if (keywordList.Count > 0)
                {
                    JSONObject keywords = new JSONObject(JSONObject.Type.ARRAY);
                    JSONObject speechContexts = new JSONObject();
                    string[] keywordKeys = keywordList.Keys.ToArray();
                    for (int i = 0; i < keywordKeys.Length; ++i)
                    {
                        keywords.Add(keywordKeys[i]);
                    }
                    speechContexts.AddField(jsonConfigPhrasesFieldKey, keywords);
                    config.AddField(jsonConfigSpeechContextFieldKey, speechContexts);
                    config.AddField(jsonConfigEnableWorldTimeOffsetsFieldKey, true);
                }

                Debug.LogFormat("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] request config json: \n{0}", config.ToString());
                
                JSONObject audio = new JSONObject();
                // The clip is converted to WAV bytes by WaveFile.CreateWAV and Base64-encoded into
                // audio.content.
                audio.AddField(jsonAudioContentKey, System.Convert.ToBase64String(WaveFile.CreateWAV(tempDupAudio, 16)));

                Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] Audio length : " + tempDupAudio.length);

                requestJSON.AddField(jsonRequestConfigFieldKey, config);
                requestJSON.AddField(jsonRequestAudioFieldKey, audio);

                // Body is the whole request object serialized and UTF-8 encoded; its length is
                // what gets logged as the package size.
                byte[] data = Encoding.UTF8.GetBytes(requestJSON.ToString());

                UploadHandlerRaw uploader = new UploadHandlerRaw(data);
                uploader.contentType = "application/json";
                www.uploadHandler = uploader;

                www.downloadHandler = new DownloadHandlerBuffer();
                www.SetRequestHeader("Content-Type", "application/json");

                Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] Audio length : " + tempDupAudio.length + " send package size : " + data.Length);
                Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] send www request, time : " + Time.realtimeSinceStartup);
                yield return www.SendWebRequest();

                // Waits frame by frame until the request reports isDone before the response is
                // read.
                while (true != www.isDone)
                {
                    yield return null;
                }

                // A network error is only logged; parsing below still runs on whatever text the
                // download buffer holds.
                if (www.isNetworkError)
                {
                    Debug.LogError(string.Format("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] www error: {0}", www.error));
                }
                else
                {
                    Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] send www complete");
                }

                JSONObject responseJSON = new JSONObject(www.downloadHandler.text);
                string errorText;
                // An "error" object in the reply ends the request with RecognizingError status
                // only; the result callback is not called on this path.
                if (true == GetErrorResponse(responseJSON, out errorText))
                {
                    Debug.LogError("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] getting error response, abort...");
                    if (null != inNotifyCb)
                    {
                        inNotifyCb.Invoke(PackResponse(SpeechToTextHandlerProcessingStatus.RecognizingError));
                    }
                    // Cleared and the copy destroyed here as well, because yield break skips the
                    // cleanup at the end.
                    isProcessing = false;
                    if (null != tempDupAudio)
                    {
                        Destroy(tempDupAudio);
                    }
                    yield break;
                }

                // Success needs a non-empty results array; the status callback fires before the
                // result is parsed and delivered.
                if (true == HasResult(responseJSON))
                {
                    Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] Has result back");
                    if (null != inNotifyCb)
                    {
                        inNotifyCb.Invoke(PackResponse(SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess));
                    }

                    SpeechToTextRecognizeResult recognizedResult = GetResultResponse(responseJSON);
                    inResultCb.Invoke(recognizedResult);
                } else
                {
                    Debug.LogError("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] return failed");
                    if (null != inNotifyCb)
                    {
                        inNotifyCb.Invoke(PackResponse(SpeechToTextHandlerProcessingStatus.RecognizingNoResult));
                    }

                    // With no results, the result callback still receives a result marked final
                    // with no alternatives, so callers get a closing result.
                    if (null != inResultCb)
                    {
                        SpeechToTextRecognizeResult emptyResult = new SpeechToTextRecognizeResult();
                        emptyResult.final = true;
                        inResultCb.Invoke(emptyResult);
                    }
                }

                // Copy destroyed only after the callbacks have run.
                if (null != tempDupAudio)
                {
                    Destroy(tempDupAudio);
                }
            }
            isProcessing = false;
            Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToTextCoroutineEx] coroutine end");
            yield break;
        }

        /// <summary>
        /// Direct request path that sends the caller's clip itself; both callbacks are invoked
        /// without null checks, so callers must supply both.
        /// </summary>
        private IEnumerator ProcessAudioToTextCoroutine(AudioClip combinedAudio, Action<SpeechToTextRecognizeResult> processedResultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyStatusCallback)
        {
            Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToText] coroutine started");
            isProcessing = true;

            // Same lazy key decryption and URL rebuild as the Ex path.
            if (true == string.IsNullOrEmpty(serviceKey))
            {
                serviceKey = VRMeeting.VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.DecryptString2(encryptedServiceKey);
                workingServiceUrl = serviceUrl + "?" + serviceApiKeyParameter + "=" + serviceKey;
            }

            UnityWebRequest www = new UnityWebRequest(workingServiceUrl, "POST");

            JSONObject requestJSON = new JSONObject();
            JSONObject config = new JSONObject();
            config.AddField(jsonConfigSampleRateFieldKey, combinedAudio.frequency.ToString());
            config.AddField(jsonConfigLanguageCodeFieldKey, jsonConfigLanguageCodeFieldValue);

            if (null != jsonConfigAlterLanguageCodeFieldValue && jsonConfigAlterLanguageCodeFieldValue.Length > 0)
            {
                JSONObject altLanguageCodes = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < jsonConfigAlterLanguageCodeFieldValue.Length; ++i)
                {
                    if (false == string.IsNullOrEmpty(jsonConfigAlterLanguageCodeFieldValue[i]))
                    {
                        altLanguageCodes.Add(jsonConfigAlterLanguageCodeFieldValue[i]);
                    }
                }
                config.AddField(jsonConfigAlterLanguageCodeFieldKey, altLanguageCodes);
            }


            if (keywordList.Count > 0)
            {
                JSONObject keywords = new JSONObject(JSONObject.Type.ARRAY);
                JSONObject speechContexts = new JSONObject();
                string[] keywordKeys = keywordList.Keys.ToArray();
                for (int i = 0; i < keywordKeys.Length; ++i)
                {
                    keywords.Add(keywordKeys[i]);
                }
                speechContexts.AddField(jsonConfigPhrasesFieldKey, keywords);
                config.AddField(jsonConfigSpeechContextFieldKey, speechContexts);
                config.AddField(jsonConfigEnableWorldTimeOffsetsFieldKey, true);
            }

            Debug.LogFormat("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToText] request config json: \n{0}", config.ToString());

            JSONObject audio = new JSONObject();
            audio.AddField(jsonAudioContentKey, System.Convert.ToBase64String(WaveFile.CreateWAV(combinedAudio, 16)));

            requestJSON.AddField(jsonRequestConfigFieldKey, config);
            requestJSON.AddField(jsonRequestAudioFieldKey, audio);

            byte[] data = Encoding.UTF8.GetBytes(requestJSON.ToString());

            UploadHandlerRaw uploader = new UploadHandlerRaw(data);
            uploader.contentType = "application/json";
            www.uploadHandler = uploader;

            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");

            Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToText] send www request");
            yield return www.SendWebRequest();

            while (true != www.isDone)
            {
                yield return null;
            }

            // Cleared as soon as the response arrives, before it is parsed and the callbacks run.
            isProcessing = false;
            if (www.isNetworkError)
            {
                Debug.LogError(string.Format("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToText] www error: {0}", www.error));
            }
            else
            {
                Debug.Log("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToText] send www complete");
            }

            JSONObject responseJSON = new JSONObject(www.downloadHandler.text);
            string errorText;
            if (true == GetErrorResponse(responseJSON, out errorText))
            {
                // RecognizingError status is sent when the reply carries an "error" object.
                notifyStatusCallback.Invoke(PackResponse(SpeechToTextHandlerProcessingStatus.RecognizingError));
                Debug.LogWarning("[GoogleNonStreamingSpeechToTextHandler::ProcessAudioToText] getting error response, abort...");
                yield return null;
            }

            // A non-empty results array gives RecognizingFinalAndSuccess and one parsed result;
            // otherwise only RecognizingNoResult status is sent.
            if (true == HasResult(responseJSON))
            {
                notifyStatusCallback.Invoke(PackResponse(SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess));
                SpeechToTextRecognizeResult recognizedResult = GetResultResponse(responseJSON);
                processedResultCallback.Invoke(recognizedResult);
            } else
            {
                notifyStatusCallback.Invoke(PackResponse(SpeechToTextHandlerProcessingStatus.RecognizingNoResult));
            }
            yield break;
        }

        /// <summary>
        /// Returns true whenever the reply has an "error" field and builds a readable text, e.g.
        /// {"code":400,"message":"Bad"} gives "(400) Bad".
        /// </summary>
        private bool GetErrorResponse(JSONObject responseObject, out string errorText)
        {
            JSONObject errorObj = responseObject.GetField(jsonResponseErrorFieldKey);
            errorText = "";

            if (null != errorObj)
            {
                int code = -1;
                // The code prefix is added only when the field is present; -1 is just the fallback
                // passed to GetField.
                if (true == errorObj.GetField(out code, jsonResponseErrorCodeFieldKey, code))
                {
                    errorText += "(" + code.ToString() + ") ";
                }

                string errorMsg = "Unknown error";
                // If "message" is missing, errorMsg keeps the fallback "Unknown error", so
                // errorText is never left empty on this path.
                errorObj.GetField(out errorMsg, jsonResponseErrorMessageFieldKey, errorMsg);

                errorText += errorMsg;

                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when "results" exists and holds at least one element.
        /// </summary>
        private bool HasResult(JSONObject responseObject) 
        {
            JSONObject resultObj = responseObject.GetField(jsonResponseResultsFieldKey);
            if (null != resultObj && resultObj.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a final result from the first entry of "results"; it must only be called after
        /// HasResult returned true.
        /// </summary>
        private SpeechToTextRecognizeResult GetResultResponse(JSONObject responseObject)
        {
            // Only results[0] is read; any further result segments in the reply are ignored.
            JSONObject resultObj = responseObject.GetField(jsonResponseResultsFieldKey)[0];
            JSONObject alternativesObj = resultObj.GetField(jsonResponseAlternativeFieldKey);

            SpeechToTextRecognizeResult returnResult = new SpeechToTextRecognizeResult()
            {
                final = true,
                keywordExist = false,
                alternatives = (null != alternativesObj && alternativesObj.Count > 0) ? new SpeechToTextRecognitionAlternatives[alternativesObj.Count] : null,
                keywords = null
            };

            if (null != alternativesObj && alternativesObj.Count > 0)
            {
                for (int i = 0; i < returnResult.alternatives.Length; ++i)
                {
                    string readText = "";
                    float confidence = 0.0f;
                    JSONObject alternativeItem = alternativesObj[i];
                    // Missing transcript or confidence fields fall back to "" and 0.0
                    // respectively.
                    alternativeItem.GetField(out readText, jsonResponseTranscriptFieldKey, readText);
                    alternativeItem.GetField(out confidence, jsonResponseTranscriptConfidenceFieldKey, confidence);

                    SpeechToTextRecognitionAlternatives alternative = new SpeechToTextRecognitionAlternatives()
                    {
                        text = readText,
                        confidence = confidence
                    };
                    returnResult.alternatives[i] = alternative;
                }
            }

            return returnResult;
        }

    }
}
