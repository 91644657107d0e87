/*
 * Unlike most events here, this one is [Serializable] with writable public fields. It carries a
 * theme index and a host hour as plain ints with no range check, plus the sender id.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace VRMeeting.Events.Multiplayer {
    [Serializable]
    public class VRMeetingMultiplayerChangeEnvironmentThemeEvent : VRMeetingMultiplayerBaseEvent {
        public int themeIndex;
        public int hostHour;
        public VRMeetingMultiplayerChangeEnvironmentThemeEvent(string senderPlayerId, int themeIndex, int hostHour) : base(
            senderPlayerId) {
            this.themeIndex = themeIndex;
            this.hostHour = hostHour;
        }
    }
}
