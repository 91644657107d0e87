/*
 * Serializable request and response shapes for getting an app id and access tokens. Each request
 * extends ClientVersionData with a token, and the two access-token requests add a channel name
 * with a numeric uid, or a string uid.
 */
using System;
using UnityEngine;

namespace VRMeeting.Data
{
    [Serializable]
    public class AgoraRequestAppIdInputData : ClientVersionData
    {
        public string token;
    }

    [Serializable]
    public class AgoraRequestAccessTokenInputData : AgoraRequestAppIdInputData
    {
        public string channelName;
        public long uid;
    }

    [Serializable]
    public class AgoraRTMRequestAccessTokenInputData : AgoraRequestAppIdInputData
    {
        public string uid;
    }

    [Serializable]
    public class AppIdData
    {
        public string appId;
    }

    [Serializable]
    public class AccessTokenData
    {
        public string token;
        public string secretKey;
        public string salt;
    }
}
