/*
 * Sends basketball mini-game start and stop telemetry by tracking which balls are currently
 * picked. Listening is tied to OnEnable and OnDisable. The set of picked ball instance ids drives
 * the events: the first pick into an empty set sends start, and a respawn that empties the set
 * sends stop.
 */
using System.Collections.Generic;
using UnityEngine;
using Telemetry = VRMeeting.Telemetry.VRMeetingTelemetryDefinition;
using VRMeeting.Events.TelemetryEvents;
using CommonComponent;

namespace VRMeeting.BasketballHoop
{
    public class BasketballShelfHandler : MonoBehaviour
    {
        #region Telemetry

        /// <summary>
        /// Holds the instance ids of balls picked and not yet respawned. Because it is a set,
        /// picking the same ball again adds nothing.
        /// </summary>
        private HashSet<int> fetchedBasketballHash = new HashSet<int>();

        #endregion

        private void OnEnable()
        {
            EventBus.StartListeningEvent<ObjectInteraction.PickBasketballEvent>(OnBasketballPicked);
            EventBus.StartListeningEvent<ObjectInteraction.RespawnBasketballEvent>(OnBasketballRespawned);
        }

        /// <summary>
        /// The set is kept while the handler is disabled, so picks or respawns during that time are
        /// not counted.
        /// </summary>
        private void OnDisable()
        {
            EventBus.StopListeningEvent<ObjectInteraction.PickBasketballEvent>(OnBasketballPicked);
            EventBus.StopListeningEvent<ObjectInteraction.RespawnBasketballEvent>(OnBasketballRespawned);
        }

        #region Telemetry

        private void OnBasketballPicked(ObjectInteraction.PickBasketballEvent theEvent)
        {
            // Start is sent whenever the set is empty at a pick, so picking A, respawning A and
            // then picking B sends start, stop, start.
            if (fetchedBasketballHash.Count == 0)
            {
                // Send telemetry: Mini game Start
                Debug.Log($"[BasketballShelfHandler::OnBasketballPicked] Send telemetry: Start playing {Telemetry.MiniGameNameType.Basketball.ToString()}");
                EventBus.TriggerEvent<TelemetryStartPlayingMiniGameEvent>(new TelemetryStartPlayingMiniGameEvent(Telemetry.MiniGameNameType.Basketball.ToString()));

            }
            int key = theEvent.pickedBasketball.GetInstanceID();
            if (!fetchedBasketballHash.Contains(key))
            {
                fetchedBasketballHash.Add(key);
            }
        }

        private void OnBasketballRespawned(ObjectInteraction.RespawnBasketballEvent theEvent)
        {
            int key = theEvent.respawnedBasketball.GetInstanceID();
            // Respawns of balls never picked are ignored and cannot send stop. With A and B
            // picked, respawning A sends nothing and respawning B then sends stop.
            if (fetchedBasketballHash.Contains(key))
            {
                fetchedBasketballHash.Remove(key);
                if (fetchedBasketballHash.Count == 0)
                {
                    // Send telemetry: Mini game Stop
                    Debug.Log($"[BasketballShelfHandler::OnBasketballRespawned] Send telemetry: Stop playing {Telemetry.MiniGameNameType.Basketball.ToString()}");
                    EventBus.TriggerEvent<TelemetryStopPlayingMiniGameEvent>(new TelemetryStopPlayingMiniGameEvent(Telemetry.MiniGameNameType.Basketball.ToString()));
                    
                }
            }
        }

        #endregion
    }
}
