using UnityEngine;

namespace VRMeeting
{
    public static class ResourceUtils
    {
        /// <summary>
        /// Shared by all callers, so a request made while an unload is still running joins that
        /// operation instead of starting another.
        /// </summary>
        private static AsyncOperation unloadOperation;

        /// <summary>
        /// Frees the assets nothing refers to any more; a call while an unload is running joins it
        /// </summary>
        /// <param name="requester">Who asks (for the log)</param>
        public static AsyncOperation UnloadUnusedAssets(string requester)
        {
            // Once the stored operation has finished, the next call starts a new unload.
            if (unloadOperation != null && !unloadOperation.isDone)
            {
                Debug.Log("[ResourceUtils][UnloadUnusedAssets] Already unloading, requester: " + requester);
                return unloadOperation;
            }
            Debug.Log("[ResourceUtils][UnloadUnusedAssets] requester: " + requester);
            unloadOperation = Resources.UnloadUnusedAssets();
            return unloadOperation;
        }
    }
}
