namespace CommonComponent
{
    /// <summary>
    /// Raycast is 0, so a field of this type that was never set reads as Raycast.
    /// </summary>
    public enum UserSelectedControlWay
    {
        Raycast = 0,
        ColliderTrigger,
        Touch,
        Both,
    }
}
