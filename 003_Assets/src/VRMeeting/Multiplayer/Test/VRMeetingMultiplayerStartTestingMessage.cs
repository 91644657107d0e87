/*
 * Serializable start-testing payload holding only the sending player's id, which its single
 * constructor sets.
 */
using System;
using UnityEngine;

namespace VRMeeting.Multiplayer.Test
{
    [Serializable]
    public class VRMeetingMultiplayerStartTestingMessage
    {
        public string senderPlayerId;

        public VRMeetingMultiplayerStartTestingMessage(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }
}
