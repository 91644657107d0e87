namespace CommonComponent
{
    /// <summary> Where the audio component prefabs are loaded from. </summary>
    public enum AudioComponentLoading
    {
        FromResource = 0,
        /// <summary>
        /// Takes the value 1; a member inserted above it would shift this.
        /// </summary>
        FromAssetBundle,
    }
}
