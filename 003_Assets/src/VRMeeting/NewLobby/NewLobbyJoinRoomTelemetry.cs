using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.NewLobby
{
    // How the user gave the room to join from the new lobby, for telemetry.
    public class NewLobbyJoinRoomTelemetry
    {
        public readonly TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod method;
        public readonly RoomCategory roomCategory;

        /// <summary>
        /// roomCategory defaults to Unknown. The keyboard confirm path passes General.
        /// </summary>
        public NewLobbyJoinRoomTelemetry(TelemetryInputRoomInfoMethodEvent.InputRoomInfoMethod method, RoomCategory roomCategory = RoomCategory.Unknown)
        {
            this.method = method;
            this.roomCategory = roomCategory;
        }
    }
}
