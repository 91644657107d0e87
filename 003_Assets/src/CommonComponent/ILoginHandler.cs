namespace CommonComponent
{
    /// <summary>
    /// Base of the platform sign-in wrappers used by the social manager: sign in, ask the signed-in player's id and name.
    /// The int results are the platform's result codes (1 is success).
    /// </summary>
    public abstract class ILoginHandler
    {
        /// <summary> Called when a sign-in ends, with whether it succeeded and a message. </summary>
        public delegate void LoginCallback(bool isSuccess, string message);

        public abstract bool IsInitialized();

        /// <summary>
        /// The callback is called when the sign-in ends, with its success flag and message.
        /// </summary>
        public abstract void Login(LoginCallback callback);

        /// <summary> Use the local (development) environment of the platform instead of the public one. </summary>
        public abstract void AsLocalEnvironment(bool isLocalEnvironment);

        public abstract void Shutdown();

        /// <summary>
        /// Returns the platform result code, where 1 is success; check it before using the out
        /// value.
        /// </summary>
        public abstract int GetLocalPlayerID(out string localPlayerID);

        public abstract int GetLocalPlayerName(out string localPlayerName);
    }
}
