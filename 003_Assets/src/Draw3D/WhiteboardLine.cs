using System;

namespace Draw3D
{
    /// <summary>
    /// A line drawn on a whiteboard. boardId is the board it belongs to; assignedId is the id the server gave
    /// the line when it was stored (-1 until then).
    /// </summary>
    [Serializable]
    public class WhiteboardLine : Draw3DLine
    {
        public const long UnassignedId = -1;

        public long boardId = UnassignedId;
        public long assignedId = UnassignedId;

        public WhiteboardLine()
        {
            // Set here so a new WhiteboardLine, including one made by JsonUtility, reports its
            // type.
            type = LineType.WhiteboardLine;
        }

        public void SetBoardId(long inBoardId)
        {
            boardId = inBoardId;
        }

        public void SetAssignedId(long inAssignedId)
        {
            assignedId = inAssignedId;
        }

        protected override void CopyHeaderTo(Draw3DLine target)
        {
            base.CopyHeaderTo(target);
            // Board fields are copied only when the target is also a WhiteboardLine. Any other
            // target gets just the base header.
            WhiteboardLine targetBoardLine = target as WhiteboardLine;
            if (targetBoardLine != null)
            {
                targetBoardLine.boardId = boardId;
                targetBoardLine.assignedId = assignedId;
            }
        }
    }
}
