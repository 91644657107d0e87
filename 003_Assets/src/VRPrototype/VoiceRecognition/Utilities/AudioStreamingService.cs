/*
 * Defines the contract shared by the streaming services: start and stop chunking, poll and dequeue
 * chunks, test recent audio for speech, and flush everything buffered into one clip.
 */
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    public abstract class AudioStreamingService : MonoBehaviour
    {
        public abstract bool StartStreaming();

        public abstract bool StopStreaming();

        public abstract bool IsChunkAvailable();

        public abstract bool IsStreaming();

        public abstract bool GetNextChunk(out AudioClip audioClip);

        public abstract bool IsSpeaking(int sampleWindow, float threshold);

        public abstract bool ForceDumpAll(out AudioClip audioClip);
    }
}
