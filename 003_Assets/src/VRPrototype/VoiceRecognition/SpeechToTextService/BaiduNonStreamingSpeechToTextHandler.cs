/*
 * Turns recorded audio clips into text by posting them to a remote speech service, one request at
 * a time. Init reads credentials from the license data, decrypts the secret with the current file
 * room's key and IV, and fetches an access token in a coroutine; clips are accepted only after a
 * usable token arrives. ProcessAudioToTextEx appends each clip to a queue and starts
 * WaitProcessing if it is not already running. WaitProcessing starts one upload at a time, waiting
 * on isProcessing, which the upload coroutine keeps true while its request is in flight. Each
 * upload sends 16-bit PCM as base64 inside JSON and reports status and text through that task's
 * own callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

using VRMeeting.Security;
using VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    public class BaiduNonStreamingSpeechToTextHandler : NonStreamingSpeechToTextHandler
    {
        private const string authUrl = "https://openapi.baidu.com/oauth/2.0/token";
        private const string speechToTextUrl = @"https://vop.baidu.com/server_api";
        private const string grantType = "client_credentials";
        private string clientId = "";
        private string clientSecret = "";
        private LanguageCode[] supportLanguages = { LanguageCode.zh_CN, LanguageCode.en_US };
        /// <summary>
        /// Language tag sent in the lan field and used to pick dev_pid. SetLanguage only ever
        /// stores "zh" or "en", and the starting value is "zh".
        /// </summary>
        private string languageStr = "zh";

        /// <summary>
        /// True while an upload coroutine has its request in flight. WaitProcessing polls it so
        /// uploads run one after another.
        /// </summary>
        private bool isProcessing = false;
        /// <summary>
        /// Becomes true only when a response with a non-empty access_token has been parsed.
        /// ProcessAudioToTextEx drops clips until then.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// Pending clips in arrival order: each is appended at the end, then taken from and removed
        /// at index 0.
        /// </summary>
        private List<SpeechToTextTask> needToProcessQueue = new List<SpeechToTextTask>();

        // The json keys must as same as baidu's definition, dont change it
        [Serializable]
        public class BaiduTokenData
        {
            public string access_token;
            public string session_key;
            public string scope;
            public string refresh_token;
            public string session_secret;
            public int expires_in;
        }

        /// <summary>
        /// Request body serialized by JsonUtility, so the field names become the JSON keys. len
        /// holds the raw PCM byte count, and speech holds the base64 of those same bytes.
        /// </summary>
        [Serializable]
        public class SendSpeechData
        {
            public string format;
            public int rate;
            public int channel;
            public string cuid;
            public string token;
            public int dev_pid;
            public string lan;
            public string speech;
            public int len;
        }

        /// <summary>
        /// Null until RetrieveToken parses a response. Each upload reads its access_token.
        /// </summary>
        private BaiduTokenData baiduTokenData = null;
        /// <summary>
        /// Random id regenerated on every Init and sent as cuid with each upload.
        /// </summary>
        private string cUid = "";
        private Coroutine retrieveTokenCoroutine = null;
        /// <summary>
        /// Non-null while a WaitProcessing runner exists. It is checked so at most one runner
        /// drains the queue.
        /// </summary>
        private Coroutine waitProcessCoroutine = null;

        /// <summary>
        /// Credentials are re-read and cuid regenerated on every call. A token request starts only
        /// while not initialized, and any earlier request is stopped first, so at most one is in
        /// flight.
        /// </summary>
        public override void Init()
        {
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][Init]");

            clientId = CommonComponent.ManagerComponent<VRMeeting.VRMeetingLicenseManager>.Instance.LicenseData.baidu.clientId;
            clientSecret = CommonComponent.ManagerComponent<VRMeeting.VRMeetingLicenseManager>.Instance.LicenseData.baidu.clientSecret;

            cUid = Guid.NewGuid().ToString();

            if (false == IsInitialized())
            {
                if (null != retrieveTokenCoroutine)
                {
                    StopCoroutine(retrieveTokenCoroutine);
                    retrieveTokenCoroutine = null;
                }

                var theDecryyptWVSecretKey = SecurityUtils.DecryptString2(clientSecret, VRMeeting.VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.key, VRMeeting.VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.iv);

                retrieveTokenCoroutine = StartCoroutine(RetrieveToken(authUrl, grantType, clientId, theDecryyptWVSecretKey, RetrieveTokenComplete));
            }
        }

        public override bool IsInitialized()
        {
            return isInitialized;
        }

        /// <summary>
        /// Runs after every token request, so a request that yields no token leaves initialization
        /// false.
        /// </summary>
        private void RetrieveTokenComplete()
        {
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][RetrieveTokenComplete]");

            isInitialized = false;

            if (null != baiduTokenData && false == String.IsNullOrEmpty(baiduTokenData.access_token))
            {
                isInitialized = true;
                Debug.Log("[BaiduNonStreamingSpeechToTextHandler][RetrieveTokenComplete] Got token, initialized");
            }
        }

        /// <summary>
        /// Posts the grant type, client id and decrypted secret as form fields and stores the
        /// parsed JSON in baiduTokenData. inCb runs on every path, which lets RetrieveTokenComplete
        /// decide initialization from what was stored.
        /// </summary>
        IEnumerator RetrieveToken(string inUrl, string inGrantType, string inClientId, string inClientSecret, CallbackDefs.VoidDelegate inCb = null)
        {
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][RetrieveToken][Enter]");

            WWWForm theFormData = new WWWForm();
            theFormData.AddField("grant_type", inGrantType);
            theFormData.AddField("client_id", inClientId);
            theFormData.AddField("client_secret", inClientSecret);

            var tempReqeust = UnityWebRequest.Post(inUrl, theFormData);
            yield return tempReqeust.SendWebRequest();

            if (tempReqeust.isDone)
            {
                baiduTokenData = JsonUtility.FromJson<BaiduTokenData>(tempReqeust.downloadHandler.text);
                if (null != baiduTokenData)
                {
                    Debug.Log("[BaiduNonStreamingSpeechToTextHandler][RetrieveToken] Got token");
                }
                else
                {
                    Debug.LogError("[BaiduNonStreamingSpeechToTextHandler][RetrieveToken] Server return invalid data, raw : " + tempReqeust.downloadHandler.text);
                }
            }
            else
            {
                Debug.LogError("[BaiduNonStreamingSpeechToTextHandler][RetrieveToken] error :" + tempReqeust.error);
            }

            if (null != inCb)
            {
                inCb();
            }

            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][RetrieveToken][Leave]");
        }

        /// <summary>
        /// Only the Ex overload queues work. This one logs and does nothing with the clip or
        /// callbacks.
        /// </summary>
        protected override void ProcessAudioToText(AudioClip audioClip, Action<SpeechToTextRecognizeResult> processedResultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyStatusCallback)
        {
            Debug.LogError("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToText] This function does not support queue process, please do not call it.");
        }

        /// <summary>
        /// When not initialized, the clip is dropped and neither callback is called.
        /// </summary>
        protected override void ProcessAudioToTextEx(AudioClip inAudioClip, Action<SpeechToTextRecognizeResult> inProcessedResultCallback, Action<SpeechToTextHandlerProcessingResponse> inNotifyStatusCallback)
        {
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextEx]");

            if (false == isInitialized)
            {
                Debug.LogError("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextEx] Not initiliazed");
                return;
            }

            needToProcessQueue.Add(new SpeechToTextTask(inAudioClip, inProcessedResultCallback, inNotifyStatusCallback));

            if (null == waitProcessCoroutine)
            {
                Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextEx] waitProcessCoroutine is null, start it");
                waitProcessCoroutine = StartCoroutine(WaitProcessing());
            }
        }

        IEnumerator WaitProcessing()
        {
            // wait a frame: a run that ends at once would clear waitProcessCoroutine before the caller sets it
            yield return null;

            // Example: clips A and B are queued. A starts, and the next pass waits until A's
            // response arrives, then starts B. The queue is then empty, so the loop ends.
            do
            {
            while (isProcessing)
            {
                yield return null;
            }

            if (needToProcessQueue.Count > 0)
            {
                var theTask = needToProcessQueue[0];
                // StartCoroutine runs the upload coroutine up to its first yield at once, so
                // isProcessing is already true when this loop next checks it.
                ExecuteAudioToTextCoroutine(theTask.sourceAudioClip, theTask.resultCb, theTask.notifyCb);

                needToProcessQueue.RemoveAt(0);
            }
            else
            {
                Debug.Log("[BaiduNonStreamingSpeechToTextHandler][WaitProcessing] no task in queue");
            }
            } while (needToProcessQueue.Count > 0);

            // No yield lies between the last count check and this reset, so a clip queued later
            // finds the field null and starts a new runner.
            waitProcessCoroutine = null;
        }

        private void ExecuteAudioToTextCoroutine(AudioClip inAudioClip, Action<SpeechToTextRecognizeResult> inResultCb, Action<SpeechToTextHandlerProcessingResponse> inNotifyCb)
        {
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ExecuteAudioToTextCoroutine]");

            StartCoroutine(ProcessAudioToTextCoroutineEx(inAudioClip, inResultCb, inNotifyCb));
        }

        /// <summary>
        /// Reports Recognizing, uploads the clip, then reports a final status. The result callback
        /// is called only when the response signals success.
        /// </summary>
        private IEnumerator ProcessAudioToTextCoroutineEx(AudioClip inCombinedAudio, Action<SpeechToTextRecognizeResult> inResultCb, Action<SpeechToTextHandlerProcessingResponse> inNotifyCb)
        {
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] coroutine started");

            isProcessing = true;

            // Notify cb about first stage
            if (null != inNotifyCb)
            {
                inNotifyCb(new SpeechToTextHandlerProcessingResponse()
                {
                    reason = SpeechToTextHandlerProcessingStatus.Recognizing
                });
            }

            var theTransferData = ConvertAudioClipToPCM16(inCombinedAudio);

            SendSpeechData theData = new SendSpeechData();
            theData.format = "pcm";
            theData.rate = 16000;
            theData.channel = 1;
            theData.token = baiduTokenData.access_token;
            theData.cuid = cUid;
            // len is the PCM byte count before base64 encoding. For example, 32000 PCM bytes
            // become 42668 base64 characters.
            theData.len = theTransferData.Length;
            theData.speech = Convert.ToBase64String(theTransferData);
            // dev_pid follows languageStr. Because languageStr is only ever "zh" or "en", one of
            // these branches applies.
            if ("zh" == languageStr)
            {
                theData.dev_pid = 1537;
            }
            else if ("en" == languageStr)
            {
                theData.dev_pid = 1737;
            }
            theData.lan = languageStr;

            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] languageStr : " + languageStr);
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] dev_pid : " + theData.dev_pid);
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Send out data length : " + theData.len);

            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Send web request, time : " + Time.realtimeSinceStartup);

            var tempWebRequest = new UnityWebRequest(speechToTextUrl, "POST");
            var uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonUtility.ToJson(theData)));
            uploadHandler.contentType = "application/json";
            tempWebRequest.uploadHandler = uploadHandler;
            tempWebRequest.downloadHandler = new DownloadHandlerBuffer();
            tempWebRequest.SetRequestHeader("Content-Type", "application/json");

            yield return tempWebRequest.SendWebRequest();

            while (false == tempWebRequest.isDone)
            {
                yield return null;
            }

            // Released before the response is parsed. The rest of this coroutine runs without
            // yielding, so WaitProcessing can start the next task no earlier than a later frame.
            isProcessing = false;

            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Web request finished, time : " + Time.realtimeSinceStartup);
            if (tempWebRequest.isNetworkError)
            {
                Debug.LogError("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Web request error: " + tempWebRequest.error);
                if (null != inNotifyCb)
                {
                    inNotifyCb(new SpeechToTextHandlerProcessingResponse()
                    {
                        reason = SpeechToTextHandlerProcessingStatus.RecognizingError
                    });
                }
            }
            else
            {
                Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Web request complete");
            }

            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Receiving download text: " + tempWebRequest.downloadHandler.text);

            // Notify to upper level the result

            // Pharse the json
            BaiduSpeechToTextRecognizeResult theBaiduResult = JsonUtility.FromJson<BaiduSpeechToTextRecognizeResult>(tempWebRequest.downloadHandler.text);
            if (null == theBaiduResult)
            {
                Debug.LogError("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Result is null");
                if (null != inNotifyCb)
                {
                    inNotifyCb(new SpeechToTextHandlerProcessingResponse()
                    {
                        reason = SpeechToTextHandlerProcessingStatus.RecognizingError
                    });
                }
            }
            else
            {
                // Success means err_msg contains "success" in any letter case. An empty err_msg or
                // any other message gives RecognizingNoResult, and no text is delivered.
                if (false == String.IsNullOrEmpty(theBaiduResult.err_msg) && theBaiduResult.err_msg.ToLower().Contains("success"))
                {
                    Debug.Log("[BaiduNonStreamingSpeechToTextHandler][ProcessAudioToTextCoroutineEx] Result is ok, pass the data to upper caller");

                    if (null != inNotifyCb)
                    {
                        inNotifyCb(new SpeechToTextHandlerProcessingResponse()
                        {
                            reason = SpeechToTextHandlerProcessingStatus.RecognizingFinalAndSuccess
                        });
                    }

                    if (null != inResultCb)
                    {
                        // The parsed response is converted by ToGoogleResult before it is
                        // delivered.
                        inResultCb(theBaiduResult.ToGoogleResult());
                    }
                }
                else
                {
                    if (null != inNotifyCb)
                    {
                        inNotifyCb(new SpeechToTextHandlerProcessingResponse()
                        {
                            reason = SpeechToTextHandlerProcessingStatus.RecognizingNoResult
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Reads all samples interleaved by channel, scales each by 32767 and truncates toward
        /// zero; for example, 0.5 becomes 16383 and -1.0 becomes -32767. Buffer.BlockCopy then
        /// writes each short as two bytes in the platform's byte order, so the output holds 2 ×
        /// samples × channels bytes.
        /// </summary>
        private byte[] ConvertAudioClipToPCM16(AudioClip inClip)
        {
            // 1. samples * channels = all float data
            float[] theSamplesData = new float[inClip.samples * inClip.channels];
            inClip.GetData(theSamplesData, 0);


            //2. convert to PCM16 (16bit 2 bytes?)
            short[] theInt16 = new short[theSamplesData.Length];

            for (int i = 0; i < theSamplesData.Length; i++)
            {
                float tempSample = theSamplesData[i];
                theInt16[i] = (short)(tempSample * 32767);
            }

            byte[] theBytesData = new byte[theInt16.Length * 2];
            Buffer.BlockCopy(theInt16, 0, theBytesData, 0, theBytesData.Length);

            return theBytesData;
        }

        /// <summary>
        /// Reverses SetLanguage: "en" gives en_US, "zh" gives zh_CN, and anything else gives
        /// Unknown.
        /// </summary>
        public override LanguageCode GetCurrentLanguage()
        {
            switch (languageStr)
            {
                case "en":
                    return LanguageCode.en_US;
                case "zh":
                    return LanguageCode.zh_CN;
                default:
                    return LanguageCode.Unknown;
            }
        }

        public override LanguageCode[] GetSupprtedLanguages()
        {
            return supportLanguages;
        }

        public override bool IsLanguageSupport(LanguageCode inLanguage)
        {
            return null == supportLanguages ? false : supportLanguages.Contains(inLanguage);
        }

        public override bool IsSupportKeywordRecognize()
        {
            return false;
        }

        public override void SetAlternativeLanguage(List<LanguageCode> inLanguages)
        {
            Debug.LogError("[BaiduNonStreamingSpeechToTextHandler][SetAlternativeLanguage] Baidu does not support alternative language");
        }

        /// <summary>
        /// Only en_US and zh_CN have a mapping. Any other code sets "zh" and returns false.
        /// </summary>
        public override bool SetLanguage(LanguageCode language)
        {
            Debug.Log("[BaiduNonStreamingSpeechToTextHandler][SetLanguage] : " + language);

            switch (language)
            {
                case LanguageCode.en_US:
                    languageStr = "en";
                    return true;
                case LanguageCode.zh_CN:
                    languageStr = "zh";
                    return true;
                default:
                    languageStr = "zh";
                    return false;
            }
        }
    }
}
