using UnityEngine;

namespace VRAvatar.Networking
{
/// <summary>
/// Enterprise Organization Info.
/// </summary>
[System.Serializable]
public class EnterpriseOrgInfo
{
    public string name { get; set; }
    public string organizationId { get; set; }
    /// <summary>
    /// ParseOrgInfoOjbect fills only organizationId and name, so country stays null.
    /// </summary>
    public string country { get; set; }
}

/// <summary>
/// Enterprise Application Info.
/// </summary>
[System.Serializable]
public class EnterpriseAppInfo
{
    /// <summary>
    /// XR App title of OrganizationApi.
    /// </summary>
    public string title { get; set; }
    /// <summary>
    /// XR App ID.
    /// </summary>
    public string id { get; set; }
}

/// <summary>
/// Result handed to AccountHelperCallBack. nResultCode mixes eAccountHelperResult values, the
/// literal 1 and raw server codes. The result object is an AccountProfile for sign-in, and a
/// RegisterDeviceData or null for device registration.
/// </summary>
public class AccountBaseResult
{
    protected object m_ResultObj;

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

    /// <summary>
    /// Result code
    /// </summary>
    public int nResultCode { get; set; }

    /// <summary>
    /// Result msg
    /// </summary>
    public string szMsg { get; set; }
    
    public object GetResultObject()
    {
        return this.m_ResultObj;
    }

    public void SetResultObj(object oResult)
    {
        this.m_ResultObj = oResult;
    }
}

/// <summary>
/// Account Profile.
/// </summary>
[System.Serializable]
public class AccountProfile
{
    /// <summary>
    /// Access Token.
    /// </summary>
    public string AccessToken { get; set; }

    /// <summary>
    /// Login user's public ID.
    /// </summary>
    public string PublicId { get; set; }

    /// <summary>
    /// Login user's public user name.
    /// </summary>
    public string PublicName { get; set; }

    /// <summary>
    /// Language code ( en, zh, ...).
    /// </summary>
    public string LanguageCode { get; set; }

    /// <summary>
    /// Login user's Mail.
    /// </summary>
    public string Mail { get; set; }

    /// <summary>
    /// Is keep user information.
    /// </summary>
    public bool KeepInfo { get; set; }

    /// <summary>
    /// User information location.
    /// </summary>
    public string Location { get; set; }

    /// <summary>
    /// Determine if this user is an enterprise user.
    /// </summary>
    public bool IsEnterpriseUser { get; set; }

    /// <summary>
    /// Organization list of user.
    /// </summary>
    public System.Collections.Generic.List<EnterpriseOrgInfo> OrgList { get; set; }

    /// <summary>
    /// App list of user.
    /// </summary>
    public System.Collections.Generic.List<EnterpriseAppInfo> AppList { get; set; }
}

/// <summary>
/// Front for ViveAccountHandler. viveAccountHandler must be assigned before either method is
/// called.
/// </summary>
public class LoginHandler : MonoBehaviour
{
    /// <summary>
    /// AccountSDK wrapper.
    /// </summary>
    public ViveAccountHandler viveAccountHandler;

    /// <summary>
    /// Callback when account profile loaded.
    /// </summary>
    public System.Action<AccountProfile> onAccountProfileLoaded;

    /// <summary>
    /// The per-call callback takes precedence over the onAccountProfileLoaded field. It runs on
    /// success and failure alike and receives only the profile, so callers tell failure from its
    /// fields, such as an empty AccessToken after a failed request.
    /// </summary>
    public void DoLogin(string email, string password, System.Action<AccountProfile> onAccountProfileLoaded = null)
    {
        viveAccountHandler.SigninByMailAsync(email, password, new AccountHelperCallBack(FirstLoginCallBack), false);

        void FirstLoginCallBack(AccountBaseResult abResult)
        {
            System.Action<AccountProfile> callback = onAccountProfileLoaded ?? this.onAccountProfileLoaded;
            if (callback != null)
            {
                callback(abResult.GetResultObject() as AccountProfile);
            }
        }
    }

    /// <summary>
    /// No callback is passed, so the outcome only reaches the handler's log.
    /// </summary>
    public void RegisterDeviceAsync(string accessToken)
    {
        ViveAccountHandler.RegisterDeviceData registerDeviceData = new ViveAccountHandler.RegisterDeviceData();
        registerDeviceData.SN = SystemInfo.deviceUniqueIdentifier;
        registerDeviceData.Name = SystemInfo.deviceName;
        // The handler sends SyncRegisterApp.Type as the device type, so this value does not reach
        // the server.
        registerDeviceData.Type = "PC";
        viveAccountHandler.RegisterDeviceAsync(accessToken, registerDeviceData, null);
    }
}
}
