namespace CommonComponent.HandTracking
{
    /// <summary> The hand gestures the hand tracking reports. </summary>
    public enum GestureType
    {
        /// <summary>
        /// Zero, so it is the default for a hand with no gesture reported yet.
        /// </summary>
        None = 0,
        Point,
        Fist,
        OK,
        Like,
        Five,
        Victory,
        Gun,
        PinchGun,
        Palm_Pinch,
    }
}
