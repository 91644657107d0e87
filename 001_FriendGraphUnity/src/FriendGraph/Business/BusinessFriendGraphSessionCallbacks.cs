/*
 * Declares completion and failure callback shapes for BusinessFriendGraphSession, with the same
 * parameters as the FriendGraph namespace ones. Each takes the session and a long request time,
 * plus a typed response or an ErrorResponse.
 */
using System.Net.Http;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FriendGraph.WebAPI;
using FriendGraph.Model;
using FriendGraph.DelegateListeners;

namespace FriendGraph.Business
{
    public delegate void CompletedCallback(BusinessFriendGraphSession session, long requestTime);

    public delegate void CompletedCallback<T>(BusinessFriendGraphSession session, long requestTime, T response);

    public delegate void FailedCallback(BusinessFriendGraphSession session, long requestTime, ErrorResponse errorResponse);
}
