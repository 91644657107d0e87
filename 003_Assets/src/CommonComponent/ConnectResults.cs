namespace CommonComponent
{
    /// <summary> The result of connecting to the network and the server region connected to. </summary>
    public class ConnectResults
    {
        /// <summary>
        /// Both fields are set once in the constructor and never change after.
        /// </summary>
        public readonly NetworkConnectionErrorCode connectResult;
        public readonly ServerId connectedServerId;

        public ConnectResults(NetworkConnectionErrorCode connectResult, ServerId connectedServerId)
        {
            this.connectResult = connectResult;
            this.connectedServerId = connectedServerId;
        }
    }
}
