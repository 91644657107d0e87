namespace Draw3D
{
    /// <summary> What a line was drawn with: the 3D drawing pen in the room or the pen on a whiteboard. </summary>
    public enum LineType
    {
        /// <summary>
        /// PDSDraw3DDevice takes only Drawing lines. Lines of other types that reach it are
        /// dropped.
        /// </summary>
        Drawing = 0,
        WhiteboardLine = 1,
    }
}
