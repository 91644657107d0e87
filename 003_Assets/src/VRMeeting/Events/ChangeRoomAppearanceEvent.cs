/*
 * Event asking for a room appearance change in one of two directions on a given
 * RoomAppearanceChangeDevice, with an optional instant flag.
 */
namespace VRMeeting.Events
{
    public class ChangeRoomAppearanceEvent
    {
        public enum ChangeDirection
        {
            ForwardDirection,
            BackwardDirection,
        }

        public readonly ChangeDirection changeDirection;
        public readonly RoomAppearanceChangeDevice roomAppearanceChangeDevice;
        /// <summary>
        /// Unlike the other two fields this one is not readonly, so any holder of the event can
        /// change it after construction; it defaults to false.
        /// </summary>
        public bool changeInstantly;

        public ChangeRoomAppearanceEvent(ChangeDirection changeDirection,
            RoomAppearanceChangeDevice roomAppearanceChangeDevice, bool changeInstantly = false)
        {
            this.changeDirection = changeDirection;
            this.roomAppearanceChangeDevice = roomAppearanceChangeDevice;
            this.changeInstantly = changeInstantly;
        }
    }
}
