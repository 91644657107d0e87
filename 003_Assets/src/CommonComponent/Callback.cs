namespace CommonComponent
{
    // Listener signatures for EventManager and EventBus.
    public delegate void Callback();
    /// <summary>
    /// Up to three arguments; EventBus uses the one-argument form with the event object.
    /// </summary>
    public delegate void Callback<T>(T arg1);
    public delegate void Callback<T, U>(T arg1, U arg2);
    public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);
}
