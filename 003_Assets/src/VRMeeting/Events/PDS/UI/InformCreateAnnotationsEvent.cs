using VRMeeting.Session;

namespace VRMeeting.Events.PDS.UI
{
    /// <summary> Asks to create the annotations of the room from the server data. </summary>
    public class InformCreateAnnotationsEvent
    {
        /// <summary>
        /// The server data to build from. It is held as given, and this type does no validation of
        /// it.
        /// </summary>
        public readonly AnnotationsData annotationsData;

        public InformCreateAnnotationsEvent(AnnotationsData annotationsData)
        {
            this.annotationsData = annotationsData;
        }
    }
}
