using System;

namespace VRMeeting.Events.Note
{
    // Position of a shared note.
    [Serializable]
    public class NotePosData
    {
        /// <summary>
        /// World position components. Renaming a field changes its serialized name.
        /// </summary>
        public float x;
        public float y;
        public float z;

        public NotePosData(float inX, float inY, float inZ)
        {
            x = inX;
            y = inY;
            z = inZ;
        }
    }
}
