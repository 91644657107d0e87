/*
 * Serializable stop-testing payload holding only the sending player's id, which its single
 * constructor sets.
 */
using System;
using UnityEngine;

namespace VRMeeting.Multiplayer.Test
{
    [Serializable]
    public class VRMeetingMultiplayerStopTestingMessage
    {
        public string senderPlayerId;

        public VRMeetingMultiplayerStopTestingMessage(string senderPlayerId)
        {
            this.senderPlayerId = senderPlayerId;
        }
    }
}
