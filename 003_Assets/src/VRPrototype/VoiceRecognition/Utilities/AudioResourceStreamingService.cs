/*
 * Cuts audio being written into an IAudioResource ring buffer into fixed-length AudioClip chunks
 * that a consumer can pull. Setup must run first: it stores the resource, picks the chunk length
 * and attaches a VAD component. StartStreaming then launches StreamingChunkCoroutine, which
 * follows the resource's write position every frame and queues a clip each time the writer passes
 * the next dump position, joining the two pieces when a chunk crosses the buffer end. Consumers
 * dequeue clips with GetNextChunk, or use ForceDumpAll to take everything at once, including the
 * partial chunk since the last dump; ForceDumpAll and the coroutine share previousDumpPos and
 * nextDumpPosition. Update keeps the write-activity timestamp that IsSpeaking relies on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    public class AudioResourceStreamingService : AudioStreamingService
    {
        private IAudioResource streamingResource;

        /// <summary>
        /// Setup refuses to run while this is true, and it is the loop condition of the chunking
        /// coroutine, so clearing it ends the loop on the loop's next pass.
        /// </summary>
        private bool isStreaming = false;

        /// <summary>
        /// Ring-buffer index where the next chunk starts; the coroutine advances it after each dump
        /// and ForceDumpAll moves it to the writer.
        /// </summary>
        private int previousDumpPos = 0;
        private int previousWritePosition = 0;
        /// <summary>
        /// Real time of the last observed write-position change; IsSpeaking reports silence once
        /// this is more than updateSilenceThreshold seconds old.
        /// </summary>
        private float lastWritePositionUpdateTime = 0;

        /// <summary>
        /// Checked with Count &gt; queueLength before each enqueue, so the queue grows to 31 chunks
        /// and then drops its oldest chunk for each new one.
        /// </summary>
        private const int queueLength = 30;
        private float defaultChunkDuration = 0.5f;
        /// <summary>
        /// Chunk length in samples, fixed by Setup; for example, 0.5 s at 16000 Hz gives 8000.
        /// </summary>
        private int sampleStep;
        /// <summary>
        /// End index of the chunk being collected; it is smaller than previousDumpPos when the
        /// chunk wraps past the buffer end.
        /// </summary>
        private int nextDumpPosition;

        private Queue<AudioClip> audioClipChunks = new Queue<AudioClip>();

        private float updateSilenceThreshold = 0.5f;

        private bool estimateSampleStep = true;
        private int userDefineSampleStep = 25600;

        private IVad vadDetector;

        private MultiThreadQueue<float[]> multiThreadQueue;
        private int previousWriteVadDataPosition = 0;
        /// <summary>
        /// Number of queued chunks that IsChunkAvailable holds back; StartStreaming resets it to 0.
        /// </summary>
        private int reserveChunk = 0;

        private Queue<AudioClip> reserveAudioClipChunks = new Queue<AudioClip>();

        /// <summary>
        /// Polls the write position each frame while streaming, so the activity timestamp stays
        /// current even when nobody calls IsSpeaking.
        /// </summary>
        void Update()
        {
            if (isStreaming == true)
            {
                UpdateWritePosition();
            }
        }

        private void UpdateWritePosition()
        {
            if (streamingResource.GetWritePosition() != previousWritePosition)
            {
                lastWritePositionUpdateTime = Time.realtimeSinceStartup;
            }
            previousWritePosition = streamingResource.GetWritePosition();
        }

        public bool Setup(IAudioResource audioResource)
        {
            if (isStreaming == false)
            {
                streamingResource = audioResource;
                defaultChunkDuration = 0.5f;
                // The duration is capped at half the buffer so the step stays below the buffer
                // size, which the single wrap in GetNextDumpPosition needs; a 0.6 s buffer gives
                // min(0.5, 0.3) = 0.3 s.
                float duration = Mathf.Min(defaultChunkDuration, streamingResource.GetLengthInSecs() / 2);
                if (estimateSampleStep)
                {
                    sampleStep = GetChunkSampleStep(duration);
                }
                else
                {
                    sampleStep = userDefineSampleStep;
                }
                // The VAD component is added only on the first Setup and is reused by later calls.
                if (vadDetector == null)
                {
                    vadDetector = gameObject.AddComponent<BraribexVad>();
                }
                return true;
            }
            else
            {
                Debug.Log("[AudioResourceStreamingService] fail assign StreamingQueueServices, service is running");
                return false;
            }
        }

        /// <summary>
        /// Works like the other overload, but the chunk length is the caller's sample count.
        /// Because estimateSampleStep stays cleared, later calls to either overload also use the
        /// user-defined step.
        /// </summary>
        public bool Setup(IAudioResource audioResource, int sampleStepSetting)
        {
            if (isStreaming == false)
            {
                streamingResource = audioResource;
                userDefineSampleStep = sampleStepSetting;
                estimateSampleStep = false;
                defaultChunkDuration = 0.5f;
                float duration = Mathf.Min(defaultChunkDuration, streamingResource.GetLengthInSecs() / 2);
                if (estimateSampleStep)
                {
                    sampleStep = GetChunkSampleStep(duration);
                }
                else
                {
                    sampleStep = userDefineSampleStep;
                }
                if (vadDetector == null)
                {
                    vadDetector = gameObject.AddComponent<BraribexVad>();
                }
                return true;
            }
            else
            {
                Debug.Log("[AudioResourceStreamingService] fail assign StreamingQueueServices, service is running");
                return false;
            }
        }

        public override bool StartStreaming()
        {
            Debug.Log("[AudioResourceStreamingService][StartStreaming]");

            if (streamingResource == null)
            {
                Debug.Log("[AudioResourceStreamingService::StartStreamingQueue] streamingSource is null, abort...");
                return false;
            }

            reserveChunk = 0;
            Debug.Log("[AudioResourceStreamingService::StartStreamingQueue] reserveChunk: " + reserveChunk);

            isStreaming = true;
            // Chunks left from an earlier run are discarded, so a new stream starts with an empty
            // queue.
            if (audioClipChunks != null)
            {
                audioClipChunks.Clear();
            }
            StartCoroutine(StreamingChunkCoroutine());
            return true;
        }

        public override bool StopStreaming()
        {
            isStreaming = false;
            Debug.Log("[StopStreaming] audioClipChunks : " + audioClipChunks.Count);
            StopCoroutine(StreamingChunkCoroutine());
            return true;
        }

        public override bool IsChunkAvailable()
        {
            if (audioClipChunks.Count > reserveChunk)
            {
                return true;
            }
            return false;
        }

        public override bool IsStreaming()
        {
            return isStreaming;
        }

        public override bool GetNextChunk(out AudioClip audioClip)
        {

            // Returns chunks oldest first and, unlike IsChunkAvailable, ignores reserveChunk.
            if (audioClipChunks.Count == 0)
            {
                audioClip = null;
                return false;
            }
            audioClip = audioClipChunks.Dequeue();
            return true;
        }

        public override bool IsSpeaking(int sampleWindow, float threshold)
        {
            UpdateWritePosition();
            // If the writer hasn't moved for more than updateSilenceThreshold (0.5 s), the input
            // counts as silent and no samples are read.
            if (Time.realtimeSinceStartup - lastWritePositionUpdateTime > updateSilenceThreshold)
            {
                return false;
            }

            if (!streamingResource.IsRunning())
            {
                return false;
            }
            int currentWritePos = streamingResource.GetWritePosition();
            // A write position at or past the sample length is treated as invalid.
            if (currentWritePos >= streamingResource.GetSampleLength())
            {
                Debug.Log("[AudioResourceStreamingService::IsSpeaking] write position error, return false...");
                return false;
            }
            // The window ends at the write position; near the buffer start it is clamped to index
            // 0 instead of wrapping to the buffer end.
            int fromPos = currentWritePos - sampleWindow;
            if (fromPos < 0)
            {
                fromPos = 0;
            }
            float[] writeData = new float[sampleWindow];
            streamingResource.GetData(writeData, fromPos);
            // This is a peak-magnitude test. With a window minimum of -0.3 and a maximum of 0.2
            // the peak is 0.3, which counts as speech only if threshold is 0.3 or less.
            if (Mathf.Max(Mathf.Abs(Mathf.Min(writeData)), Mathf.Max(writeData)) < threshold)
            {
                return false;
            }
            return true;
        }

        public override bool ForceDumpAll(out AudioClip audioClip)
        {
            if (!streamingResource.IsValid())
            {
                Debug.Log("[AudioResourceStreamingService::ForceDumpAll] resource buffer not available, return false...");
                audioClip = null;
                return false;
            }
            int currentWritePos = streamingResource.GetWritePosition();
            if (currentWritePos >= streamingResource.GetSampleLength())
            {
                Debug.Log("[AudioResourceStreamingService::ForceDumpAll] write position error, return false...");
                audioClip = null;
                return false;
            }
            // Queued chunks go in first and the partial tail last, so the combined clip is in time
            // order.
            List<AudioClip> chunks = new List<AudioClip>();
            {
                // add previous dumped chunks
                if (audioClipChunks.Count > 0)
                {
                    chunks.AddRange(audioClipChunks.ToArray());
                    audioClipChunks.Clear();
                }
                // When the writer has wrapped, the tail is taken in two pieces. For a length of
                // 48000, previousDumpPos 44000 and the writer at 3000, it takes 44000..48000 and
                // then 0..3000, 7000 samples in all.
                if (currentWritePos != previousDumpPos)
                {
                    // get last chunk
                    if (currentWritePos < previousDumpPos)
                    {
                        // at the end 
                        chunks.Add(GetClipByPos(previousDumpPos, (streamingResource.GetSampleLength() - previousDumpPos)));

                        // at the beginning
                        if (currentWritePos > 0)
                        {
                            // This piece is skipped when the writer sits exactly at 0, because the
                            // end piece already reaches the wrap point.
                            chunks.Add(GetClipByPos(0, currentWritePos));
                        }
                    }
                    else
                    {
                        // at the middle
                        chunks.Add(GetClipByPos(previousDumpPos, (currentWritePos - previousDumpPos)));
                    }
                }
            }
            // Nothing is returned when the queue was empty and the writer hasn't moved since the
            // last dump.
            if (chunks.Count == 0)
            {
                audioClip = null;
                return false;
            }
            audioClip = AudioUtil.Combine(chunks.ToArray());
            // The next chunk starts where this dump ended, and the coroutine's target moves one
            // sampleStep beyond that point.
            previousDumpPos = currentWritePos;
            nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, streamingResource.GetSampleLength());
            return true;
        }

        /// <summary>
        /// Copies length floats from the resource, starting at fromPos, into a new non-streamed
        /// clip named "Recording" with the resource's channel count and frequency. Callers keep
        /// each range inside the buffer and split wrapped ranges themselves.
        /// </summary>
        private AudioClip GetClipByPos(int fromPos, int length)
        {
            float[] source = new float[length];
            streamingResource.GetData(source, fromPos);
            AudioClip chunk = AudioClip.Create("Recording", length, streamingResource.GetChannels(), streamingResource.GetFrequency(), false);
            chunk.SetData(source, 0);
            return chunk;
        }

        IEnumerator PushVadDataCoroutine()
        {
            Debug.Log("[AudioResourceStreamingService::PushVadDataCoroutine] corutine started");
            while (isStreaming)
            {
                int currentWritePos = streamingResource.GetWritePosition();
                if (currentWritePos >= streamingResource.GetSampleLength())
                {
                    Debug.Log("[AudioResourceStreamingService::PushVadDataCoroutine] write position error.");
                    StopStreaming();
                    yield break;
                }
                if (currentWritePos != previousWriteVadDataPosition)
                {
                    // enqueue vad 
                    if (currentWritePos < previousWriteVadDataPosition)
                    {
                        int loopNum = (streamingResource.GetSampleLength() - previousWriteVadDataPosition + (currentWritePos + 1)) / vadDetector.GetInputDataLength();
                        for (int i = 0; i < loopNum; ++i)
                        {
                            float[] source = new float[vadDetector.GetInputDataLength()];
                            streamingResource.GetData(source, previousWriteVadDataPosition);
                            multiThreadQueue.Enqueue(source);
                            previousWriteVadDataPosition += vadDetector.GetInputDataLength();
                            if (previousWriteVadDataPosition >= streamingResource.GetSampleLength())
                            {
                                previousWriteVadDataPosition -= streamingResource.GetSampleLength();
                            }
                        }
                    }
                    else
                    {
                        if (currentWritePos - previousWriteVadDataPosition >= vadDetector.GetInputDataLength())
                        {
                            int loopNum = (currentWritePos - previousWriteVadDataPosition) / vadDetector.GetInputDataLength();
                            for (int i = 0; i < loopNum; ++i)
                            {
                                float[] source = new float[vadDetector.GetInputDataLength()];
                                streamingResource.GetData(source, previousWriteVadDataPosition);
                                multiThreadQueue.Enqueue(source);
                                previousWriteVadDataPosition += vadDetector.GetInputDataLength();
                            }
                        }
                    }
                }
                yield return null;
            }
            Debug.Log("[AudioResourceStreamingService::PushVadDataCoroutine] corutine stopped");
        }

        IEnumerator StreamingChunkCoroutine()
        {
            Debug.Log("[AudioResourceStreamingService::StreamingChunkCoroutine] corutine started, sampleStep: " + sampleStep);

            int currentWritePos = 0;
            nextDumpPosition = 0;
            // Chunking starts where the writer stands when streaming begins, so audio written
            // earlier is never queued.
            previousDumpPos = streamingResource.GetWritePosition();
            nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, streamingResource.GetSampleLength());

            // The loop yields only when no chunk is ready, so after a stall it catches up on
            // several chunks within one frame.
            while (isStreaming)
            {
                currentWritePos = streamingResource.GetWritePosition();
                if (currentWritePos >= streamingResource.GetSampleLength())
                {
                    Debug.Log("[AudioResourceStreamingService::StreamingChunkCoroutine] write position error.");
                    StopStreaming();
                    yield break;
                }
                // Non-wrapping chunk: its end lies after its start, and the writer has reached
                // that end.
                if (nextDumpPosition >= previousDumpPos && currentWritePos >= nextDumpPosition)
                {
                    AudioClip chunk = GetClipByPos(previousDumpPos, nextDumpPosition - previousDumpPos);
                    if (audioClipChunks.Count > queueLength)
                    {
                        audioClipChunks.Dequeue(); // remove old chunk
                    }
                    audioClipChunks.Enqueue(chunk);
                    previousDumpPos = nextDumpPosition;
                    nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, streamingResource.GetSampleLength());

                }
                else if (nextDumpPosition < previousDumpPos && currentWritePos < previousDumpPos && currentWritePos >= nextDumpPosition)
                {
                    // Wrapping chunk: the end index is below the start, and the writer has wrapped
                    // and passed the end. With a length of 48000, a start of 44000 and a step of
                    // 8000, the end is 4000, so the chunk joins 44000..48000 with 0..4000.
                    AudioClip chunk0 = GetClipByPos(previousDumpPos, streamingResource.GetSampleLength() - previousDumpPos);
                    if (audioClipChunks.Count > queueLength)
                    {
                        audioClipChunks.Dequeue(); // remove old chunk
                    }
                    // When the end is exactly 0, the tail piece alone makes up the whole chunk.
                    if (nextDumpPosition > 0)
                    {
                        AudioClip chunk1 = GetClipByPos(0, nextDumpPosition);
                        AudioClip newChunk = AudioUtil.Combine(new AudioClip[] { chunk0, chunk1 });
                        audioClipChunks.Enqueue(newChunk);
                    }
                    else
                    {
                        audioClipChunks.Enqueue(chunk0);
                    }
                    previousDumpPos = nextDumpPosition;
                    nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, streamingResource.GetSampleLength());
                }
                else
                {
                    yield return null;
                }
            }
            Debug.Log("[AudioResourceStreamingService::StreamingChunkCoroutine] corutine stopped");
        }

        private int GetChunkSampleStep(float duration)
        {
            // Converts seconds into per-channel samples, rounding down.
            int step = Mathf.FloorToInt((duration) * streamingResource.GetFrequency());
            return step;
        }

        private int GetNextDumpPosition(int current, int steps, int length)
        {
            // Moves forward around the ring with a single wrap: 44000 + 8000 in a 48000 buffer
            // gives 4000. This assumes steps is smaller than length.
            int nextDumpPosition = current + steps;

            if (nextDumpPosition >= length)
            {
                nextDumpPosition -= length;
            }

            return nextDumpPosition;
        }

    }
}
