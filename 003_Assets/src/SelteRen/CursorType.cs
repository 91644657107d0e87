namespace SelteRen
{
    /// <summary>
    /// Mouse cursor the page asks for at the pointer position
    /// </summary>
    public enum CursorType
    {
        /// <summary>
        /// Values follow declaration order: Pointer 0, IBeam 1, Hand 2.
        /// </summary>
        Pointer,
        IBeam,
        Hand,
    }
}
