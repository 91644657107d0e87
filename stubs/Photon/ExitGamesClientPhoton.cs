// Stand-in for Photon's ExitGames.Client.Photon (Hashtable, SendOptions, EventData, peer settings).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a dictionary whose indexer gives null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get { return key != null && TryGetValue(key, out var v) ? v : null; }
            set { base[key] = value; }
        }

        /// <summary>Like Photon's, a foreach over the table gives DictionaryEntry items.</summary>
        public new IEnumerator<System.Collections.DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> kv in (Dictionary<object, object>)this)
            {
                yield return new System.Collections.DictionaryEntry(kv.Key, kv.Value);
            }
        }

        public object Clone() { var h = new Hashtable(); foreach (var kv in this) h[kv.Key] = kv.Value; return h; }

        public override string ToString()
        {
            var parts = new List<string>();
            foreach (var kv in this) parts.Add(kv.Key + "=" + kv.Value);
            return "{" + string.Join(", ", parts) + "}";
        }
    }

    public enum DeliveryMode : byte { Unreliable, Reliable, UnreliableUnsequenced, ReliableUnsequenced }

    public struct SendOptions
    {
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
        public static readonly SendOptions SendUnreliable = new SendOptions { Reliability = false };

        public DeliveryMode DeliveryMode;
        public bool Encrypt;
        public byte Channel;

        public bool Reliability
        {
            get { return DeliveryMode == DeliveryMode.Reliable; }
            set { DeliveryMode = value ? DeliveryMode.Reliable : DeliveryMode.Unreliable; }
        }
    }

    public class EventData
    {
        public byte Code;
        public readonly Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
        public byte SenderKey = 254;
        public byte CustomDataKey = 245;
        public int Sender;
        public object CustomData;

        public object this[byte key]
        {
            get { return Parameters.TryGetValue(key, out var v) ? v : null; }
            set { Parameters[key] = value; }
        }

        public override string ToString() { return "Event " + Code + " from " + Sender; }
    }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1, WebSocket = 4, WebSocketSecure = 5 }

    public class PhotonPeer
    {
        public DebugLevel DebugOut = DebugLevel.ERROR;
        public int RoundTripTime;
        public int RoundTripTimeVariance;
        public ConnectionProtocol TransportProtocol;
        public bool CrcEnabled;
        public int DisconnectTimeout = 10000;
        public string ServerAddress;
    }
}

namespace ExitGames.Client.Photon.StructWrapping
{
    internal static class StructWrappingPlaceholder { }
}
