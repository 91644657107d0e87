/*
 * Chunks audio from an AudioRingBuffer into fixed 25600-sample AudioClips. The StreamingSource
 * property must be set before StartStreaming, which launches StreamingChunkCoroutine. The
 * coroutine watches Buffer.WritePosition and queues a clip each time the writer passes the next
 * dump position, splitting and rejoining chunks that cross the buffer end. Consumers pull clips
 * with GetNextChunk, or use ForceDumpAll to collect all queued chunks plus the partial tail;
 * ForceDumpAll shares previousDumpPos and nextDumpPosition with the coroutine. Both Update and
 * IsSpeaking refresh the write-activity time used to detect a stalled writer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    public class AudioRingBufferStreamingService : AudioStreamingService
    {
        private AudioRingBuffer streamingSource;

        private bool isStreaming = false;

        /// <summary>
        /// Buffer index where the next chunk starts; the coroutine advances it after each dump and
        /// ForceDumpAll moves it to the writer.
        /// </summary>
        private int previousDumpPos = 0;
        private int previousWritePosition = 0;
        /// <summary>
        /// Time of the last observed WritePosition change; IsSpeaking treats a writer that has been
        /// idle for over updateSilenceThreshold seconds as silence.
        /// </summary>
        private float lastWritePositionUpdateTime = 0;

        /// <summary>
        /// Checked with Count &gt; queueLength before each enqueue, so at most 31 chunks are kept
        /// and the oldest is dropped first.
        /// </summary>
        private const int queueLength = 30;
        /// <summary>
        /// Chunk length in samples; StreamingChunkCoroutine sets it back to 25600 on every start.
        /// </summary>
        private int sampleStep = 25600;
        /// <summary>
        /// End index of the pending chunk; it is below previousDumpPos when the chunk wraps past
        /// Capacity.
        /// </summary>
        private int nextDumpPosition;

        private Queue<AudioClip> audioClipChunks = new Queue<AudioClip>();

        private float updateSilenceThreshold = 0.5f;

        public AudioRingBuffer StreamingSource
        {
            get { return streamingSource; }
            set { streamingSource = value; }
        }

        // Update is called once per frame
        void Update()
        {
            if (isStreaming == true)
            {
                // Records when the writer last moved, for the silence timeout in IsSpeaking.
                if (streamingSource.Buffer.WritePosition != previousWritePosition)
                {
                    lastWritePositionUpdateTime = Time.realtimeSinceStartup;
                }
                previousWritePosition = streamingSource.Buffer.WritePosition;
            }
        }

        public override bool StartStreaming()
        {
            if (streamingSource == null)
            {
                Debug.Log("[AudioSourceStreamingService::StartStreamingQueue] streamingSource is null, abort...");
                return false;
            }
            isStreaming = true;
            StartCoroutine(StreamingChunkCoroutine());
            return true;
        }

        public override bool StopStreaming()
        {
            // Only the flag is cleared; the running coroutine leaves its loop on the loop's next
            // pass.
            isStreaming = false;
            return true;
        }

        public override bool IsChunkAvailable()
        {
            if (audioClipChunks.Count != 0)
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
            // The timestamp is refreshed here too, so a call made before this frame's Update still
            // sees the current position.
            if (streamingSource.Buffer.WritePosition != previousWritePosition)
            {
                lastWritePositionUpdateTime = Time.realtimeSinceStartup;
            }
            previousWritePosition = streamingSource.Buffer.WritePosition;

            if (Time.realtimeSinceStartup - lastWritePositionUpdateTime > updateSilenceThreshold)
            {
                return false;
            }
            int currentWritePos = streamingSource.Buffer.WritePosition;
            // A write position at or beyond Capacity is reported as a microphone disconnect.
            if (currentWritePos >= streamingSource.Buffer.Capacity)
            {
                Debug.Log("IsSpeaking() fail : Microphone disconnected.");
                return false;
            }
            // The window clamps at index 0 instead of wrapping, so right after a wrap it reads
            // from the start of the buffer rather than from its end.
            int fromPos = currentWritePos - sampleWindow;
            if (fromPos < 0)
            {
                fromPos = 0;
            }
            float[] writeData = new float[sampleWindow];
            streamingSource.Buffer.GetData(writeData, fromPos);
            // The peak of the window's absolute values decides: minimum -0.3 and maximum 0.2 give
            // 0.3, which must reach threshold to count as speech.
            if (Mathf.Max(Mathf.Abs(Mathf.Min(writeData)), Mathf.Max(writeData)) < threshold)
            {
                return false;
            }
            return true;
        }

        public override bool ForceDumpAll(out AudioClip audioClip)
        {
            int currentWritePos = streamingSource.Buffer.WritePosition;
            if (currentWritePos >= streamingSource.Buffer.Capacity)
            {
                Debug.Log("ForceDumpChunk() fail : Microphone disconnected.");
                audioClip = null;
                return false;
            }
            List<AudioClip> chunks = new List<AudioClip>();
            // Queued chunks come first so the result stays in time order.
            if (IsChunkAvailable()) // add previous dumped chunks
            {
                chunks.AddRange(audioClipChunks.ToArray());
                audioClipChunks.Clear();
            }
            // Takes the tail since the last dump. If the writer has wrapped, the piece up to
            // Capacity and the piece from 0 are taken separately; with Capacity 48000, a last dump
            // at 44000 and the writer at 3000, that is 4000 + 3000 samples.
            if (currentWritePos != previousDumpPos) // get last chunk
            {
                if (currentWritePos < previousDumpPos)
                {
                    // in end 
                    chunks.Add(GetClipByPos(previousDumpPos, (streamingSource.Buffer.Capacity - previousDumpPos)));

                    // in begin
                    if (currentWritePos > 0)
                    {
                        chunks.Add(GetClipByPos(0, currentWritePos));
                    }
                }
                else
                {
                    // in middle
                    chunks.Add(GetClipByPos(previousDumpPos, (currentWritePos - previousDumpPos)));
                }
            }
            // Nothing is returned when the queue is empty and the writer hasn't moved since the
            // last dump.
            if (chunks.Count == 0)
            {
                audioClip = null;
                return false;
            }
            audioClip = AudioUtil.Combine(chunks.ToArray());
            previousDumpPos = currentWritePos;
            // The next chunk starts at the flush point, and the coroutine's target moves one step
            // beyond it.
            nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.Buffer.Capacity);
            return true;
        }

        /// <summary>
        /// Copies length floats from the ring buffer, starting at fromPos, into a new non-streamed
        /// clip named "Recording" with the source's channel count and frequency; callers split
        /// wrapped ranges themselves.
        /// </summary>
        private AudioClip GetClipByPos(int fromPos, int length)
        {
            float[] source = new float[length];
            streamingSource.Buffer.GetData(source, fromPos);
            AudioClip chunk = AudioClip.Create("Recording", length, StreamingSource.Channel, streamingSource.Frequency, false);
            chunk.SetData(source, 0);
            return chunk;
        }

        IEnumerator StreamingChunkCoroutine()
        {
            Debug.Log("StreamingChunkCoroutine() : started, sampleStep: " + sampleStep);

            int currentWritePos = 0;
            // The step is forced to 25600 samples here; with a 16000 Hz source that is 1.6 s per
            // chunk.
            sampleStep = 25600;
            nextDumpPosition = 0;
            // Chunking starts at the writer's current position, so audio written before
            // StartStreaming is never queued.
            previousDumpPos = StreamingSource.Buffer.WritePosition;
            nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.Buffer.Capacity);

            // The loop yields only when no chunk is ready, so several overdue chunks are queued
            // within one frame.
            while (isStreaming)
            {
                currentWritePos = StreamingSource.Buffer.WritePosition;
                if (currentWritePos >= StreamingSource.Buffer.Capacity)
                {
                    // intercept unpredicted microphone disconnection
                    Debug.Log("StreamingChunkCoroutine() : Microphone disconnected.");
                    StopStreaming();
                    yield break;
                }
                // Non-wrapping chunk: its end follows its start, and the writer has reached that
                // end.
                if (nextDumpPosition >= previousDumpPos && currentWritePos >= nextDumpPosition)
                {
                    AudioClip chunk = GetClipByPos(previousDumpPos, nextDumpPosition - previousDumpPos);
                    if (audioClipChunks.Count > queueLength)
                    {
                        audioClipChunks.Dequeue(); // remove old chunk
                    }
                    audioClipChunks.Enqueue(chunk);
                    previousDumpPos = nextDumpPosition;
                    nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.Buffer.Capacity);

                }
                else if (nextDumpPosition < previousDumpPos && currentWritePos < previousDumpPos && currentWritePos >= nextDumpPosition)
                {
                    // Wrapping chunk: the piece from the start up to Capacity and, unless the end
                    // is exactly 0, the piece from 0 to the end are joined into one clip.
                    AudioClip chunk0 = GetClipByPos(previousDumpPos, streamingSource.Buffer.Capacity - previousDumpPos);
                    if (audioClipChunks.Count > queueLength)
                    {
                        audioClipChunks.Dequeue(); // remove old chunk
                    }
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
                    nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.Buffer.Capacity);
                }
                else
                {
                    yield return null;
                }
            }
            Debug.Log("StreamingChunkCoroutine() : stopped");
        }

        private int GetChunkSampleStep(float duration)
        {
            int step = Mathf.FloorToInt((duration) * streamingSource.Frequency);
            return step;
        }

        private int GetNextDumpPosition(int current, int steps, int length)
        {
            // Adds steps and wraps once: 44000 + 25600 in a 48000 buffer gives 21600. This assumes
            // steps is smaller than length.
            int nextDumpPosition = current + steps;

            if (nextDumpPosition >= length)
            {
                nextDumpPosition -= length;
            }

            return nextDumpPosition;
        }

    }
}
