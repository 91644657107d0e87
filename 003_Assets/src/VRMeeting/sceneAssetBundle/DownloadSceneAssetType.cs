namespace VRMeeting.sceneAssetBundle
{
    // What a scene asset bundle holds.
    public enum DownloadSceneAssetType
    {
        /// <summary>
        /// UnKnow is 0, so an unset field of this type reads as unknown.
        /// </summary>
        UnKnow = 0,
        MeetingRoom,
        CustomScene,
        CustomToolScene
    }
}
