namespace VRMeeting
{
    /// <summary>
    /// PrefabComponentLoading is to distinguish method that how to load specific VRMeetingComponents
    /// </summary>
    public enum PrefabComponentLoading
    {
        /// <summary>
        /// Unity saves enum fields as integers. Reordering or inserting members changes what saved
        /// values mean.
        /// </summary>
        FromPrefab = 0, // load from prefab generated when spawning PrefabSource.
        FromAddressableAssets, // load from prefab downloaded from URL, which could be customized with different config.
        FromResources // load from the asset under Resources at prefabComponentsResourcePath.
    }

    /// <summary>
    /// PrefabSourceType is Entry belongs to which PrefabSource
    /// </summary>
    public enum PrefabSourceType
    {
        /// <summary>
        /// Unity saves enum fields as integers. Keep existing values when adding types.
        /// </summary>
        InitPrefab = 0,
        CommonPrefab,
        LobbyPrefab,
        InMeetingPrefab
    }
}
