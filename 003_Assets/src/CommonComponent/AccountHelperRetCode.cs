namespace CommonComponent
{
    /// <summary> Result codes (AccountBaseResult.nResultCode) of the account requests. </summary>
    public enum AccountHelperRetCode
    {
        TASK_SUCCESS = 1,
        /// <summary>
        /// Same value as TASK_SUCCESS, so casting 1 to this enum may show either name.
        /// </summary>
        LOGIN_SUCCESSFUL = 1,
        TASK_FAIL = 2,
        NETWORK_ERROR = 3,
        REQUEST_TIMEOUT = 4,
        LOGIN_WRONG_USERNAME_OR_PASSWORD = 5,
        INVALID_CREDENTIAL = 6,
        USER_NOT_EXIST = 7,
        NO_PROFILE_INFO = 8,
        NO_SSO_USER = 9,
        INVALID_ACCOUNT_FORMAT = 10,
        INVALID_LOCATION = 11,
        INVALID_LOGIN_AREA = 12,
        USER_ACCOUNT_SUSPENDED = 13,
        REFRESH_LOGIN_TOKEN_FAIL = 14,
        /// <summary>
        /// 15 and 16 have no name here.
        /// </summary>
        VRS_ACCOUNT_CHANGED = 17,
        VRS_ACCOUNT_SIGNED_OUT = 18,
        SPECIAL_OFFER_ALREADY_ASSIGNED = 19,
    }
}
