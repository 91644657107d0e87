namespace CommonComponent
{
    /// <summary> Where to connect: a server region (or a local server at an address and port). </summary>
    public class ConnectOptions
    {
        /// <summary>
        /// serverAddress and port are for a local server; a region connection goes by serverId.
        /// </summary>
        public ServerId serverId;
        public string serverAddress;
        public int port;
        /// <summary> The app version to connect with (null: the app's own). </summary>
        public string connectVersion = null;
        /// <summary> Connect to the region with the most players instead of the given one. </summary>
        public bool connectToTheMostPopularServer;

        /// <summary>
        /// This short form connects to the given region, not the most popular one.
        /// </summary>
        public ConnectOptions(ServerId serverId, string serverAddress, int port)
            : this(serverId, serverAddress, port, false)
        {
        }

        public ConnectOptions(ServerId serverId, string serverAddress, int port, bool connectToTheMostPopularServer)
        {
            this.serverId = serverId;
            this.serverAddress = serverAddress;
            this.port = port;
            this.connectToTheMostPopularServer = connectToTheMostPopularServer;
        }
    }
}
