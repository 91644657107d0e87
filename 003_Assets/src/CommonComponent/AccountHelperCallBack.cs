namespace CommonComponent
{
    /// <summary> Called with the result of an account request. </summary>
    public delegate void AccountHelperCallBack(AccountBaseResult result);
}
