namespace CommonComponent
{
    // Result codes the web service helpers put in AccountBaseResult.nResultCode.
    public enum AccountHelperResultCode
    {
        /// <summary>
        /// These three take their values from AccountHelperRetCode, so a code compares the same
        /// whichever enum is used.
        /// </summary>
        Success = (int)AccountHelperRetCode.TASK_SUCCESS,
        Failure = (int)AccountHelperRetCode.TASK_FAIL,
        NetworkException = (int)AccountHelperRetCode.NETWORK_ERROR,
        // The room can't take the request (e.g. closed or full).
        TheRoomNotAcceptable = 100,
        // The item isn't there or the user has no access to it.
        InAccessibleItem = 101,
        // Only part of the invitations were sent.
        InvitationNotComplete = 102,
    }
}
