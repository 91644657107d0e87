namespace CommonComponent.Events
{
    /// <summary>
    /// Names of the events triggered by name; each equals the name of the event class its listeners take.
    /// </summary>
    public static class EventName
    {
        /// <summary>
        /// Must equal the class names, since EventBus listens under typeof(T).Name.
        /// </summary>
        public const string OpenCommonMessageMenu = "OpenCommonMessageMenuEvent";
        public const string CloseCommonMessageMenu = "CloseCommonMessageMenuEvent";
    }
}
