/*
 * The nine kinds of object that can be placed, from Document (0) to SharedScreen (8).
 */
namespace VRMeeting.PlacedObjects
{
    public enum PlacedObjectType
    {
        Document,
        Video,
        SharedModel,
        Image,
        WebBrowser,
        Whiteboard,
        DrawingLine,
        Annotation,
        SharedScreen
    }
}
