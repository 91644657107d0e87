/*
 * Carries the outcome of an account request: a numeric result code, a message and an optional
 * payload object, plus a set of shared default messages. The static strings are public and not
 * readonly, so any code can reassign them and every later reader sees the new text.
 */
namespace CommonComponent

{
    public class AccountBaseResult

    {

        public static string _DefaultCredentialError = "Please check your account and password.";

        public static string _DefaultLoginError = "Unknow SignIn error, please try later.";

        public static string _DefaultProfileError = "Could not get your profile, please try later.";

        public static string _DefaultPublicIdError = "Could not get your public id, please try later.";

        public static string _DefaultRefreshError = "Could not refresh token, please try later.";

        public static string _DefaultOrgInfoError = "Could not get your orginazation info, please try later.";

        public static string _DefaultAppInfoError = "Could not get your app info, please try later.";

        public static string _DefaultNoTellemexUserError = "Tellemex user is not signin.";

        public static string _DefaultPhoneNumberError = "Please check the phone number...";

        public static string _DefaultPaidTypeError = "Could not get your paid plan, please try later.";

        public static string _DefaultGetRegisterDeviceListError = "Could not get your device list, please try later.";

        public static string _DefaultRegisterDeviceError = "Could not register your device, please try later.";

        public static string _DefaultIsValidDeviceError = "Could not verify your device, please try later.";

        public static string _InvalidDeviceMsg = "Invaild device, request will be rejected.";

        public static string _DefaultDeleteDeviceError = "Could not delete your device, please try later.";

        public static string _AuthorizeCodeError = "Could not authorize the code..";      

        

        public static string _DefaultNetworkError = "Network exception, try later..";

        public static string _DefaultRequestTimeout = "Request timeout, try later..";

        /// <summary>
        /// Result code for the request; the IAccountHandler constants such as NET_SUCESS turn
        /// AccountHelperRetCode values into ints for this field.
        /// </summary>
        public int nResultCode { get; set; }

        public string szMsg { get; set; }



        /// <summary>
        /// Untyped payload that stays null until SetResultObj is called; callers must cast what
        /// GetResultObject returns to the type the producer stored.
        /// </summary>
        protected object m_ResultObj;

        public object GetResultObject()

        {

            return m_ResultObj;

        }

        public void SetResultObj(object oResult)

        {

            m_ResultObj = oResult;

        }

    }

}
