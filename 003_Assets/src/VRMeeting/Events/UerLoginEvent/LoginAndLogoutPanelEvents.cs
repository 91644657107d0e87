using VRMeeting.Altatro.VFB;

namespace VRMeeting.Events.UerLoginEvent
{
    /// <summary>
    /// Dialog for re-login will display when receiving this Event.
    /// </summary>
    public class RefreshTokenFailedDialogConfirmedEvent { }

    /// <summary>
    /// Try to refresh access token failed.
    /// </summary>
    public class RefreshTokenFailedEvent { }

    /// <summary>
    /// Try to refresh access token and success
    /// </summary>
    public class RefreshTokenSuccessEvent { }

    /// <summary>
    /// After login success and received authorization token.
    /// </summary>
    public class SigninSuccessEvent { }

    /// <summary>
    /// Like the other empty classes here, these carry no data; the event type alone is the message.
    /// </summary>
    public class ResetTellemexLoginUiEvent { }

    public class UserExternalTellemexLoginEvent { }

    public class UserLoadPersonalDataCompleteEvent { }
}
