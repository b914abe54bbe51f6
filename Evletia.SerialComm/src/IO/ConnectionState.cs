namespace Evletia.SerialComm.IO
{
    /// <summary>
    /// Specifies the state of the connection.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// The connection process started.
        /// </summary>
        Connecting,

        /// <summary>
        /// The connection successful.
        /// </summary>
        Connected,

        /// <summary>
        /// The disconnection process started.
        /// </summary>
        Disconnecting,

        /// <summary>
        /// The disconnection process completed successfully.
        /// </summary>
        Disconnected
    };
}
