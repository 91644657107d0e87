/*
 * Chunks the audio of an AudioSource's clip into AudioClips, using the source's timeSamples
 * playback position as the point up to which data is taken. StartStreaming checks that a source
 * with a non-empty clip is set, then starts StreamingChunkCoroutine. The coroutine derives the
 * chunk length from the clip, follows timeSamples each frame, and queues a clip whenever the
 * position passes the next dump point, joining the two pieces when a chunk crosses the clip end.
 * GetNextChunk and ForceDumpAll hand the audio out; ForceDumpAll also takes the partial tail and
 * shares previousDumpPos and nextDumpPosition with the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    public class AudioSourceStreamingService : AudioStreamingService
    {
        private AudioSource streamingSource;

        private bool isStreaming = false;

        /// <summary>
        /// Clip frame index where the next chunk starts, shared by the coroutine and ForceDumpAll.
        /// </summary>
        private int previousDumpPos = 0;

        private const int queueLength = 30;
        private float defaultChunkDuration = 0.5f;
        /// <summary>
        /// Set when the coroutine starts, as min(0.5 s, half the clip length) times the clip
        /// frequency.
        /// </summary>
        private int sampleStep;
        /// <summary>
        /// End frame of the pending chunk; it is below previousDumpPos when the chunk wraps past
        /// the clip end.
        /// </summary>
        private int nextDumpPosition;

        private Queue<AudioClip> audioClipChunks = new Queue<AudioClip>();

        public AudioSource StreamingSource
        {
            get { return streamingSource; }
            set { streamingSource = value; }
        }

        public override bool StartStreaming()
        {
            if (streamingSource == null)
            {
                Debug.Log("[AudioSourceStreamingService::StartStreamingQueue] streamingSource is null, abort...");
                return false;
            }

            if (streamingSource.clip == null)
            {
                Debug.Log("[AudioSourceStreamingService::StartStreamingQueue] streamingSource audio clip is null, abort...");
                return false;
            }

            if (streamingSource.clip.samples <= 0)
            {
                Debug.Log("[AudioSourceStreamingService::StartStreamingQueue] streamingSource audio clip samples is not correct, abort...");
                return false;
            }
            isStreaming = true;
            StartCoroutine(StreamingChunkCoroutine());
            return true;
        }

        public override bool StopStreaming()
        {
            // Only the flag is cleared; the coroutine exits on its next loop check.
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
            if (streamingSource == null || streamingSource.clip == null)
            {
                Debug.Log("IsSpeaking() : streaming source is null, abort...");
                return false;
            }

            // A source that isn't playing counts as silent.
            if (!streamingSource.isPlaying)
            {
                return false;
            }
            int currentWritePos = streamingSource.timeSamples;
            // Only a position strictly beyond the clip's sample count is rejected.
            if (currentWritePos > streamingSource.clip.samples)
            {
                Debug.Log("IsSpeaking() fail : Microphone disconnected.");
                return false;
            }
            // The window ends at the playback position and clamps at frame 0 instead of wrapping
            // to the clip end.
            int fromPos = currentWritePos - sampleWindow;
            if (fromPos < 0)
            {
                fromPos = 0;
            }
            float[] writeData = new float[sampleWindow];
            streamingSource.clip.GetData(writeData, fromPos);
            // Peak magnitude of the window: minimum -0.3 and maximum 0.2 give 0.3, which must
            // reach threshold to count as speech.
            if (Mathf.Max(Mathf.Abs(Mathf.Min(writeData)), Mathf.Max(writeData)) < threshold)
            {
                return false;
            }
            return true;
        }

        public override bool ForceDumpAll(out AudioClip audioClip)
        {
            if (streamingSource == null || streamingSource.clip == null)
            {
                Debug.Log("ForceDumpAll() : streaming source is null, abort...");
                audioClip = null;
                return false;
            }
            int currentWritePos = streamingSource.timeSamples;
            if (currentWritePos > streamingSource.clip.samples)
            {
                Debug.Log("ForceDumpChunk() fail : Microphone disconnected.");
                audioClip = null;
                return false;
            }
            List<AudioClip> chunks = new List<AudioClip>();
            // Queued chunks come first so the flushed clip stays in time order.
            if (IsChunkAvailable()) // add previous dumped chunks
            {
                chunks.AddRange(audioClipChunks.ToArray());
                audioClipChunks.Clear();
            }
            // Takes the tail since the last dump. If the position has wrapped, the piece to the
            // clip end and the piece from 0 are taken separately; with 48000 samples, a last dump
            // at 44000 and the position at 3000, that is 4000 + 3000.
            if (currentWritePos != previousDumpPos) // get last chunk
            {
                if (currentWritePos < previousDumpPos)
                {
                    // in end 
                    chunks.Add(GetClipByPos(previousDumpPos, (streamingSource.clip.samples - previousDumpPos)));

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
            if (chunks.Count == 0)
            {
                audioClip = null;
                return false;
            }
            audioClip = AudioUtil.Combine(chunks.ToArray());
            // The next chunk starts at the flush point, and the coroutine's target moves one step
            // past it.
            previousDumpPos = currentWritePos;
            nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.clip.samples);
            return true;
        }

        private AudioClip GetClipByPos(int fromPos, int length)
        {
            // GetData fills interleaved samples, so the buffer holds length frames times channels;
            // a stereo chunk of 4000 frames needs 8000 floats.
            float[] source = new float[length * streamingSource.clip.channels];
            streamingSource.clip.GetData(source, fromPos);
            AudioClip chunk = AudioClip.Create("Recording", length, streamingSource.clip.channels, streamingSource.clip.frequency, false);
            chunk.SetData(source, 0);
            return chunk;
        }

        IEnumerator StreamingChunkCoroutine()
        {
            int currentWritePos = 0;
            // Capping at half the clip keeps the step below the clip's sample count, so one wrap
            // in GetNextDumpPosition is enough; a 10 s clip at 16000 Hz gives 0.5 s, or 8000
            // samples.
            float duration = Mathf.Min(defaultChunkDuration, StreamingSource.clip.length / 2);
            sampleStep = GetChunkSampleStep(duration);
            nextDumpPosition = 0;
            // Chunking begins at the current playback position, so earlier audio is never queued.
            previousDumpPos = streamingSource.timeSamples;
            nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.clip.samples);

            Debug.Log("StreamingChunkCoroutine() : started, sampleStep: " + sampleStep);

            while (isStreaming)
            {
                // The source or its clip can be removed while streaming; the loop then stops
                // instead of reading a null clip.
                if (streamingSource == null || streamingSource.clip == null)
                {
                    Debug.Log("StreamingChunkCoroutine() : streamingSource is null, abort streaming queue");
                    StopStreaming();
                    yield break;
                }
                currentWritePos = streamingSource.timeSamples;
                if (currentWritePos > streamingSource.clip.samples)
                {
                    // intercept unpredicted microphone disconnection
                    Debug.Log("StreamingChunkCoroutine() : Microphone disconnected.");
                    StopStreaming();
                    yield break;
                }
                // Non-wrapping chunk: its end follows its start, and the position has reached that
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
                    nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.clip.samples);

                }
                else if (nextDumpPosition < previousDumpPos && currentWritePos < previousDumpPos && currentWritePos >= nextDumpPosition)
                {
                    // Wrapping chunk: the piece to the clip end and, unless the end is exactly 0,
                    // the piece from frame 0 are joined into one clip.
                    AudioClip chunk0 = GetClipByPos(previousDumpPos, streamingSource.clip.samples - previousDumpPos);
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
                    nextDumpPosition = GetNextDumpPosition(previousDumpPos, sampleStep, StreamingSource.clip.samples);
                }
                else
                {
                    // Yielding happens only when no chunk is ready, so overdue chunks are all
                    // queued within the same frame.
                    yield return null;
                }
            }
            Debug.Log("StreamingChunkCoroutine() : stopped");
        }

        private int GetChunkSampleStep(float duration)
        {
            // Converts seconds into per-channel frames, rounding down.
            int step = Mathf.FloorToInt((duration) * streamingSource.clip.frequency);
            return step;
        }

        private int GetNextDumpPosition(int current, int steps, int length)
        {
            // Adds steps and wraps once: 44000 + 8000 over 48000 samples gives 4000. This assumes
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
