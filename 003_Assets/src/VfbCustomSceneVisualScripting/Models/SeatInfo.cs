using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // A seat of a table and its index.
    [Serializable]
    public class SeatInfo
    {
        public GameObject seatObj;
        /// <summary>
        /// Seat index is set per entry; nothing here checks it against other seats.
        /// </summary>
        public int index;
    }
}
