namespace VRMeeting.PlacedObjects
{
    // Placed object kinds of the content windows, by the names the server uses for them.
    public static class ContentWindowType
    {
        /// <summary>
        /// Each constant only aliases a PlacedObjectType value. The server's "stream" kind is
        /// listed as a shared screen.
        /// </summary>
        public const PlacedObjectType document = PlacedObjectType.Document;
        public const PlacedObjectType video = PlacedObjectType.Video;
        public const PlacedObjectType image = PlacedObjectType.Image;
        public const PlacedObjectType webbrowser = PlacedObjectType.WebBrowser;
        public const PlacedObjectType whiteboard = PlacedObjectType.Whiteboard;
        public const PlacedObjectType stream = PlacedObjectType.SharedScreen;
    }
}
