using System.Collections.Generic;

namespace VRMeeting.Table
{
    // The shared table of the room: its shape and size, who shared it and who sits where.
    public class TableData
    {
        public TableShape tableShape;
        public TableSize tableSize;
        public string ownerId;
        public List<Seat> seatsList;

        public TableData(TableShape inTableShape, TableSize inTableSize, string inOwnerId, List<Seat> inSeatsList)
        {
            tableShape = inTableShape;
            tableSize = inTableSize;
            ownerId = inOwnerId;
            seatsList = inSeatsList;
        }

        /// <summary>
        /// Replaces any previous list with inSeatNumber free seats. Zero gives an empty list, and a
        /// negative count throws from the List capacity.
        /// </summary>
        public void InitializeEmptySeats(int inSeatNumber)
        {
            seatsList = new List<Seat>(inSeatNumber);
            for (int i = 0; i < inSeatNumber; ++i)
            {
                seatsList.Add(new Seat());
            }
        }

        // No table is shared any more.
        public void ClearTable()
        {
            tableShape = TableShape.NotDefined;
            tableSize = TableSize.NotDefined;
            // A null owner marks that no table is shared. Callers test it with
            // string.IsNullOrEmpty.
            ownerId = null;
            seatsList = null;
        }
    }
}
