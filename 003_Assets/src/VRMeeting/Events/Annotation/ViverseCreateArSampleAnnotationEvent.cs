using UnityEngine;

namespace VRMeeting.Events.Annotation
{
    public class ViverseCreateArSampleAnnotationEvent
    {
        public readonly string content;
        public readonly Vector3 position;
        /// <summary>
        /// Rotation is given as Euler angles, where other events here use a Quaternion.
        /// </summary>
        public readonly Vector3 euler;

        public ViverseCreateArSampleAnnotationEvent(string inContent, Vector3 inPosition, Vector3 inEuler)
        {
            content = inContent;
            position = inPosition;
            euler = inEuler;
        }
    }
}
