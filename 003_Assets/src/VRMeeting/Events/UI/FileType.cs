namespace VRMeeting.Events.UI
{
    /// <summary>
    /// FileType used by PDS
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// The members count up from 0, so Pdf is 3 and FileTypeMax is 15. Inserting a member
        /// shifts every later value. Video shares 0 with Movie, so ToString of 0 may give either
        /// name.
        /// </summary>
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
        Video = Movie,
        // Kinds named by the placed objects list and the shared screen menu.
        Unsupported = FileTypeMax + 1,
        Div,
        Msg,
        Xls,
        Doc,
        Ppt,
        Zip,
        Music,
        Insert,
        Other,
        Assets,
        VideoPlayback,
        Worksheet,
        DesignGuidanceTool,
        FlockFly,
        CanvasFleet,
        Image,
        ImageFile,
        Live,
        ViveStreaming,
        Youtube,
        WebBrowser,
        SharedScreen,
        Document,
        File,
        IM,
        Audio,
        Model,
        Web
    }
}
