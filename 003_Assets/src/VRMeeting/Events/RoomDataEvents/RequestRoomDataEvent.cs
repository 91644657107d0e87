/*
 * Bundles a result: a success flag, a data string, an error string, a UTC time value and a screen
 * index, copied in that order.
 */
namespace VRMeeting.Events.RoomDataEvents
{
    #region Classes

    public class RequestRoomDataEvent
    {
        #region Members

        /// <summary>
        /// Unlike most of these messages, all five fields are public and writable, so any holder
        /// can change them after construction.
        /// </summary>
        public bool success;
        public string data;
        public string error;
        public ulong utcTime;
        public int screenIndex;

        #endregion

        #region Constructors

        public RequestRoomDataEvent(bool inSuccess, string inData, string inError, ulong inUtcTime, int screenIndex)
        {
            this.success = inSuccess;
            this.data = inData;
            this.error = inError;
            this.utcTime = inUtcTime;
            this.screenIndex = screenIndex;
        }

        #endregion
    }

    #endregion
}
