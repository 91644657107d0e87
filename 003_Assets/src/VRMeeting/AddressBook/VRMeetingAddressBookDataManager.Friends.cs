using System;
using FriendGraph;
using UnityEngine;

namespace VRMeeting.AddressBook
{
    public partial class VRMeetingAddressBookDataManager
    {
        // Removes a friend of the friend list by its iri.
        public void UnfriendUser(string iri, CompletedCallback onCompleted, FailedCallback onFailed)
        {
            // The timestamp is taken before the lookup, so the failure callback reports the same
            // call time the removal request would have used.
            long requestTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            // Null entries in the friend list are skipped, and only the first entry with a
            // matching iri is used.
            IUserRelationship user = friendList.Find(x => x != null && x.Iri == iri);
            if (user == null)
            {
                Debug.LogError("[VRMeetingAddressBookDataManager][UnfriendUser] Not a friend: " + iri);
                onFailed?.Invoke(null, requestTime, new ErrorResponse()
                {
                    errorType = ErrorResponse.ErrorType.SDK,
                    Msg = SDKErrorCodes.InvaidIri.ToString(),
                    Code = SDKErrorCodes.InvaidIri.ToString()
                });
                return;
            }

            // From here the removal and both callbacks are handled by RemoveFriend.
            RemoveFriend(user, requestTime, onCompleted, onFailed);
        }

        // Gets the notes of a chat for a community service; the request time is the time of the call.
        public void GetNotesWithIri(string targetIri, long from, long size, string service, CompletedCallback<INotes> onCompleted, FailedCallback onFailed)
        {
            Debug.Log(string.Format("[VRMeetingAddressBookDataManager][GetNotesWithIri] Service {0}, from {1}, size {2}", service, from, size));
            // from and size are narrowed from long to int with an unchecked cast, so values
            // outside the int range wrap instead of raising an error.
            GetNotesWithIri(targetIri, (int)from, (int)size, DateTimeOffset.Now.ToUnixTimeMilliseconds(), onCompleted, onFailed);
        }
    }
}
