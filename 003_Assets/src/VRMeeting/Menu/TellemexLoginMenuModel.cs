/*
 * Holds the id, password and keep-id choice from the login menu as plain in-memory values. Nothing
 * here saves, checks or sends them, and both strings start empty rather than null.
 */
using VRMeeting.Events.UI;
using VRMeeting.Events.UI.TellemexEvents;

using VRMeeting.Altatro.AVProSubtitle;

namespace VRMeeting.Menu
{
    public class TellemexLoginMenuModel
    {
        ~TellemexLoginMenuModel()
        {
        }

        private string tellemexId = string.Empty;
        private string password = string.Empty;
        /// <summary>
        /// Starts false; its setter only stores the value.
        /// </summary>
        private bool isKeepTellemexId = false;

        public string TellemexId
        {
            get
            {
                return tellemexId;
            }
            set
            {
                tellemexId = value;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        public bool IsKeepTellemexId
        {
            get
            {
                return isKeepTellemexId;
            }
            set
            {
                isKeepTellemexId = value;
            }
        }
    }
}
