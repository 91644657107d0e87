/*
 * Turns a preset question into spoken audio for the AI assistant that is currently active, and
 * shows the question text on its labels. SetupData must run first so that data is set. On a press,
 * OnPressUp loads the question's wav file into an AudioClip. It then either sends 16-bit PCM bytes
 * to Inworld, split into timed chunks when large, or passes raw float samples to the SolveRel or
 * in-house controller. After a send it raises an event that each listening instance answers by
 * locking its button for three seconds, and it may raise a second event that carries the language
 * code for translating the reply.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using TMPro;
using VRMeeting.Menu.InteractionMenu;

using Google.Protobuf;
using CommonComponent;
using System;
using UnityEngine.Events;
using VRMeeting.Events.VoiceChat;

namespace VRMeeting.MWC.ChatUI
{
    public class AiChatUISingleQuestionController : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI[] questionTexts;
        [SerializeField]
        InteractButton button;

        /// <summary>
        /// Set by SetupData and read without a null check by OnPressUp and LoadWavFileToAudioClip,
        /// so it must be non-null before the button is pressed.
        /// </summary>
        AiQuestionData data;
        
        /// <summary>
        /// Replaced only when a load succeeds. If the file is missing, the clip from an earlier
        /// load stays here and passes the null check in OnPressUp.
        /// </summary>
        AudioClip audioClipFromWav;
        /// <summary>
        /// These handles are kept so that a new start can stop the run that is still going.
        /// </summary>
        Coroutine sendAudioSmoothlyCoroutine;
        Coroutine disableBtnForAWhileCoroutine;

        void OnEnable()
        {
            EventBus.StartListeningEvent<DisableAiChatDefaultQForAWhileEvent>(OnDisableAiChatDefaultQForAWhileEvent);
        }

        /// <summary>
        /// Clears the handle and re-enables the button, so an instance hidden during the countdown
        /// does not come back with a locked button.
        /// </summary>
        void OnDisable()
        {
            EventBus.StopListeningEvent<DisableAiChatDefaultQForAWhileEvent>(OnDisableAiChatDefaultQForAWhileEvent);

            if (null != disableBtnForAWhileCoroutine)
            {
                disableBtnForAWhileCoroutine = null;
                if (null != button)
                {
                    button.SetBtnEnable(true);
                }
            }
        }

        void OnDestroy()
        {
            if (null != disableBtnForAWhileCoroutine)
            {
                StopCoroutine(disableBtnForAWhileCoroutine);
                disableBtnForAWhileCoroutine = null;
            }
        }

        /// <summary>
        /// A null input clears data and returns, so the labels keep their old text. Otherwise every
        /// label gets the same question text.
        /// </summary>
        public void SetupData(AiQuestionData inData)
        {
            Debug.Log("[AiChatUISingleQuestionController][SetupData][Enter]");

            data = inData;
            if (null == data)
            {
                return;
            }

            for (int i=0; i< questionTexts.Length; ++i)
            {
                questionTexts[i].text = data.questText;
            }

            Debug.Log("[AiChatUISingleQuestionController][SetupData][Leave]");
        }

        /// <summary>
        /// Only the Inworld, SolveRel and in-house controller types are handled. Any other type is
        /// logged and nothing is sent, and neither event is raised.
        /// </summary>
        public void OnPressUp()
        {
            Debug.Log("[AiChatUISingleQuestionController][OnPressUp][Enter]");

            LoadWavFileToAudioClip();

            if (null != audioClipFromWav && null != AssistantManager.instance.GetCurrentAssistantController())
            {
                Debug.Log("[AiChatUISingleQuestionController][OnPressUp] Send audio data to inworld");

                if (AssistantManager.instance.GetCurrentAssistantController() is InworldAssistantController)
                {
                    ByteString byteString = ConvertAudioClipToByteString();
                    Debug.Log("[AiChatUISingleQuestionController][OnPressUp] Data size : " + byteString.Length);

                    // The threshold is 102400 bytes at 2 bytes per sample. For example, a mono
                    // clip longer than 51200 samples (3.2 s at 16 kHz) takes the chunked path.
                    int chunkSize = 1024 * 100;

                    if (byteString.Length > chunkSize)
                    {
                        Debug.Log("[AiChatUISingleQuestionController][OnPressUp] Data is too big, need to send them seperately");

                        // Stopping the earlier stream first keeps two presses from interleaving
                        // their chunks on the same connection.
                        if (null != sendAudioSmoothlyCoroutine)
                        {
                            StopCoroutine(sendAudioSmoothlyCoroutine);
                            sendAudioSmoothlyCoroutine = null;
                        }

                        sendAudioSmoothlyCoroutine = StartCoroutine(SendAudioSmoothlyCoroutine(byteString, chunkSize));
                    }
                    else
                    {
                        Debug.Log("[AiChatUISingleQuestionController][OnPressUp] Try to send audia data via Inworld");
                        Inworld.InworldController.Instance.SendAudioData(byteString);
                    }

                    // This instance also listens for this event, so its own button is locked as
                    // well.
                    EventBus.TriggerEvent(new DisableAiChatDefaultQForAWhileEvent());

                    if (data.returnNeedsTranslate)
                    {
                        EventBus.TriggerEvent(new InformNextReturnContentNeedsTranslateEvent(data.translateLangCode));
                    }
                }
                else if (AssistantManager.instance.GetCurrentAssistantController() is SolveRelAssistantController)
                {
                    SolveRelAssistantController solveRelAssistantController = AssistantManager.instance.GetCurrentAssistantController() as SolveRelAssistantController;
                    if (null != solveRelAssistantController)
                    {
                        Debug.Log("[AiChatUISingleQuestionController][OnPressUp] Try to send audio data via SolveRel");

                        // GetData fills interleaved samples, so the array needs samples times
                        // channels entries. For example, 2 s of stereo audio at 16 kHz needs 64000
                        // floats.
                        float[] audioFloatData = new float[audioClipFromWav.samples * audioClipFromWav.channels];
                        audioClipFromWav.GetData(audioFloatData, 0);

                        Debug.Log("[AiChatUISingleQuestionController][OnPressUp] The audio float size : " + audioFloatData.Length);

                        solveRelAssistantController.InsertAudioData(audioFloatData);
                        
                        //Stop local player voice capturing?
                        EventBus.TriggerEvent(new VoiceChatLocalPlayerStoppedSpeakingEvent(100));

                        // This is raised only after the controller cast succeeds, which matches
                        // the Inworld branch.
                        EventBus.TriggerEvent(new DisableAiChatDefaultQForAWhileEvent());

                        if (data.returnNeedsTranslate)
                        {
                            EventBus.TriggerEvent(new InformNextReturnContentNeedsTranslateEvent(data.translateLangCode));
                        }
                    }
                }
                else if (AssistantManager.instance.GetCurrentAssistantController() is InHouseAssistantController)
                {
                    InHouseAssistantController inHouseAssistantController = AssistantManager.instance.GetCurrentAssistantController() as InHouseAssistantController;
                    if (null != inHouseAssistantController)
                    {
                        Debug.Log("[AiChatUISingleQuestionController][OnPressUp] Try to send audio data via InHouseAssistantController");

                        float[] audioFloatData = new float[audioClipFromWav.samples * audioClipFromWav.channels];
                        audioClipFromWav.GetData(audioFloatData, 0);

                        Debug.Log("[AiChatUISingleQuestionController][OnPressUp] The audio float size : " + audioFloatData.Length);

                        inHouseAssistantController.InsertAudioData(audioFloatData);

                        //Stop local player voice capturing?
                        EventBus.TriggerEvent(new VoiceChatLocalPlayerStoppedSpeakingEvent(100));

                        EventBus.TriggerEvent(new DisableAiChatDefaultQForAWhileEvent());

                        if (data.returnNeedsTranslate)
                        {
                            EventBus.TriggerEvent(new InformNextReturnContentNeedsTranslateEvent(data.translateLangCode));
                        }
                    }
                }
                else
                {
                    Debug.LogError("[AiChatUISingleQuestionController][OnPressUp] Unknown AI solution");
                }
            }
            else
            {
                Debug.LogError("[AiChatUISingleQuestionController][OnPressUp] No wav file loaded to AudioClip");
            }

            Debug.Log("[AiChatUISingleQuestionController][OnPressUp][Leave]");
        }

        /// <summary>
        /// Halves the given size, so each piece is 51200 bytes and one is sent every 0.5 s. A
        /// 150000-byte payload is split by ByteStringSplitter and goes out over about one second
        /// instead of in one burst.
        /// </summary>
        IEnumerator SendAudioSmoothlyCoroutine(ByteString inByteString, int inChunkSize)
        {
            WaitForSeconds tempTime = new WaitForSeconds(0.5f);

            int myChunkSize = inChunkSize / 2;

            List<ByteString> splitedByteStrings = ByteStringSplitter.SplitByteString(inByteString, myChunkSize);

            foreach (ByteString temp in splitedByteStrings)
            {
                Debug.Log("[AiChatUISingleQuestionController][SendAudioSmoothlyCoroutine] Try to send chunk size : " + temp.Length);

                Inworld.InworldController.Instance.SendAudioData(temp);
                
                // It also waits after the last piece. A handle stopped by a new press therefore
                // may end during this wait.
                yield return tempTime;
            }
        }

        void LoadWavFileToAudioClip()
        {
            Debug.Log("[AiChatUISingleQuestionController][LoadWavFileToAudioClip][Enter]");

            string path = "";
            // The path is Application.dataPath plus a fixed subfolder plus the question's file
            // name, so the wav must exist under the app's data folder at run time.
            path = Application.dataPath + "/Resources/Data/StreamingAssets/" + data.questWavFilename;

            Debug.Log("[AiChatUISingleQuestionController][LoadWavFileToAudioClip] Load wav file : " + path);

            if (File.Exists(path))
            {
                byte[] bytes = File.ReadAllBytes(path);
                // The clip is named after the file name without its extension.
                audioClipFromWav = VRPrototype.VoiceRecognition.Utilities.WaveFile.ParseWAV(Path.GetFileNameWithoutExtension(data.questWavFilename), bytes);
                
                Debug.Log("[AiChatUISingleQuestionController][LoadWavFileToAudioClip] Loaded audio length :" + audioClipFromWav.length);
            }
            else
            {
                Debug.LogError("[AiChatUISingleQuestionController][LoadWavFileToAudioClip] File : " + path + " not found");
            }

            Debug.Log("[AiChatUISingleQuestionController][LoadWavFileToAudioClip][Leave]");
        }
        
        /// <summary>
        /// Builds little-endian-free 16-bit PCM from the clip's float samples for the Inworld path,
        /// which takes bytes rather than floats.
        /// </summary>
        ByteString ConvertAudioClipToByteString()
        {
            Debug.Log("[AiChatUISingleQuestionController][ConvertAudioClipToByteString][Enter]");

            // The value 2 is the size of one 16-bit sample in bytes. bitDepth is a multiplier of
            // 1, so it does not change the final length.
            const int BYTESPERSAMPLE = 2;
            const int bitDepth = 1;
            float[] floatArray = new float[audioClipFromWav.samples * audioClipFromWav.channels];
            audioClipFromWav.GetData(floatArray, 0);
            
            var samples = new byte[floatArray.Length * BYTESPERSAMPLE];

            try
            {
                Inworld.WavUtility.ConvertAudioClipDataToInt16ByteArray(floatArray, floatArray.Length * audioClipFromWav.channels, samples);
            }
            catch (Exception exception)
            {
                Debug.LogError("[AiChatUISingleQuestionController][ConvertAudioClipToByteString] Exception: " + exception.Message);
            }

            Debug.Log("[AiChatUISingleQuestionController][ConvertAudioClipToByteString][Leave]");

            // Copies floatArray.Length times 2 bytes, which is the whole buffer. For example,
            // 48000 floats give 96000 bytes.
            return ByteString.CopyFrom(samples, 0, floatArray.Length * bitDepth * BYTESPERSAMPLE);
        }
        
        /// <summary>
        /// Restarting rather than ignoring the event makes the three-second lock count from the
        /// latest send.
        /// </summary>
        void OnDisableAiChatDefaultQForAWhileEvent(DisableAiChatDefaultQForAWhileEvent inEvent)
        {
            if (null != disableBtnForAWhileCoroutine)
            {
                StopCoroutine(disableBtnForAWhileCoroutine);
                disableBtnForAWhileCoroutine = null;
            }

            disableBtnForAWhileCoroutine = StartCoroutine(DisableBtnForAWhile());
        }

        /// <summary>
        /// Locks the button, waits three seconds, then unlocks it. Both steps check for a missing
        /// button reference.
        /// </summary>
        IEnumerator DisableBtnForAWhile()
        {
            if (null != button)
            {
                button.SetBtnEnable(false);
            }

            yield return new WaitForSeconds(3.0f);

            if (null != button)
            {
                button.SetBtnEnable(true);
            }
        }
    }
}
