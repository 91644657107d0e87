namespace CommonComponent
{
    /// <summary> Which hand (controller) an input or an object belongs to. </summary>
    public enum Hand
    {
        /// <summary>
        /// LEFT and RIGHT key the per-hand input state; BOTH is never a key there and reads as
        /// RIGHT.
        /// </summary>
        LEFT = 0,
        RIGHT = 1,
        BOTH = 2,

        // Other spellings used by some modules.
        Left = LEFT,
        LeftHand = LEFT,
    }
}
