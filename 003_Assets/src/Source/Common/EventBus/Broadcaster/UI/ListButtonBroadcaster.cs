namespace VRMeeting.Events.UI
{
    /// <summary>
    /// FileType used by PDS
    /// </summary>
    public enum FileType
    {
        Movie = default(int),
        PowerPoint,
        Picture,
        Pdf,
        AssetBundle,
        Model_Obj,
        Model_Fbx,
        Model_glTF,
        Webpage,
        Unknown,
        Any3DModel,
        VirtualDesktop,
        Whiteboard,
        Sketchfab,
        Polygon_Streaming,
        FileTypeMax,
        // Name that the usage reports use for a movie file.
        Video = Movie
    }
}
