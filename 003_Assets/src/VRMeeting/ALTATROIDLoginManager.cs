using System;
using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// Enum that represents different types of login pages.
    /// </summary>
    public enum eLoginPageType
    {
        NotLoginPage,
        RemberListOrProviderSelection,
        SignInWithPrefillEmail,
        SignIn,
        GenericMSSignIn,
        MSSignIn,
        UsernameAndPasswordInput
    }

    /// <summary>
    /// Enum to specify the URL option for the account login.
    /// </summary>
    public enum eAccountLoginUrlOption
    {
        /// <summary>
        /// Values are set explicitly and start at 1, so 0 matches no option. Renumbering changes
        /// the meaning of any number cast from or to this enum.
        /// </summary>
        SignIn = 1,
        SignInWith_MSSSO = 2,
        RemberList = 3,
        SignInWithoutState = 4,
    }
}
