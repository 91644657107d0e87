namespace Braribex.Magnet.Apis
{
    public abstract partial class EnvironmentManager
    {
        // Host update state, named as the local control client reports it.
        public enum HostUpdateStatus
        {
            /// <summary>
            /// First member, so the fallback results in EnvironmentManager report Unknown.
            /// </summary>
            Unknown,
            UpdateAvailable,
            UpdateNotAvailable,
            Updating,
            UpdateScheduled,
            UpdatePending
        }
    }
}
