/*
 * Callback shapes for table requests, each reporting a TableSharingControlCode. Share and close
 * callbacks also carry a success flag, and seat callbacks add the user guid and seat index.
 */
namespace VRMeeting.Table
{
    // Answers of the table requests (get tables, share/close a table, enter/leave a seat).
    public static class TableRequestCallbackDef
    {
        /// <summary>
        /// Normal is 0 and Others is 10; the alias tableInfo_succ also equals 0, and Enum.ToString
        /// on 0 does not guarantee which of the two names it returns.
        /// </summary>
        public enum TableSharingControlCode
        {
            Normal = 0,
            NetworkTimeOut,
            TableIsAlreadyShared,
            TableIsNotShared,
            SelfIsNotOwner,
            SeatIsOccupiedByOtherUser,
            SeatIsOccupiedBySameUser,
            SelfIsNotAtSeat,
            TableDataNotFound,
            EnterMultipleSeats,
            Others,

            // older name of Normal for a table info request
            tableInfo_succ = Normal,
        }

        /// <summary>
        /// Delivers the table array together with the code; unlike the other callbacks, it has no
        /// separate success flag.
        /// </summary>
        public delegate void GetTablesDataCallback(TableData[] inTablesData, TableSharingControlCode code);

        public delegate void TableShareCallback(bool inSucceed, TableSharingControlCode inCode);

        public delegate void TableCloseCallback(bool inSucceed, TableSharingControlCode inCode);

        public delegate void EnterSeatCallback(bool inSucceed, string inUserGuid, int inSeatIndex, TableSharingControlCode inCode);

        public delegate void LeaveSeatCallback(bool inSucceed, string inUserGuid, int inSeatIndex, TableSharingControlCode inCode);
    }
}
