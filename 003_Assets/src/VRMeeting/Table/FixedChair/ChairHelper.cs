using UnityEngine;

namespace VRMeeting.Table.FixedChair
{
    // Put on a fixed chair of the scene to tell which table seat it belongs to.
    public class ChairHelper : MonoBehaviour
    {
        /// <summary>
        /// Stays -1 until a seat index is set in the inspector or through SeatIndex.
        /// </summary>
        [SerializeField]
        private int seatIndex = -1;

        public int SeatIndex
        {
            get { return seatIndex; }
            set { seatIndex = value; }
        }
    }
}
