namespace Braribex.Magnet.Apis
{
    // Result status of an api call.
    public enum GenericStatus
    {
        /// <summary>
        /// Unknown is value 0, the default of an unset status.
        /// </summary>
        Unknown,
        Ok,
        InvalidData,
        InvalidResponse,
        ConnectionNotReady,
        InsufficientPermission,
        NotAvailable,
        PermissionCheckPending,
        DataNotReady,
        InsufficientBuffer,
        UpgradeRequired,
        InvalidCallingThread
    }
}
