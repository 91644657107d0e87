/*
 * Carries one SubregionDevice reference set once by the constructor; the type is written with its
 * full VRMeeting path because a bare RoomSubregion prefix would resolve to this Events namespace.
 */
#region Namespaces

   

#endregion

namespace VRMeeting.Events.RoomSubregion
{
    #region Classes

    public class RegisterSubregionDeviceEvent
    {
        #region Members

        public readonly VRMeeting.RoomSubregion.SubregionDevice device;

        #endregion

        #region Constructors

        public RegisterSubregionDeviceEvent(VRMeeting.RoomSubregion.SubregionDevice device)
        {
            this.device = device;
        }

        #endregion
    }

    #endregion
}
