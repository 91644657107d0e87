namespace CommonComponent
{
    /// <summary> What kind of account name was typed in the sign-in form. </summary>
    public enum eInputAccountFormat
    {
        /// <summary>
        /// NotDefined is 0, so an unset value reads as NotDefined.
        /// </summary>
        NotDefined = 0,
        Mail,
        NumberWithPlus,
        PureNumber,
    }
}
