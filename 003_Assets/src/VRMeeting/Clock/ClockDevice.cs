using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.Clock;

namespace VRMeeting.Clock
{
    // Keeps the time zone of each player in the room from the clock card messages.
    public class ClockDevice : MonoBehaviour
    {
        public class PlayerClockInfo
        {
            public string playerId;
            public bool showTimeInfo;
            public string countryName;
            public int utcOffset;
        }

        /// <summary>
        /// One entry per player id; a later response replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, PlayerClockInfo> playerClockInfos = new Dictionary<string, PlayerClockInfo>();

        public IEnumerable<PlayerClockInfo> PlayerClockInfos
        {
            // A live view of the dictionary, not a copy.
            get { return playerClockInfos.Values; }
        }

        private void OnEnable()
        {
            // Messages are heard only while the object is enabled; any that arrive while it is
            // disabled are lost.
            EventBus.StartListeningEvent<RespondClockCardEvent>(OnRespondClockCard);
            EventBus.StartListeningEvent<RemoveClockCardEvent>(OnRemoveClockCard);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<RespondClockCardEvent>(OnRespondClockCard);
            EventBus.StopListeningEvent<RemoveClockCardEvent>(OnRemoveClockCard);
        }

        private void OnRespondClockCard(RespondClockCardEvent evt)
        {
            // A response without a player id is logged and dropped.
            if (string.IsNullOrEmpty(evt.playerId))
            {
                Debug.LogError("[ClockDevice][OnRespondClockCard] playerId is null");
                return;
            }

            playerClockInfos[evt.playerId] = new PlayerClockInfo
            {
                playerId = evt.playerId,
                showTimeInfo = evt.showTimeInfo,
                countryName = evt.countryName,
                utcOffset = evt.utcOffset,
            };
        }

        private void OnRemoveClockCard(RemoveClockCardEvent evt)
        {
            if (!string.IsNullOrEmpty(evt.playerId))
            {
                // Removing an id that is not present does nothing.
                playerClockInfos.Remove(evt.playerId);
            }
        }
    }
}
