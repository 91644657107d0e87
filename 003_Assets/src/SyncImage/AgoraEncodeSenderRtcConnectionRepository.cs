using Agora.Rtc;
using System.Collections.Generic;

namespace SyncImage
{
    /// <summary>
    /// Connections that the local AgoraEncodeSenders joined, most recent last.
    /// </summary>
    public class AgoraEncodeSenderRtcConnectionRepository
    {
        /// <summary>
        /// Static, so every repository instance shares one list of connections.
        /// </summary>
        private static readonly List<RtcConnection> connections = new List<RtcConnection>();

        public void Add(RtcConnection connection)
        {
            // Null and duplicate connections are ignored, so each connection appears once, in the
            // order it was first added.
            if (connection != null && !connections.Contains(connection))
            {
                connections.Add(connection);
            }
        }

        public void Remove(RtcConnection connection)
        {
            connections.Remove(connection);
        }

        public void RemoveAll()
        {
            connections.Clear();
        }

        public RtcConnection GetLast()
        {
            return connections.Count > 0 ? connections[connections.Count - 1] : null;
        }

        public List<RtcConnection> GetAll()
        {
            // Returns a copy; changing it does not touch the shared list.
            return new List<RtcConnection>(connections);
        }
    }
}
