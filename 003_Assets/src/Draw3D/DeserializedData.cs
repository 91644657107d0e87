using System;
using System.Collections.Generic;

namespace Draw3D
{
    /// <summary> All lines of a room (or board) as they come from the server. </summary>
    [Serializable]
    public class DeserializedData
    {
        /// <summary>
        /// Starts empty, so a freshly built object is never null here.
        /// </summary>
        public List<SerializedData> serializedData = new List<SerializedData>();
    }
}
