namespace AssetBundleTool
{
    // Where an asset bundle file is stored: under the application's data folder or its persistent data folder.
    public enum ApplicationStoragePath
    {
        /// <summary>
        /// DataPath is fixed at 0; PersistencePath follows as 1.
        /// </summary>
        DataPath = 0,
        PersistencePath,
    }
}
