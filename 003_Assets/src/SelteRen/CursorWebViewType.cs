namespace SelteRen
{
    /// <summary> The looks of the cursor drawn on a web view. </summary>
    public enum CursorWebViewType
    {
        /// <summary>
        /// Arrow is pinned to 0; Point and Typing follow as 1 and 2.
        /// </summary>
        Arrow = 0,
        Point,
        Typing,
    }
}
