// Stand-in for the Inworld AI Unity SDK (Inworld, Inworld.Packets, Inworld.Util) and its cloud service, which can't be had:
// the controller inits and connects here, and the connected character answers the player's audio by echoing it: each chunk
// sent comes back as the character's audio (a WAV file, as the service sends it).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Inworld.Packets;
using UnityEngine;

namespace Inworld
{
    public enum ControllerStates { Idle, Initializing, Initialized, Connecting, Connected, Disconnected, Error, Err_LostConnection }

    [Serializable]
    public class InworldCharacterData
    {
        public string brainName = "";
        public string characterName = "";
        public List<string> triggers = new List<string>();
    }

    public class InworldCharacter : MonoBehaviour
    {
        public InworldCharacterData Data = new InworldCharacterData();
        public string ID { get; internal set; } = "";
        public string BrainName => Data.brainName;
        public bool IsLiveSessionRegistered { get; private set; }

        public void RegisterLiveSession() { IsLiveSessionRegistered = true; }

        /// <summary>Sends a trigger to the character; without a session it goes nowhere.</summary>
        public bool SendTrigger(string trigger, Dictionary<string, string> parameters = null)
        {
            return IsLiveSessionRegistered && InworldController.Instance != null && InworldController.Instance.State == ControllerStates.Connected;
        }
    }

    public class InworldController : MonoBehaviour
    {
        private static InworldController instance;

        public static InworldController Instance => instance;
        public static bool IsInworldInited { get; private set; }
        public static GameObject Player { get; set; }

        public event Action<InworldPacket> OnPacketReceived;
        public event Action<ControllerStates> OnStateChanged;
        public event Action<bool> OnControllerDestroying;

        public InworldCharacter CurrentCharacter { get; set; }
        public ControllerStates State { get; private set; } = ControllerStates.Idle;

        private void Awake()
        {
            if (instance == null) instance = this;
            SetState(ControllerStates.Initializing);
            SetState(ControllerStates.Initialized);
            IsInworldInited = true;
        }

        private void OnDestroy()
        {
            OnControllerDestroying?.Invoke(true);
            if (instance == this) instance = null;
        }

        private void SetState(ControllerStates state)
        {
            if (State == state) return;
            State = state;
            OnStateChanged?.Invoke(state);
        }

        /// <summary>Audio for the current character (the SDK's protobuf byte string); dropped when not connected.</summary>
        public void SendAudioData<TChunk>(TChunk audioData)
        {
            if (State == ControllerStates.Connected && CurrentCharacter != null && audioData is IEnumerable<byte> audio)
            {
                var character = new Actor { Id = CurrentCharacter.ID, Type = "AGENT" };
                Receive(new AudioChunk { Routing = new Routing { Source = character, Target = new Actor { Type = "PLAYER" } }, Chunk = new AudioBytes(Wav(new List<byte>(audio).ToArray())) });
            }
        }

        // The character's audio as the service sends it: a WAV file of the session's 16 kHz mono 16-bit samples.
        private static byte[] Wav(byte[] samples)
        {
            var wav = new System.IO.MemoryStream();
            var writer = new System.IO.BinaryWriter(wav);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); writer.Write(36 + samples.Length); writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(16000); writer.Write(32000); writer.Write((short)2); writer.Write((short)16);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("data")); writer.Write(samples.Length); writer.Write(samples);
            return wav.ToArray();
        }

        public void SendText(string text) { }

        public void Reconnect()
        {
            SetState(ControllerStates.Connecting);
            SetState(ControllerStates.Connected);
        }

        public Task Disconnect()
        {
            SetState(ControllerStates.Disconnected);
            return Task.CompletedTask;
        }

        internal void Receive(InworldPacket packet) { OnPacketReceived?.Invoke(packet); }
    }

    public static class WavUtility
    {
        /// <summary>Writes the samples (-1..1) as 16-bit little-endian PCM into the byte buffer.</summary>
        public static void ConvertAudioClipDataToInt16ByteArray(float[] data, int size, byte[] dataBytes)
        {
            int n = Math.Min(size, Math.Min(data.Length, dataBytes.Length / 2));
            for (int i = 0; i < n; i++)
            {
                float f = data[i] < -1f ? -1f : data[i] > 1f ? 1f : data[i];
                short s = (short)(f * short.MaxValue);
                dataBytes[2 * i] = (byte)(s & 0xFF);
                dataBytes[2 * i + 1] = (byte)((s >> 8) & 0xFF);
            }
        }
    }
}

namespace Inworld.Packets
{
    public class Actor
    {
        public string Id = "";
        public string Type = "";
        public bool IsPlayer() { return Type == "PLAYER"; }
        public bool IsAgent() { return Type == "AGENT"; }
    }

    public class Routing
    {
        public Actor Source = new Actor();
        public Actor Target = new Actor();
    }

    public class PacketId
    {
        public string UtteranceId = "";
        public string InteractionId = "";
    }

    public class InworldPacket
    {
        public Routing Routing = new Routing();
        public PacketId PacketId = new PacketId();
        public DateTime Timestamp = DateTime.UtcNow;
    }

    public class TextEvent : InworldPacket
    {
        public string Text = "";
    }

    /// <summary>Audio bytes of a chunk.</summary>
    public class AudioBytes
    {
        private readonly byte[] bytes;
        public AudioBytes(byte[] bytes) { this.bytes = bytes ?? new byte[0]; }
        public byte[] ToByteArray() { return (byte[])bytes.Clone(); }
    }

    public class AudioChunk : InworldPacket
    {
        public AudioBytes Chunk = new AudioBytes(new byte[0]);
    }
}

namespace Inworld.Util
{
    internal static class InworldUtilPlaceholder { }
}
