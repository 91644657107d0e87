/*
 * Serializable data shapes for the invitation flow. They cover a request for an instant invitation
 * with the room's id, token, code and capacities, accept payloads naming the initiator and
 * responder, and channel messages about a room owner and how full the room is. Each subclass fixes
 * invitationType in its constructor: 2 for the instant invitation request and accept, and 1 for
 * the join-friend-home accept. A fresh instance therefore already carries the right type code
 * before its other fields are filled.
 */
using System;
using Newtonsoft.Json;
using RestSharp;
using UnityEngine;

namespace VRMeeting.AddressBook
{
    //Send invitation instant
    [Serializable]
    public class InstantInvitationRequestData : InvitationBasicData
    {
        public string roomId;
        public string roomToken;
        public string roomCode;
        public int roomMaxCapacity;
        public int roomCurrentCapacity;
        public int multipleInvitation; // 1:true 0:false
        
        public InstantInvitationRequestData()
        {
            // Set here so every new request carries the same type code, 2, as
            // InstantInvitationAcceptData.
            this.invitationType = 2;
        }
    }

    //AcceptResponse
    [Serializable]
    public class AcceptResponse
    {
        public int invitationType;
        /// <summary>
        /// Typed as the base class, so a JSON reader that only knows this declared type fills the
        /// shared fields and leaves out subclass-only ones such as roomId.
        /// </summary>
        public AcceptBasicData responseData;
        public AcceptResponse()
        {
        }
    }

    //AcceptBasicData
    [Serializable]
    public class AcceptBasicData
    {
        //User info of Initiator
        public string initiatorRtmClientId;
        public string initiatorDisplayName;
        public string initiatorBRARIBEXAccountId;

        //User info of Responder
        public string responderBRARIBEXAccountId;

        public string initiatorCommunityPreferredName;//CommunityUser displayName
        public string responderCommunityPreferredName;//Responder community
        public int invitationType;
        public AcceptBasicData(){}

    }

    //JoinFriendHomeAcceptData
    [Serializable]
    public class JoinFriendHomeAcceptData : AcceptBasicData
    {
        //room info of Initiator
        public string roomId;
        public string roomToken;
        public string roomCode;

        public JoinFriendHomeAcceptData()
        {
            invitationType = 1;
        }
    }

    //InstantInvitationAcceptData
    [Serializable]
    public class InstantInvitationAcceptData :  AcceptBasicData
    {

        public InstantInvitationAcceptData()
        {
            invitationType = 2;
        }

    }

    [Serializable]
    public class InvitationChannelMessage
    {
        public int messageId;
        public InvitationChannelMessageBasicData messageData;
        public InvitationChannelMessage()
        {
        }
    }

    [Serializable]
    public class InvitationChannelMessageBasicData
    {
        public string roomOwnerClientId;
        public string roomOwnerBRARIBEXAccountId;
        public string roomOwnerPreferredName;
        public int invitationType;
        public InvitationChannelMessageBasicData(){}
    }

    // room capacity status
    [Serializable]
    public class InvitationTargetRoomStatusData : InvitationChannelMessageBasicData
    {
        /// <summary>
        /// Room occupancy, e.g. 3 of 8 users; the base class supplies the owner's identity and
        /// invitationType.
        /// </summary>
        public int currentUserNumber;
        public int maxUserCapacity;
        public InvitationTargetRoomStatusData() { }
    }
}
