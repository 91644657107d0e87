using UnityEngine;

namespace VRMeeting.Events.Annotation
{
    public class PDSCreateAnnotationFromTextFileEvent
    {
        /// <summary>
        /// Name of the text file the annotation is made from, placed at position and rotation.
        /// </summary>
        public readonly string filename;
        public readonly Vector3 position;
        public readonly Vector3 rotation;

        public PDSCreateAnnotationFromTextFileEvent(string inFilename, Vector3 inPosition, Vector3 inRotation)
        {
            filename = inFilename;
            position = inPosition;
            rotation = inRotation;
        }
    }
}
