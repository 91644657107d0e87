/*
 * Splits streamed audio into utterances by voice activity and passes each merged utterance to a
 * subclass's ProcessAudioToEmotion. An AudioResourceStreamingService component is added on Awake
 * or Setup. StartRecognizing starts a coroutine that polls this service every frame, collects
 * chunks while speech is detected, and flushes them once silence outlasts a timeout. Stopping only
 * clears isStreaming; the coroutine notices on its next loop check, processes any leftover chunks
 * and stops the service. Streaming ends only when the last result callback is removed, so several
 * callers can share one running handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using VRPrototype.VoiceRecognition.Utilities;
using VR = VRPrototype.VoiceRecognition.Definitions;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    public abstract class NonStreamingEmotionRecognitionHandler : EmotionRecognitionHandler
    {
        private List<AudioClip> audioChunks = new List<AudioClip>();
        /// <summary>
        /// Two thresholds passed to IsSpeaking: 0.015 while waiting for speech to begin, and 0.005
        /// once speech is under way.
        /// </summary>
        private float startSpeakingThreshold = 0.015f;
        private float endSpeakingThreshold = 0.005f;
        /// <summary>
        /// Sample window handed to IsSpeaking with the current threshold on every poll.
        /// </summary>
        private int speakingTimeoutSampleWindow = 256;
        /// <summary>
        /// Seconds without a speech detection before the current utterance is closed and processed.
        /// </summary>
        private float speakingTimeOutThreshold = 0.3f;

        private AudioResourceStreamingService streamingQueueServices;
        private bool isStreaming;
        /// <summary>
        /// Kept so a new start can halt a coroutine that has not yet seen isStreaming go false, and
        /// so two loops never read the same service.
        /// </summary>
        private Coroutine streamingCoroutine;

        /// <summary>
        /// Receives one clip merged from all chunks of an utterance. It runs inside the coroutine
        /// on Unity's main loop.
        /// </summary>
        protected abstract void ProcessAudioToEmotion(AudioClip audioClip);
        
        private void Awake()
        {
            this.OnHandlerAwake();
        }

        private void OnDestroy()
        {
            this.OnHandlerDestroy();
        }

        /// <summary>
        /// Overrides should call the base, or the streaming service is not created until Setup is
        /// called.
        /// </summary>
        protected virtual void OnHandlerAwake()
        {
            if (this.streamingQueueServices == null)
            {
                this.streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
        }

        /// <summary>
        /// Clears the flag and stops and removes the streaming service. This relies on
        /// OnHandlerAwake having created the service.
        /// </summary>
        protected virtual void OnHandlerDestroy()
        {
            this.StopStreaming();
            this.streamingQueueServices.StopStreaming();
            Destroy(this.streamingQueueServices);
        }

        /// <summary>
        /// Creates the service if it is missing, so Setup works in any order relative to Awake. The
        /// result is whatever the service's Setup returns.
        /// </summary>
        public bool Setup(IAudioResource audioResource)
        {
            if (this.streamingQueueServices == null)
            {
                this.streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
            return this.streamingQueueServices.Setup(audioResource);
        }

        public bool Setup(IAudioResource audioResource, int sampleStep)
        {
            if (this.streamingQueueServices == null)
            {
                this.streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
            return this.streamingQueueServices.Setup(audioResource, sampleStep);
        }

        public override sealed bool IsRunning()
        {
            return this.isStreaming;
        }

        /// <summary>
        /// Removing before adding keeps a repeated start with the same delegate down to one
        /// registration. The call returns true when streaming was already running as well as when
        /// it starts.
        /// </summary>
        public override sealed bool StartRecognizing(Action<EmotionRecognizeResult> callback)
        {
            if (callback == null)
            {
                Debug.Log("[NonStreamingEmotionRecognitionHandler::StartRecognizing] input callback is null, abort...");
                return false;
            }

            this.onEmotionRecognizeCallback -= callback;
            this.onEmotionRecognizeCallback += callback;

            if (this.isStreaming)
            {
                Debug.Log("[NonStreamingEmotionRecognitionHandler::StartRecognizing] streaming is already running, skip...");
                return true;
            }

            this.StartStreaming();
            return true;
        }

        /// <summary>
        /// Removes the callback; unknown callbacks still return true. Streaming stops, and a normal
        /// Stop notification is raised, only when no result callbacks remain.
        /// </summary>
        public override sealed bool StopRecognizing(Action<EmotionRecognizeResult> callback)
        {
            if (callback == null)
            {
                Debug.Log("[NonStreamingEmotionRecognitionHandler::StopRecognizing] input callback is null, abort...");
                return false;
            }

            this.onEmotionRecognizeCallback -= callback;

            if (!this.isStreaming)
            {
                Debug.Log("[NonStreamingEmotionRecognitionHandler::StopRecognizing] streaming is already stopped, skip...");
                return true;
            }

            if(this.onEmotionRecognizeCallback == null)
            {
                this.StopStreaming();
                this.OnHandlerStopped(EmotionRecognizeHandlerStopReason.Stop, "recognizer stopped normally");
            }

            return true;
        }

        /// <summary>
        /// The flag is set before the coroutine starts because the loop condition reads it.
        /// Stopping an old coroutine skips that coroutine's leftover flush and its final service
        /// stop.
        /// </summary>
        private void StartStreaming()
        {
            this.isStreaming = true;
            if (this.streamingCoroutine != null)
            {
                this.StopCoroutine(this.streamingCoroutine);
            }
            this.streamingCoroutine = this.StartCoroutine(this.StreamingAudioAndWaitForResponse());
        }

        private void StopStreaming()
        {
            this.isStreaming = false;
        }

        private IEnumerator StreamingAudioAndWaitForResponse()
        {
            this.streamingQueueServices.StartStreaming();
            this.audioChunks.Clear();
            bool isSpeaking = false;
            // Starts at the current time. A frame with no speech before any detection passes the
            // deadline, but because isSpeaking is false nothing is flushed.
            float silentTimeout = Time.realtimeSinceStartup;
            float threshold = 0.0f;
            Debug.Log("[NonStreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] coroutine started");

            // While chunks are available the loop keeps draining them without yielding, so a
            // backlog is consumed in a single frame. It yields only once the queue is empty.
            while (this.isStreaming)
            {
                // If the service stops by itself, the handler stops too and reports an Error,
                // skipping the leftover flush below.
                if (!this.streamingQueueServices.IsStreaming())
                {
                    Debug.Log("[NonStreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] streaming queue stopped, abort...");
                    this.StopStreaming();
                    this.OnHandlerStopped(EmotionRecognizeHandlerStopReason.Error, "streaming queue stopped");
                    yield break;
                }

                if (!isSpeaking)
                {
                    threshold = this.startSpeakingThreshold;
                }
                else
                {
                    threshold = this.endSpeakingThreshold;
                }

                if (streamingQueueServices.IsSpeaking(this.speakingTimeoutSampleWindow, threshold))
                {
                    if (!isSpeaking)
                    {
                        Debug.LogFormat("[NonStreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] voice detected, started extracting audios at {0}", Time.realtimeSinceStartup);
                    }
                    isSpeaking = true;
                    // Each detection pushes the deadline forward. For example, a detection at t =
                    // 10.0 s sets the deadline to 10.3 s; with no further detection, the first
                    // poll after 10.3 s closes the utterance.
                    silentTimeout = Time.realtimeSinceStartup + this.speakingTimeOutThreshold;
                }

                // Closing an utterance: ForceDumpAll pulls audio the service has not yet cut into
                // a chunk, then all collected chunks are merged and processed. isSpeaking is
                // cleared whether or not an utterance was open.
                if (Time.realtimeSinceStartup > silentTimeout)
                {
                    if (isSpeaking)
                    {
                        Debug.LogFormat("[NonStreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] voice go silence, stop extracting audios and dump at {0}", Time.realtimeSinceStartup);

                        AudioClip clip;
                        if (this.streamingQueueServices.ForceDumpAll(out clip))
                        {
                            this.audioChunks.Add(clip);
                        }

                        if (this.audioChunks.Count > 0)
                        {
                            this.Processing();
                            this.audioChunks.Clear();
                        }
                    }
                    isSpeaking = false;
                }

                // A chunk is kept only while speaking. A chunk arriving during silence is dropped,
                // but it also triggers processing of any chunks still pending.
                if (this.streamingQueueServices.IsChunkAvailable() == true)
                {
                    AudioClip clip;
                    this.streamingQueueServices.GetNextChunk(out clip);

                    float[] data = new float[clip.samples];

                    clip.GetData(data, 0);
                    if (isSpeaking)
                    {
                        this.audioChunks.Add(clip);
                    }
                    else
                    {
                        if (this.audioChunks.Count > 0)
                        {
                            this.Processing();
                            this.audioChunks.Clear();
                        }
                    }
                }
                else
                {
                    yield return null;
                }

            }

            // dump left chunks
            if (this.audioChunks.Count > 0)
            {
                Debug.Log("[NonStreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] corutine is going to stopped, there is audio chunks left, processing...");
                this.Processing();
                this.audioChunks.Clear();
            }
            Debug.Log("[NonStreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] coroutine stopped");
            streamingQueueServices.StopStreaming();
        }

        /// <summary>
        /// Merges the chunks in arrival order. Callers check Count &gt; 0 first and clear the list
        /// afterwards, so each chunk is processed once.
        /// </summary>
        private void Processing()
        {
            AudioClip mergeClip = AudioUtil.Combine(this.audioChunks.ToArray());
            Debug.LogFormat("[NonStreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] audioInfo: {0} secs, {1} samples, {2} Hz, {3} channels",
                mergeClip.length, mergeClip.samples, mergeClip.frequency, mergeClip.channels);

            this.ProcessAudioToEmotion(mergeClip);
        }
    }
}
