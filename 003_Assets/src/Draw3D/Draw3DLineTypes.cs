namespace Draw3D
{
    /// <summary> The line types by the names the 3D drawing device uses. </summary>
    public static class Draw3DLineTypes
    {
        /// <summary>
        /// Constants, so they can be compared with a line's Type or used as switch cases.
        /// </summary>
        public const LineType Drawing = LineType.Drawing;
        public const LineType WhiteboardLine = LineType.WhiteboardLine;
    }
}
