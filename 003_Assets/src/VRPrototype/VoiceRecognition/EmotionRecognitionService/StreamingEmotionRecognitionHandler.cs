using System.Collections;
using UnityEngine;

using VRPrototype.VoiceRecognition.Utilities;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    ///
    /// Implement streaming based emotionRecognitionHandler based definition, this handler will keep audio stream resource and check whether speakers speaking,
    /// if speaking detected, sampling speaking sountracks by detecting predefined windows by volume, and invoke emotion recognition services by predefined method.
    ///
    /// Note:
    ///     Inherent for streaming based emotion handler to implement `custom emotion recognition service` for voice-to-emotion
    ///
    /// </summary>
    public abstract class StreamingEmotionRecognitionHandler : EmotionRecognitionHandler
    {
        // adjustable parameters
        private float startSpeakingThreshold = 0.015f;
        /// <summary>
        /// Start threshold is higher than the end threshold, so a louder level is needed to enter
        /// speaking mode than to stay in it. This stops the state flickering around a single level.
        /// </summary>
        private float endSpeakingThreshold = 0.005f;
        /// <summary>
        /// Number of samples passed to IsSpeaking for each volume check.
        /// </summary>
        private int speakingTimeoutSampleWindow = 256;
        /// <summary>
        /// Seconds of real time without a voiced check before a speech segment is closed and its
        /// remaining samples are dumped.
        /// </summary>
        private float speakingTimeOutThreshold = 1.0f;


        private AudioResourceStreamingService streamingQueueServices = null;

        private bool isStreaming = false;
        private Coroutine streamingCoroutine = null;

        // abstract method

        protected abstract void ProcessAudioToEmotion(AudioClip audioClip);


        //
        // Unity lifecycle methods
        //
        private void Awake()
        {
            // this will ensure setup method has been invoked
            OnHandlerAwake();
        }

        private void OnDestroy()
        {
            OnHandlerDestroy();
        }


        //
        // Handler lifecycle methods (will be invoked by manager registration or unregistration)
        //

        // overridable method to awake streaming based emotion recognition handler life cycle
        protected virtual void OnHandlerAwake()
        {
            // because this handler is streaming-based, must have a AudioResourceStreamingServices
            if (streamingQueueServices == null)
            {
                // Either this or Setup creates the service, whichever runs first. The other reuses
                // it, so the service is never added twice.
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }
        }

        // overridable method to destroy streaming based emotion recognition handler life cycle
        protected virtual void OnHandlerDestroy()
        {
            // Unity stops this component's coroutines when it is destroyed, so the coroutine's own
            // cleanup after its loop never runs. The service is therefore stopped here directly.
            StopStreaming();
            streamingQueueServices.StopStreaming();
            Destroy(streamingQueueServices);
        }

        /// <summary>
        ///
        /// Setup a streaming queue resource services,
        /// the streaming services may support data source from microphone or raw audio data stream
        ///
        /// </summary>
        /// <param name="audioResource">
        /// The streaming queue type (microphone, resourceQueue).
        /// </param>
        public bool Setup(IAudioResource audioResource)
        {
            // Same lazy creation as in OnHandlerAwake, so Setup works whichever of the two runs
            // first.
            if (streamingQueueServices == null)
            {
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }

            return streamingQueueServices.Setup(audioResource);
        }

        /// <summary>
        ///
        /// Setup a streaming queue resource services with a sample step
        ///
        /// </summary>
        /// <param name="audioResource">
        /// The streaming queue type (microphone, resourceQueue).
        /// </param>
        /// <param name="sampleStep">
        /// The audio sample step (how much sample to forward in chunk data provider)
        /// microphone only forwards 1 at once, valid number is >= 1             
        /// </param>
        public bool Setup(IAudioResource audioResource, int sampleStep)
        {
            if (streamingQueueServices == null)
            {
                streamingQueueServices = gameObject.AddComponent<AudioResourceStreamingService>();
            }

            return streamingQueueServices.Setup(audioResource, sampleStep);
        }



        //
        // abstract methods implement for EmotionRecognitionHandle Class
        //

        /// <summary>
        ///
        /// Emotion recognition handler should provide methods to check whether recognition is running
        /// </summary>
        /// 
        /// <return>
        /// Return the the emotion recognition handler instance status
        /// </return>
        public sealed override bool IsRunning()
        {
            return isStreaming;
        }

        /// <summary>
        /// Emotion recognition handler should provide methods to enable recognition
        /// </summary>
        /// <param name="callback">
        /// The recognition callback for the handler to wrap result statistic info from recognition service      
        /// </param>
        /// 
        /// <return>
        /// This method is supposed to be asynchronous, if starting fail, return false.
        /// The handler should invoke callback after the results are returned.
        /// </return>
        public sealed override bool StartRecognizing(System.Action<EmotionRecognizeResult> callback)
        {
            if (callback == null)
            {
                Debug.Log("[StreamingEmotionRecognitionHandler::StartRecognizing] input callback is null, abort...");
                return false;
            }

            // Remove-then-add keeps one subscription per delegate, so calling StartRecognizing
            // twice with the same callback still invokes it once per result.
            onEmotionRecognizeCallback -= callback;
            onEmotionRecognizeCallback += callback;

            // A further subscriber joins the running stream without restarting it.
            if (isStreaming)
            {
                Debug.Log("[StreamingEmotionRecognitionHandler::StartRecognizing] streaming is already running, skip...");

                return true;
            }

            StartStreaming();

            return true;
        } // end StartRecognizing method


        /// <summary> 
        /// Emotion recognition handler should provide methods to disable recognition
        /// </summary>
        /// <param name="callback">
        /// The recognition callback for the handler to wrap result statistic info from recognition service      
        /// </param>
        /// 
        /// <return>
        /// This method is supposed to be asynchronous, if stopping fail, return false.
        /// The handler should invoke callback after the results are returned.
        /// </return>
        public sealed override bool StopRecognizing(System.Action<EmotionRecognizeResult> callback)
        {
            if (callback == null)
            {
                Debug.Log("[StreamingEmotionRecognitionHandler::StopRecognizing] input callback is null, abort...");
                return false;
            }

            // Streaming only stops once the last subscriber is gone. Until then this returns true
            // and the handler keeps running for the others.
            onEmotionRecognizeCallback -= callback;

            if (!isStreaming)
            {
                Debug.Log("[StreamingEmotionRecognitionHandler::StopRecognizing] streaming is already stopped, skip...");
                return true;
            }

            // need to check whether emotion recognizer still has subscriber, since
            // this method allows non-instance subscriber
            if (onEmotionRecognizeCallback == null)
            {
                StopStreaming();
                OnHandlerStopped(EmotionRecognizeHandlerStopReason.Stop, "recognizer stopped normally");
            }

            return true;
        } // end StopRecognizing method

        //
        // streaming based emotion handler method
        //

        private void StartStreaming()
        {
            // Set before the coroutine starts, because its loop exits as soon as the flag reads
            // false.
            isStreaming = true;

            // A previous coroutine may still be alive if StopStreaming cleared the flag but the
            // loop has not checked it yet. Stopping it keeps two loops from reading the same
            // queue. That old coroutine then skips its tail cleanup, which the new one's
            // StartStreaming on the service follows anyway.
            if (streamingCoroutine != null)
            {
                this.StopCoroutine(streamingCoroutine);
            }
            streamingCoroutine = this.StartCoroutine(StreamingAudioAndWaitForResponse());
        } // end StartStreaming method


        /// <summary>
        /// Only clears the flag. The coroutine notices on its next iteration and does the
        /// StopSpeaking and service shutdown itself.
        /// </summary>
        private void StopStreaming()
        {
            isStreaming = false;
        } // end StopStreaming method

        private IEnumerator StreamingAudioAndWaitForResponse()
        {
            streamingQueueServices.StartStreaming();

            // initial speaking status
            bool isSpeaking = false;
            // Starts at "now", so before any speech the timeout test already passes. With
            // isSpeaking false it only keeps the state silent.
            float silentTimeout = Time.realtimeSinceStartup;
            float speakingThreshold = 0f;

            Debug.Log("[StreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] coroutine started");

            while (isStreaming)
            {
                // The service stopping on its own is reported as an Error stop, unlike
                // StopRecognizing, which reports a normal Stop.
                if (!streamingQueueServices.IsStreaming())
                {
                    Debug.Log("[StreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] streaming queue stopped, abort...");
                    StopStreaming();
                    OnHandlerStopped(EmotionRecognizeHandlerStopReason.Error, "streaming queue stopped");
                    yield break;
                }

                // Check whether speaker is speaking, if yes switch to speaking mode and keep processing speech by dump samples
                // otherwise check whether ending speaking mode and stop

                // we need to define different threshold for "start speaking" and "end speaking". while user start speaking, it's time consuming
                // to always keep a lower threshold which is required to end speaking. 
                // shift between lower threshold and high threshold is necessary, so to prevent user hears something near just "one/few end of speaking threshold",
                // and always active streaming untill next time "silent timeout".

                if (!isSpeaking)
                {
                    // Silent: the higher start threshold must be crossed to begin a segment.
                    speakingThreshold = startSpeakingThreshold;
                }
                else
                {
                    // Speaking: the lower end threshold is enough to keep the segment open.
                    speakingThreshold = endSpeakingThreshold;
                }

                if (streamingQueueServices.IsSpeaking(speakingTimeoutSampleWindow, speakingThreshold))
                {
                    // while speaking mode from "silent" to "speaking", trigger a speaking till silent timeout begin
                    if (!isSpeaking)
                    {
                        Debug.LogFormat("[StreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] voice detected, started extracting audios at {0}", Time.realtimeSinceStartup);
                        StartSpeaking();
                    }

                    isSpeaking = true;

                    // re-count silent timeout if speaking
                    silentTimeout = Time.realtimeSinceStartup + speakingTimeOutThreshold;
                }

                // Check whether speaking mode still keep in timeout, otherwise swich to silent mode
                // and need to dump all remain samples
                if (Time.realtimeSinceStartup > silentTimeout)
                {
                    if (isSpeaking)
                    {
                        // hit timeout, dump out all remain samples and end trigger
                        Debug.LogFormat("[StreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] voice go silence, stop extracting audios at {0}", Time.realtimeSinceStartup);

                        AudioClip fullStreamingAudioClip;
                        // The remaining buffered samples are processed only when the dump returns
                        // true. StopSpeaking is called either way, so it always pairs with
                        // StartSpeaking.
                        if (streamingQueueServices.ForceDumpAll(out fullStreamingAudioClip))
                        {
                            Processing(fullStreamingAudioClip);
                        }

                        StopSpeaking();
                    }
                    isSpeaking = false;
                }

                // while speaking and chunk data is available, get next available chunk and send it
                if (streamingQueueServices.IsChunkAvailable())
                {
                    AudioClip dumpedChunkAudioClip;
                    streamingQueueServices.GetNextChunk(out dumpedChunkAudioClip);

                    float[] tmp = new float[dumpedChunkAudioClip.samples];
                    dumpedChunkAudioClip.GetData(tmp, 0);

                    // Chunks read while silent are consumed but not processed, so the queue does
                    // not back up between segments.
                    if (isSpeaking)
                    {
                        Processing(dumpedChunkAudioClip);
                    }
                }
                else
                {
                    yield return null;
                }
            } // end while of (isStreaming)

            Debug.Log("[StreamingEmotionRecognitionHandler::StreamingAudioAndWaitForResponse] coroutine stopped");

            // check if streaming is about to be stopped and speaking status has not been triggered
            // we have to invoke trigger ending manually
            if (isSpeaking)
            {
                StopSpeaking();
            }

            streamingQueueServices.StopStreaming();
        } // end StreamingAudioAndWaitForResponse method 

        private void Processing(AudioClip audioClip)
        {
            ProcessAudioToEmotion(audioClip);
        } // end Processing method

        /// <summary>
        ///
        /// While emotion recognition processing start speaking
        /// a time to implement for the emotion handler to process extra procedures
        ///
        /// </summary>
        protected virtual void StartSpeaking()
        {
            // leave empty to allow override
        } // end StartSpeaking method

        /// <summary>
        ///
        /// While emotion recognition processing stop speaking
        /// a time to implement for the emotion handler to process extra procedures
        ///
        /// </summary>
        protected virtual void StopSpeaking()
        {
            // leave empty to allow override
        } // end StopSpeaking method

    } // end StreamingEmotionRecognitionHandler class
} // end VRPrototype.VoiceRecognition.EmotionRecognitionService namespace
