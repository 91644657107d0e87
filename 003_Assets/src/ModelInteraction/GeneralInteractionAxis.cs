namespace ModelInteraction
{
    // The axis a general move, rotate or scale handle works along.
    public enum GeneralInteractionAxis
    {
        X,
        Y,
        Z,
        /// <summary>
        /// The plane and axis code treats All like Y.
        /// </summary>
        All
    }
}
