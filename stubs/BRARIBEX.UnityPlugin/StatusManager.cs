// Stand-in for the BRARIBEX.UnityPlugin SDK's StatusManager (SDK status values).
namespace BRARIBEX.UnityPlugin
{
    public static class StatusManager
    {
        public enum Status { Unknown, Initializing, Ready, Error }

        public static Status CurrentStatus = Status.Unknown;
    }
}
