namespace VRAvatar.Networking
{
    /// <summary>
    /// Called with the result of an account request (sign-in, device registration)
    /// </summary>
    public delegate void AccountHelperCallBack(AccountBaseResult result);
}
