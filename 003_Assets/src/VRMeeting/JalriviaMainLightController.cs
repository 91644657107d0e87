/*
 * Switches the room appearance on or off, with the host's state sent to the other players. On the
 * host only, pressing the assigned key flips the stored state, applies it locally and sends it to
 * everyone. When another player joins, the host sends the current state to that player alone. Any
 * incoming change message replaces the stored state and is applied locally, on host and non-host
 * alike.
 */
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Multiplayer;
using CommonComponent;

namespace VRMeeting
{
    public class JalriviaMainLightController : MonoBehaviour
    {
        [SerializeField]
        KeyCode turnOnOffAppearanceKey = KeyCode.O;

        /// <summary>
        /// Stored appearance state. It is changed by the local key on the host and by incoming
        /// change messages, and it is what the host sends to players who join.
        /// </summary>
        bool turnOnAppearanceKey = false;

        void Update()
        {
            if (Input.GetKeyDown(turnOnOffAppearanceKey))
            {
                SetChangeRoomAppearance();
            }
        }

        void SetChangeRoomAppearance()
        {
            Debug.Log($"[RoomAppearanceChangeDevice][SetChangeRoomAppearance][Enter]");
            // Without the host helper there is no way to check host status, so nothing changes.
            // Non-host presses are also ignored, so only the host starts changes.
            if (DORVIMEXDemoHostHelper.Instance == null)
            {
                Debug.LogError($"[RoomAppearanceChangeDevice][SetChangeRoomAppearance][Leave] cannot check if I am host");
                return;
            }
            if(!DORVIMEXDemoHostHelper.Instance.IsHost())
            {
                Debug.LogWarning($"[RoomAppearanceChangeDevice][SetChangeRoomAppearance][Leave] I am not host");
                return;
            }

            // The state flips before it is applied and sent, so the local change and the message
            // carry the same value.
            turnOnAppearanceKey = !turnOnAppearanceKey;
            if (turnOnAppearanceKey)
            {
                RoomAppearanceChangeDevice.instance.TurnOnAppearance(false);
            }
            else
            {
                RoomAppearanceChangeDevice.instance.TurnOffAppearance(false);
            }

            // With no multiplayer manager the change is applied locally only.
            if(VRMeetingMultiplayerManager.instance)
            {
                VRMeetingMultiplayerManager.instance.SendChangeRoomAppearanceMessage(turnOnAppearanceKey);
            }

            Debug.Log($"[RoomAppearanceChangeDevice][SetChangeRoomAppearance][Leave]");
        }

        /// <summary>
        /// Listening is tied to enable and disable, so a disabled controller ignores appearance
        /// messages and join events.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeetingMultiplayerChangeRoomAppearanceEvent>(OnMultiplayerChangeAppearance);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerChangeRoomAppearanceEvent>(OnMultiplayerChangeAppearance);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
        }

        void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent theEvent)
        {
            Debug.Log($"[JalriviaMainLightController][OnOtherPlayerJoinedRoom][Enter]");

            // Only the host answers joins, so a new player gets one copy of the state rather than
            // one from each player.
            if (DORVIMEXDemoHostHelper.Instance == null)
            {
                Debug.LogError($"[JalriviaMainLightController][OnOtherPlayerJoinedRoom][Leave] cannot check if I am host");
                return;
            }
            if (!DORVIMEXDemoHostHelper.Instance.IsHost())
            {
                Debug.LogWarning($"[JalriviaMainLightController][OnOtherPlayerJoinedRoom][Leave] I am not host");
                return;
            }

            if (VRMeetingMultiplayerManager.instance)
            {
                // Addressed to the joining user's id, so players already in the room get no repeat
                // message.
                VRMeetingMultiplayerManager.instance.SendChangeRoomAppearanceMessage(turnOnAppearanceKey, theEvent.userId);
            }

            Debug.Log($"[JalriviaMainLightController][OnOtherPlayerJoinedRoom][Leave]");
        }

        void OnMultiplayerChangeAppearance(VRMeetingMultiplayerChangeRoomAppearanceEvent theEvent)
        {
            Debug.Log($"[JalriviaMainLightController][OnMultiplayerChangeAppearance][Enter] turnOnAppearanceKey: " + theEvent.turnOnAppearanceKey);
            // The received value is stored, not toggled, so host and players end up in the same
            // state even if messages repeat.
            turnOnAppearanceKey = theEvent.turnOnAppearanceKey;

            if (turnOnAppearanceKey)
            {
                RoomAppearanceChangeDevice.instance.TurnOnAppearance(false);
            }
            else
            {
                RoomAppearanceChangeDevice.instance.TurnOffAppearance(false);
            }

            Debug.Log($"[JalriviaMainLightController][OnMultiplayerChangeAppearance][Leave]");
        }
    }
}
