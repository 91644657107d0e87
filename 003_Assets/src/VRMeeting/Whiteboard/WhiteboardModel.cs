/*
 * Serializable data for the whiteboard list, single boards, their lines, full board content, and a
 * package describing a published board. `customData` is a JSON string parsed lazily into
 * `WhiteboardCustomData` and cached. When it is empty or cannot be parsed, a fallback object with
 * `index` -1 is used instead.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace VRMeeting.Whiteboard
{
    [System.Serializable]
    public class WhiteboardCustomData
    {
        /// <summary>
        /// 白板的index, room scene用來區分show和hide的白板
        /// </summary>
        public int index;
    }

    /// <summary>
    /// Data structure for each whiteboard
    /// </summary>
    [System.Serializable]
    public class SingleWhiteboardData
    {
        public long id;
        public string roomToken;
        public string ownerId;
        public long updatedTimestamp;
        public string snapshotUrl;
        public string s3Key;
        public string customData;
        /// <summary>
        /// Private and not marked for serialization, so it is runtime state only and not part of
        /// the JSON.
        /// </summary>
        private bool isOpened = false;
        private WhiteboardCustomData whiteboardCustomData = null;

        public bool IsOpened {
            get
            {
                return isOpened;
            }
            set
            {
                isOpened = value;
            }
        }

        /// <summary>
        /// Once built, the cached object is returned even if `customData` is later reassigned.
        /// </summary>
        public WhiteboardCustomData CustomData {
            get
            {
                if (whiteboardCustomData != null)
                {
                    return whiteboardCustomData;
                }

                whiteboardCustomData = DeserializeCustomData();
                if (whiteboardCustomData == null)
                {
                    whiteboardCustomData = new WhiteboardCustomData();
                    // -1 marks a board with no usable index.
                    whiteboardCustomData.index = -1;
                }
                return whiteboardCustomData;
            }
        }

        /// <summary>
        /// Empty input and parse exceptions both return null; exceptions are logged with the raw
        /// string.
        /// </summary>
        private WhiteboardCustomData DeserializeCustomData()
        {
            if (string.IsNullOrEmpty(customData))
            {
                return null;
            }

            try
            {
                var jsonData = JsonUtility.FromJson<WhiteboardCustomData>(customData);
                return jsonData;
            }
            catch(System.Exception e)
            {
                Debug.LogError("Deserialize CustomData failed! " + e + " " + customData);
                return null;
            }
        }
    }

    /// <summary>
    /// Data structure for list of whiteboards
    /// </summary>
    [System.Serializable]
    public class WhiteboardDataSet
    {
        [SerializeField]
        public SingleWhiteboardData[] whiteboards;
    }

    /// <summary>
    /// Data structure for each whiteboard line
    /// </summary>
    [System.Serializable]
    public class WhiteboardLineData
    {
        public long ownedByWhiteBoardId;
        public long id;
        public string data;

    }

    /// <summary>
    /// Data structure for a full whiteboard content, including whiteboard settings and lines.
    /// </summary>
    [System.Serializable]
    public class WhiteboardFullData: SingleWhiteboardData
    {
        [SerializeField]
        public WhiteboardLineData[] lineData;
    }

    [System.Serializable]
    public class WhiteboardDataPackage
    {
        public long boardId;
        public int boardIndex;
        public long publishedTime;
        /// <summary>
        /// The same default of 4 appears on the field and the constructor.
        /// </summary>
        public float scale = 4f;
        /// <summary>
        /// Defaults to -1 when no cast screen is assigned.
        /// </summary>
        public int castScreenIndex = -1;

        public WhiteboardDataPackage(int boardIdx, long boardId, float scale = 4f)
        {
            this.boardIndex = boardIdx;
            this.boardId = boardId;
            this.scale = scale;
        }

        public string WhiteboardName {
            get {
                // Pads to at least two digits: index 3 gives "Whiteboard_03", and 123 gives
                // "Whiteboard_123".
                return string.Format("Whiteboard_{0:00}", boardIndex);
            }
        }
    }


}
