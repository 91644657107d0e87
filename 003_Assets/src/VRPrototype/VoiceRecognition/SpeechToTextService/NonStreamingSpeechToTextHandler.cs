using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRPrototype.VoiceRecognition.Utilities;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Speech to text by sentences: the recorded audio is cut where the user goes silent and each sentence is sent to the service
    /// </summary>
    public abstract class NonStreamingSpeechToTextHandler : SpeechToTextHandler
    {
        // sentences shorter than this are not sent
        private const float MinAudioLengthSec = 0.3f;

        /// <summary>
        /// Chunks of the sentence being spoken; cleared once it is sent.
        /// </summary>
        private List<AudioClip> audioChunks = new List<AudioClip>();
        /// <summary>
        /// Starting a sentence needs louder audio than keeping one going: at a level of 0.01,
        /// silence stays silence but ongoing speech continues.
        /// </summary>
        private float startSpeakingThreshold = 0.015f;
        private float endSpeakingThreshold = 0.005f;
        private int speakingTimeoutSampleWindow = 256;
        /// <summary>
        /// Seconds of quiet after the last loud window before the sentence is closed and sent.
        /// </summary>
        private float speakingTimeOutThreshold = 0.6f;

        private AudioResourceStreamingService streamingQueueServices;
        private bool isSetup = false;
        private bool isStreaming = false;
        private Coroutine streamingCoroutine = null;

        public abstract void Init();

        public abstract bool IsInitialized();

        protected abstract void ProcessAudioToText(AudioClip audioClip, Action<SpeechToTextRecognizeResult> processedResultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyStatusCallback);

        /// <summary>
        /// Recognize one sentence, telling its progress through the notify callback
        /// </summary>
        protected abstract void ProcessAudioToTextEx(AudioClip audioClip, Action<SpeechToTextRecognizeResult> processedResultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyStatusCallback);

        private void Awake()
        {
            OnHandlerAwake();
        }

        private void OnDestroy()
        {
            OnHandlerDestroy();
        }

        protected virtual void OnHandlerAwake()
        {
            if (streamingQueueServices == null)
            {
                // The queue lives on the same GameObject and is destroyed with this handler.
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
        }

        protected virtual void OnHandlerDestroy()
        {
            StopStreaming();
            if (streamingQueueServices != null)
            {
                streamingQueueServices.StopStreaming();
                Destroy(streamingQueueServices);
            }
        }

        public bool Setup(IAudioResource audioResource)
        {
            if (streamingQueueServices == null)
            {
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
            // A failed setup leaves isSetup false, so the next start falls back to the recorder.
            isSetup = streamingQueueServices.Setup(audioResource);
            return isSetup;
        }

        public bool Setup(IAudioResource audioResource, int sampleStep)
        {
            if (streamingQueueServices == null)
            {
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
            isSetup = streamingQueueServices.Setup(audioResource, sampleStep);
            return isSetup;
        }

        public override sealed bool IsRunning()
        {
            return isStreaming;
        }

        public override sealed bool StartRecognizing(Action<SpeechToTextRecognizeResult> callback)
        {
            return StartRecognizingEx(callback, null);
        }

        public override sealed bool StartRecognizingEx(Action<SpeechToTextRecognizeResult> resultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyCallback)
        {
            if (resultCallback == null)
            {
                Debug.Log("[NonStreamingSpeechToTextHandler::StartRecognizing] input callback is null, abort...");
                return false;
            }

            // Removing first keeps a callback that registers twice from being called twice.
            onSpeechToTextRecognizeCallback -= resultCallback;
            onSpeechToTextRecognizeCallback += resultCallback;
            if (notifyCallback != null)
            {
                onProcessingNotifyCallback -= notifyCallback;
                onProcessingNotifyCallback += notifyCallback;
            }

            // A running handler just gains the new listeners, and this still counts as success.
            if (isStreaming)
            {
                Debug.Log("[NonStreamingSpeechToTextHandler::StartRecognizing] streaming is already running, skip...");
                return true;
            }

            if (!IsInitialized())
            {
                Init();
            }

            if (!isSetup)
            {
                // the microphone by default
                AudioRecordingManager recorder = AudioRecordingManager.Instance;
                // Setup only runs if recording started; if either fails, the next start tries
                // again.
                if (!recorder.StartRecording() || !Setup(recorder))
                {
                    Debug.LogError("[NonStreamingSpeechToTextHandler::StartRecognizing] no audio to recognize, abort...");
                    NotifyProcessing(SpeechToTextHandlerProcessingStatus.RecognizingError);
                    return false;
                }
            }

            StartStreaming();
            NotifyProcessing(SpeechToTextHandlerProcessingStatus.Initial);
            return true;
        }

        public override sealed bool StopRecognizing(Action<SpeechToTextRecognizeResult> callback)
        {
            if (callback == null)
            {
                Debug.Log("[NonStreamingSpeechToTextHandler::StopRecognizing] input callback is null, abort...");
                return false;
            }

            onSpeechToTextRecognizeCallback -= callback;

            if (!isStreaming)
            {
                Debug.Log("[NonStreamingSpeechToTextHandler::StopRecognizing] streaming is already stopped, skip...");
                return true;
            }

            // Recognition keeps going while other listeners remain; only the last one stops it.
            if (onSpeechToTextRecognizeCallback == null)
            {
                onProcessingNotifyCallback = null;
                audioChunks.Clear();
                StopStreaming();
                OnHandlerStopped(SpeechToTextHandlerStopReason.Stop, "recognizer stopped normally");
            }
            return true;
        }

        public override sealed bool StopRecognizing(Action<SpeechToTextRecognizeResult> callback, Action<SpeechToTextRecognizeResult> lastCallback, Action<SpeechToTextHandlerProcessingResponse> lastNotifyCallback)
        {
            if (!isStreaming)
            {
                return StopRecognizing(callback);
            }

            // what was said before the stop is still recognized, for the last callbacks
            AudioClip clip;
            // Audio still queued is dumped so the unfinished sentence is included.
            if (streamingQueueServices.ForceDumpAll(out clip) && clip != null)
            {
                audioChunks.Add(clip);
            }
            if (audioChunks.Count > 0 && lastCallback != null)
            {
                // The last sentence goes to the last callbacks, not to the registered listeners.
                Processing(lastCallback, lastNotifyCallback, true);
            }
            else
            {
                NotifyProcessing(lastNotifyCallback, SpeechToTextHandlerProcessingStatus.RecognizingNoResult);
            }
            audioChunks.Clear();

            onProcessingNotifyCallback = null;
            if (callback != null)
            {
                onSpeechToTextRecognizeCallback -= callback;
            }
            // Unlike the single-callback overload, every listener is dropped here.
            onSpeechToTextRecognizeCallback = null;
            StopStreaming();
            OnHandlerStopped(SpeechToTextHandlerStopReason.Stop, "recognizer stopped normally");
            return true;
        }

        private void StartStreaming()
        {
            isStreaming = true;
            // Only one loop may read the queue, so an old one is killed first.
            if (streamingCoroutine != null)
            {
                StopCoroutine(streamingCoroutine);
            }
            streamingCoroutine = StartCoroutine(StreamingAudioAndWaitForResponse());
        }

        private void StopStreaming()
        {
            // This only clears the flag. The loop leaves on its next check and then stops the
            // queue itself.
            isStreaming = false;
        }

        private IEnumerator StreamingAudioAndWaitForResponse()
        {
            streamingQueueServices.StartStreaming();
            audioChunks.Clear();
            bool isSpeaking = false;
            // The timeout only matters after voice is detected, so starting it now is harmless.
            float silentTimeout = Time.realtimeSinceStartup;
            Debug.Log("[NonStreamingSpeechToTextHandler::StreamingAudioAndWaitForResponse] coroutine started");

            while (isStreaming)
            {
                if (!streamingQueueServices.IsStreaming())
                {
                    Debug.Log("[NonStreamingSpeechToTextHandler::StreamingAudioAndWaitForResponse] streaming queue stopped, abort...");
                    StopStreaming();
                    OnHandlerStopped(SpeechToTextHandlerStopReason.Timeout, "streaming queue stopped");
                    yield break;
                }

                // While speaking, the lower end threshold applies, so short dips do not cut the
                // sentence.
                float threshold = isSpeaking ? endSpeakingThreshold : startSpeakingThreshold;
                if (streamingQueueServices.IsSpeaking(speakingTimeoutSampleWindow, threshold))
                {
                    if (!isSpeaking)
                    {
                        NotifyProcessing(SpeechToTextHandlerProcessingStatus.VoiceDetected);
                    }
                    isSpeaking = true;
                    // Each loud window pushes the end of the sentence 0.6 s further out.
                    silentTimeout = Time.realtimeSinceStartup + speakingTimeOutThreshold;
                }

                if (Time.realtimeSinceStartup > silentTimeout)
                {
                    if (isSpeaking)
                    {
                        NotifyProcessing(SpeechToTextHandlerProcessingStatus.Silence);
                        AudioClip clip;
                        // Dumping the queue catches the tail that has not formed a full chunk yet.
                        if (streamingQueueServices.ForceDumpAll(out clip) && clip != null)
                        {
                            audioChunks.Add(clip);
                        }
                        if (audioChunks.Count > 0)
                        {
                            Processing(onSpeechToTextRecognizeCallback, onProcessingNotifyCallback, false);
                            audioChunks.Clear();
                        }
                    }
                    // This is also reached while silent; it just keeps the state off.
                    isSpeaking = false;
                }

                if (streamingQueueServices.IsChunkAvailable())
                {
                    AudioClip clip;
                    streamingQueueServices.GetNextChunk(out clip);
                    // Chunks read while silent are thrown away, so only speech is collected.
                    if (isSpeaking && clip != null)
                    {
                        audioChunks.Add(clip);
                    }
                }
                else
                {
                    // Yields only once the queue is empty, so a backlog is drained within one
                    // frame.
                    yield return null;
                }
            }

            Debug.Log("[NonStreamingSpeechToTextHandler::StreamingAudioAndWaitForResponse] coroutine stopped");
            streamingQueueServices.StopStreaming();
        }

        private void Processing(Action<SpeechToTextRecognizeResult> resultCallback, Action<SpeechToTextHandlerProcessingResponse> notifyCallback, bool isLast)
        {
            AudioClip mergeClip = AudioUtil.Combine(audioChunks.ToArray());
            if (mergeClip == null || mergeClip.length < MinAudioLengthSec)
            {
                // The last sentence reports no result, since no later sentence can follow.
                NotifyProcessing(notifyCallback, isLast ? SpeechToTextHandlerProcessingStatus.RecognizingNoResult : SpeechToTextHandlerProcessingStatus.NotEnoughAudioToProcess);
                return;
            }
            if (resultCallback == null)
            {
                NotifyProcessing(notifyCallback, SpeechToTextHandlerProcessingStatus.MissingRecognitionCallback);
                return;
            }
            Debug.LogFormat("[NonStreamingSpeechToTextHandler::Processing] audioInfo: {0} secs, {1} samples, {2} Hz, {3} channels",
                mergeClip.length, mergeClip.samples, mergeClip.frequency, mergeClip.channels);

            // The Ex variant runs only when someone listens for status.
            if (notifyCallback != null)
            {
                ProcessAudioToTextEx(mergeClip, resultCallback, notifyCallback);
            }
            else
            {
                // the services report their status through a callback even when nobody listens
                ProcessAudioToText(mergeClip, resultCallback, response => { });
            }
        }
    }
}
