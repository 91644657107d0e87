/*
 * Keeps a table of whiteboard lines keyed by line id and creates, copies, serializes and deletes
 * them. Awake picks a per-user prefix: the profile name when one is loaded, or else a random GUID.
 * Lines from CreateWhiteboardLine get a fresh id built from that prefix, while CopyLine and
 * AddToLine register their new lines without assigning one. Serialization nests each line's JSON
 * inside a SerializedData envelope that carries the prefix and the line type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Whiteboard {
    public class WhiteboardDrawLinesHelper : MonoBehaviour {
        /// <summary>
        /// Number of ids assigned so far. It is appended into each new id.
        /// </summary>
        private int additiveLineCount;
        /// <summary>
        /// Prefix used in assigned line ids and as the user field of serialized data. It is set
        /// once in Awake.
        /// </summary>
        private string userDrawLineID;
        private Dictionary<string, Draw3D.WhiteboardLine> lineTable = new Dictionary<string, Draw3D.WhiteboardLine>();

        [SerializeField]
        private Texture2D highlightMask;
        [SerializeField]
        private Shader lineShader;
        [SerializeField]
        private Shader lineShaderIos;

        private Shader TargetLineShader => lineShader;

        private void Awake() {
            // Every link in the profile chain is null-checked, so a missing profile falls back to
            // a GUID instead of throwing.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null
                && VRMeetingDataManager.instance.UsersData.Me != null
                && VRMeetingDataManager.instance.UsersData.Me.Profile != null
                && !String.IsNullOrEmpty(VRMeetingDataManager.instance.UsersData.Me.Profile.Name)) {
                this.userDrawLineID = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            }
            else {
                this.userDrawLineID = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Destroys the line with that id, if one exists, then removes its entry. An unknown id
        /// changes nothing.
        /// </summary>
        public void DeleteLine(string deleteLineId) {
            foreach (var keyValue in lineTable) {
                if (keyValue.Key == deleteLineId){
                    keyValue.Value.Destroy();
                    break;
                }
            }

            this.lineTable.Remove(deleteLineId);
        }

        /// <summary>
        /// Creates a line under this transform using the helper's mask and shader, then registers
        /// it with a new id. Returns null if creation fails.
        /// </summary>
        public Draw3D.WhiteboardLine CreateWhiteboardLine(Color penColor) {
            var newLine = Draw3D.Draw3DLine.Create(Draw3D.LineType.WhiteboardLine,
                this.transform, penColor, this.highlightMask, this.TargetLineShader);
            if (newLine == null) {
                Debug.LogError("[WhiteboardDrawLinesHelper::CreateWhiteboardLine] Create line failed!");
                return null;
            }
            return AddLine(newLine, true);
        }

        /// <summary>
        /// When needAssignId is set, the id joins the prefix, whole seconds since unixTime, the
        /// counter and a random 0 to 98, with no separators. For example, prefix "user", 500
        /// seconds, counter 3 and roll 42 give "user500342". Input that is not a WhiteboardLine
        /// returns null after any id is assigned. A line whose id is already in the table is
        /// returned but not stored, so the existing entry stays.
        /// </summary>
        public Draw3D.WhiteboardLine AddLine(Draw3D.Draw3DLine newLine, bool needAssignId = false) {
            if (needAssignId) {
                ulong time = Convert.ToUInt64((DateTime.UtcNow - Draw3DGlobalSetting.unixTime).TotalSeconds);
                newLine.lineId = userDrawLineID + time + additiveLineCount + UnityEngine.Random.Range(0, 99);
                ++additiveLineCount;
            }

            var whiteboardLine = newLine as Draw3D.WhiteboardLine;
            if (whiteboardLine == null) {
                Debug.LogError("[WhiteboardDrawLinesHelper::AddLine] newLine is not WhiteboardLine!");
                return null;
            }
            if (!lineTable.ContainsKey(whiteboardLine.lineId)) {
                lineTable.Add(whiteboardLine.lineId, whiteboardLine);
            }

            return whiteboardLine;
        }


        /// <summary>
        /// Returns null for an id that is not in the table.
        /// </summary>
        public Draw3D.WhiteboardLine GetLine(string lineId) {
            if (!lineTable.ContainsKey(lineId)) {
                return null;
            }

            return lineTable[lineId];
        }

        /// <summary>
        /// The line's JSON is stored as a string field inside the SerializedData JSON.
        /// </summary>
        public string Serialize(Draw3D.Draw3DLine line) {
            var json = JsonUtility.ToJson(line);
            var serializedData = new Draw3D.SerializedData(this.userDrawLineID, json, line.Type);
            return JsonUtility.ToJson(serializedData);
        }

        /// <summary>
        /// Logs and returns null when parsing throws.
        /// </summary>
        public Draw3D.DeserializedData Deserialize(string json) {
            Draw3D.DeserializedData data;
            try {
                data = JsonUtility.FromJson<Draw3D.DeserializedData>(json);
            }
            catch (Exception e) {
                Debug.LogError("[WhiteboardDrawLinesHelper::Deserialize]" + e + " " + json);
                return null;
            }
            return data;
        }

        /// <summary>
        /// Builds a temporary line of the same type and color, copies only partial data into it and
        /// serializes that. The temporary line is not added to the table. Returns an empty string
        /// if the type cannot be created.
        /// </summary>
        public string SerializePartial(Draw3D.WhiteboardLine line) {
            var newLine = Draw3D.Draw3DLine.Create(line.Type,
                this.transform, line.color.Value, this.highlightMask, this.TargetLineShader);
            if (newLine == null) {
                Debug.LogError("[WhiteboardDrawLinesHelper::SerializePartial] Invalid line type: " + line.Type);
                return string.Empty;
            }
            line.CopyPartialDataTo(newLine);
            var lineJson = JsonUtility.ToJson(newLine);
            var serializedData = new Draw3D.SerializedData(userDrawLineID, lineJson, newLine.Type);
            return JsonUtility.ToJson(serializedData);
        }

        public Draw3D.SerializedData DeserializeLine(string json) {
            Draw3D.SerializedData data;
            try {
                data = JsonUtility.FromJson<Draw3D.SerializedData>(json);
            }
            catch (Exception e) {
                Debug.LogError("[WhiteboardDrawLinesHelper::DeserializeLine]"
                    + e + " " + json);
                return null;
            }
            return data;
        }

        /// <summary>
        /// Creates a line of the same type and color, copies the source into it using the given
        /// simplification tolerance and segment length, and registers it without assigning a new
        /// id.
        /// </summary>
        public Draw3D.WhiteboardLine CopyLine(Draw3D.Draw3DLine line, float simplifiedTolerence, float smoothPointSegmentLength) {
            var newLine = Draw3D.Draw3DLine.Create(line.Type,
                this.transform, line.color.Value, this.highlightMask, this.TargetLineShader);
            if (newLine == null) {
                Debug.LogError("[WhiteboardDrawLinesHelper::CopyLine] Invalid line type: " + line.Type);
                return null;
            }

            line.CopyTo(newLine, simplifiedTolerence, smoothPointSegmentLength);
            return AddLine(newLine);
        }

        /// <summary>
        /// Same flow as CopyLine, but the source is merged in through AddTo.
        /// </summary>
        public Draw3D.WhiteboardLine AddToLine(Draw3D.Draw3DLine line, float simplifiedTolerence, float smoothPointSegmentLength) {
            var newLine = Draw3D.Draw3DLine.Create(line.Type,
                this.transform, line.color.Value, this.highlightMask, this.TargetLineShader);
            if (newLine == null) {
                Debug.LogError("[WhiteboardDrawLinesHelper::AddToLine] Invalid line type: " + line.Type);
                return null;
            }

            line.AddTo(newLine, simplifiedTolerence, smoothPointSegmentLength);
            return AddLine(newLine);
        }

        /// <summary>
        /// Keys are collected first and removed after the loop, because removing from a Dictionary
        /// while enumerating it throws. Entries that are null, already deleting or invalid stay in
        /// the table.
        /// </summary>
        public void DeleteBoardLine(long boardId) {
            List<string> boardLinesId = new List<string>();
            foreach (var keyValue in lineTable) {
                var value = keyValue.Value;
                if (value != null && !value.IsDeleting && value.IsValid && value.boardId == boardId) {
                    value.Destroy();
                    boardLinesId.Add(keyValue.Key);
                }
            }
            foreach (var id in boardLinesId) {
                lineTable.Remove(id);
            }
        }

        /// <summary>
        /// Uses the same filter as DeleteBoardLine and returns a new list, which is empty when
        /// nothing matches.
        /// </summary>
        public List<Draw3D.WhiteboardLine> GetBoardLines(long boardId) {
            var boardLines = new List<Draw3D.WhiteboardLine>();
            foreach (var keyValue in lineTable) {
                var value = keyValue.Value;
                if (value != null && !value.IsDeleting && value.IsValid && value.boardId == boardId) {
                    boardLines.Add(value);
                }
            }
            return boardLines;
        }
    }
}
