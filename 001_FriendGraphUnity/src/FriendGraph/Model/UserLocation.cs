/*
 * A serializable location entry holding a name, URL and service. Its fields are set internally and
 * read through IUserLocation.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace FriendGraph.Model
{
    [Serializable]
    public class UserLocation : IUserLocation
    {
        [SerializeField] internal string name;
        [SerializeField] internal string url;
        [SerializeField] internal string service;

        public string Name => name;

        public string Url => url;

        public string Service => service;
    }
}
