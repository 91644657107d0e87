using System;

namespace VRMeeting.Events.Note
{
    // Rotation (quaternion) of a shared note.
    [Serializable]
    public class NoteRotData
    {
        /// <summary>
        /// Quaternion components in x, y, z, w order, the same order as the constructor arguments.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float w;

        public NoteRotData(float inX, float inY, float inZ, float inW)
        {
            x = inX;
            y = inY;
            z = inZ;
            w = inW;
        }
    }
}
