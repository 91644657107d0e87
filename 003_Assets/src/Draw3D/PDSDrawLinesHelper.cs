using System;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting;

namespace Draw3D
{
    /// <summary>
    /// The 3D lines in the room: makes, keeps and removes them, turns them into the JSON sent to the others and
    /// stored (SerializedData), and back.
    /// </summary>
    public class PDSDrawLinesHelper : MonoBehaviour
    {
        private int additiveLineCount;
        private string userDrawLineID;
        private readonly Dictionary<string, Draw3DLine> lineTable = new Dictionary<string, Draw3DLine>();

        [SerializeField]
        private Texture2D highlightMask;
        [SerializeField]
        private Shader lineShader;

        /// <summary>
        /// The id is the profile id when the data manager has one, else a new GUID, so lines always
        /// get an owner and an id prefix.
        /// </summary>
        private void Awake()
        {
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null
                && !String.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                userDrawLineID = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                userDrawLineID = Guid.NewGuid().ToString();
            }
        }

        public Draw3DLine Create3DLine(Color penColor)
        {
            Draw3DLine newLine = Draw3DLine.Create(LineType.Drawing, transform, penColor, highlightMask, lineShader);
            if (newLine == null)
            {
                Debug.LogError("[PDSDrawLinesHelper::Create3DLine] Create line failed!");
                return null;
            }
            newLine.userId = userDrawLineID;
            return AddLine(newLine, true);
        }

        /// <summary>
        /// With needAssignId false the line keeps the lineId it already has, as for lines copied or
        /// rebuilt from data. Null in gives null out.
        /// </summary>
        public Draw3DLine AddLine(Draw3DLine newLine, bool needAssignId = false)
        {
            if (newLine == null)
            {
                return null;
            }
            if (needAssignId)
            {
                // Whole seconds since Draw3DGlobalSetting.unixTime.
                ulong time = Convert.ToUInt64((DateTime.UtcNow - Draw3DGlobalSetting.unixTime).TotalSeconds);
                // The parts are joined as text with nothing between them. For example, user "u1",
                // time 1000, count 3 and random 42 give "u11000342". Random.Range with ints never
                // returns the upper bound, so the last part is 0 to 98.
                newLine.lineId = userDrawLineID + time + additiveLineCount + UnityEngine.Random.Range(0, 99);
                ++additiveLineCount;
            }
            // A line whose id is already in the table replaces the old entry. The replaced line is
            // not destroyed here.
            lineTable[newLine.lineId] = newLine;
            return newLine;
        }

        public Draw3DLine GetLine(string lineId)
        {
            Draw3DLine line;
            // A null id is checked first because Dictionary throws on a null key.
            return (lineId != null && lineTable.TryGetValue(lineId, out line)) ? line : null;
        }

        public void DeleteLine(string lineId)
        {
            Draw3DLine line = GetLine(lineId);
            if (line != null)
            {
                line.Destroy();
                lineTable.Remove(lineId);
            }
        }

        /// <summary> Removes every line but exceptLine (the one being drawn, if any). </summary>
        public void ClearAllLines(Draw3DLine exceptLine)
        {
            // exceptLine is left alive but still leaves the table with the rest. To keep tracking
            // it, the caller has to add it again.
            foreach (Draw3DLine line in lineTable.Values)
            {
                if (line != exceptLine)
                {
                    line.Destroy();
                }
            }
            lineTable.Clear();
        }

        public void ActivateAllLines()
        {
            foreach (Draw3DLine line in lineTable.Values)
            {
                line.SetActive(true);
            }
        }

        public void UpdateLineTime(string lineId, ulong utcTime)
        {
            Draw3DLine line = GetLine(lineId);
            if (line != null)
            {
                line.utcTime = utcTime;
            }
        }

        public List<Draw3DLine> GetLinesByUserId(string userId)
        {
            List<Draw3DLine> lines = new List<Draw3DLine>();
            foreach (Draw3DLine line in lineTable.Values)
            {
                // Lines that are being deleted are left out.
                if (!line.IsDeleting && line.userId == userId)
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        public List<Draw3DLine> GetLinesExceptUserId(List<string> userIds)
        {
            List<Draw3DLine> lines = new List<Draw3DLine>();
            foreach (Draw3DLine line in lineTable.Values)
            {
                // A null list excludes nobody, so every line not being deleted is returned.
                if (!line.IsDeleting && (userIds == null || !userIds.Contains(line.userId)))
                {
                    lines.Add(line);
                }
            }
            return lines;
        }

        /// <summary> The lines (not being deleted) by the user who drew them. </summary>
        public Dictionary<string, List<Draw3DLine>> GetGroupedLineTable()
        {
            Dictionary<string, List<Draw3DLine>> table = new Dictionary<string, List<Draw3DLine>>();
            foreach (Draw3DLine line in lineTable.Values)
            {
                if (line.IsDeleting)
                {
                    continue;
                }
                // Lines without a user go under the empty string, since a Dictionary key can't be
                // null.
                string userId = line.userId ?? string.Empty;
                List<Draw3DLine> lines;
                if (!table.TryGetValue(userId, out lines))
                {
                    lines = new List<Draw3DLine>();
                    table.Add(userId, lines);
                }
                lines.Add(line);
            }
            return table;
        }

        public string Serialize(Draw3DLine line)
        {
            string json = JsonUtility.ToJson(line);
            // A line with no userId is sent as this user's.
            SerializedData serializedData = new SerializedData(string.IsNullOrEmpty(line.userId) ? userDrawLineID : line.userId, json, line.Type);
            return JsonUtility.ToJson(serializedData);
        }

        /// <summary> The points drawn since the last call, as the data sent while the line is being drawn. </summary>
        public string SerializePartial(Draw3DLine line)
        {
            // The partial line is made of the same class as the source, so a whiteboard line stays
            // a WhiteboardLine.
            Draw3DLine partialLine = line.Type == LineType.WhiteboardLine ? new WhiteboardLine() : new Draw3DLine();
            line.CopyPartialDataTo(partialLine);
            string json = JsonUtility.ToJson(partialLine);
            SerializedData serializedData = new SerializedData(string.IsNullOrEmpty(line.userId) ? userDrawLineID : line.userId, json, partialLine.Type);
            return JsonUtility.ToJson(serializedData);
        }

        /// <summary>
        /// Returns null for empty or unparsable JSON, and logs the bad text.
        /// </summary>
        public SerializedData DeserializeLine(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonUtility.FromJson<SerializedData>(json);
            }
            catch (Exception e)
            {
                Debug.LogError("[PDSDrawLinesHelper::DeserializeLine]" + e + " " + json);
                return null;
            }
        }

        public DeserializedData Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                return JsonUtility.FromJson<DeserializedData>(json);
            }
            catch (Exception e)
            {
                Debug.LogError("[PDSDrawLinesHelper::Deserialize]" + e + " " + json);
                return null;
            }
        }

        /// <summary>
        /// The new line is added without a new id, so it keeps the id CopyTo gives it.
        /// line.color.Value is read, so the source needs a color.
        /// </summary>
        public Draw3DLine CopyLine(Draw3DLine line, float simplifiedTolerence, float smoothPointSegmentLength)
        {
            Draw3DLine newLine = Draw3DLine.Create(line.Type, transform, line.color.Value, highlightMask, lineShader);
            if (newLine == null)
            {
                Debug.LogError("[PDSDrawLinesHelper::CopyLine] Invalid line type: " + line.Type);
                return null;
            }
            line.CopyTo(newLine, simplifiedTolerence, smoothPointSegmentLength);
            return AddLine(newLine);
        }

        /// <summary>
        /// Like CopyLine, but the data is filled by AddTo.
        /// </summary>
        public Draw3DLine AddToLine(Draw3DLine line, float simplifiedTolerence, float smoothPointSegmentLength)
        {
            Draw3DLine newLine = Draw3DLine.Create(line.Type, transform, line.color.Value, highlightMask, lineShader);
            if (newLine == null)
            {
                Debug.LogError("[PDSDrawLinesHelper::AddToLine] Invalid line type: " + line.Type);
                return null;
            }
            line.AddTo(newLine, simplifiedTolerence, smoothPointSegmentLength);
            return AddLine(newLine);
        }
    }
}
