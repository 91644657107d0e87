using System;
using UnityEngine;

namespace Draw3D
{
    /// <summary> One line as it is sent and stored: who drew it, its type and the line's own JSON. </summary>
    [Serializable]
    public class SerializedData
    {
        /// <summary>
        /// The constructor always overwrites these defaults.
        /// </summary>
        public string userId = "";
        public string data = "";
        public LineType type = LineType.Drawing;

        public SerializedData(string userId, string data, LineType type)
        {
            this.userId = userId;
            this.data = data;
            this.type = type;
        }

        /// <summary> The line of this data (a WhiteboardLine for whiteboard lines), or null if the JSON is bad. </summary>
        public Draw3DLine SerializedLine()
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }

            Draw3DLine line;
            try
            {
                // Whiteboard data is read as WhiteboardLine so that boardId and assignedId come
                // back.
                line = type == LineType.WhiteboardLine
                    ? JsonUtility.FromJson<WhiteboardLine>(data)
                    : JsonUtility.FromJson<Draw3DLine>(data);
            }
            catch (Exception e)
            {
                Debug.LogError("[SerializedData::SerializedLine] " + e.Message + " " + data);
                return null;
            }

            if (line != null)
            {
                // The wrapper's type always wins over the one in the line's JSON.
                line.Type = type;
                // The line's own userId wins. The wrapper's is used only when the line has none.
                if (string.IsNullOrEmpty(line.userId))
                {
                    line.userId = userId;
                }
            }
            return line;
        }
    }
}
