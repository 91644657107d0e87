/*
 * Serializable data holders for a version reply: an outer record with version and error strings
 * wraps the server and latest-client version pair.
 */
using System;
using UnityEngine;
// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming
namespace VRMeeting
{
    [Serializable]
    public class ServerAndClientVersionModel
    {
        public string serverVersion;
        public string clientLatestVersion;
    }
    [Serializable]
    public class PackedServerAndClientVersionModel
    {
        public string version;
        public string error;
        public ServerAndClientVersionModel data;
    }
}
