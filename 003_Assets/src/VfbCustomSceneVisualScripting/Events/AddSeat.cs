using System.Collections.Generic;
using UnityEngine;
using VfbCustomSceneVisualScripting.Models;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object is a table with the seats.
    public class AddSeat
    {
        public GameObject theGameobject;
        /// <summary>
        /// Null entries and entries with no seatObj are logged and skipped.
        /// </summary>
        public List<SeatInfo> listSeat = new List<SeatInfo>();
    }
}
