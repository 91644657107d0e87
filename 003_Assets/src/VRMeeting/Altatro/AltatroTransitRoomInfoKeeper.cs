/*
 * Holds a room id, password and custom scene name across scene loads; DontDestroyOnLoad on the
 * component keeps its GameObject alive, and the values are set and read only from outside.
 */
using UnityEngine;

namespace VRMeeting.Altatro
{
    public class AltatroTransitRoomInfoKeeper : MonoBehaviour
    {
        #region Internal variables
        private string roomId;
        private string password;
        private string customScene;
        #endregion Internal variables

        #region Unity methods
        private void Awake()
        {
            DontDestroyOnLoad(this);
        }
        #endregion Unity methods
        public string RoomId
        {
            get { return roomId; }
            set { roomId = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public string CustomScene
        {
            get { return customScene; }
            set { customScene = value; }
        }
    }
}
