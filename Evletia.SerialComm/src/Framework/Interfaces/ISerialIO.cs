using Evletia.SerialComm.IO;

namespace Evletia.SerialComm.Framework.Interfaces
{
    /// <summary>
    /// Raised with no arguments for OnOpen and OnClose.
    /// </summary>
    public delegate void ConnectionHandler();

    public delegate void ReceivedCmdResponseHandler(object sender, CommandResponseEventArgs e);

    public delegate void ReceivedDataHandler(object sender, ReceivedDataEventArgs e);

    /// <summary>
    /// Specifies members that provides methods/properties and events suitable
    /// for transferring data to and from a serial communication port.
    /// </summary>
    public interface ISerialIO
    {
        /// <summary>
        /// Occurs when serial port's DataRecieved event fires. Data will be located
        /// within the parameter "ReceivedDataEventArgs e".
        /// </summary>
        event ReceivedDataHandler OnReceive;

        /// <summary>
        /// Fires if response from modem is receiveid. 
        /// </summary>
        event ReceivedCmdResponseHandler OnCommandResponse;
                
        /// <summary>
        /// Occurs when the connection has successfully been opened.
        /// </summary>
        event ConnectionHandler OnOpen;

        /// <summary>
        /// Occurs when connection has been closed.
        /// </summary>
        event ConnectionHandler OnClose;

        /// <summary>
        /// Gets or sets the time to wait for a response to a command after sending it.
        /// </summary>
        int CommandTimeout { get; set; }

        /// <summary>
        /// The string the serial port should look for to terminate a read operation.
        /// </summary>
        string[] DefaultEndTokens { get; set; }

        /// <summary>
        /// The time (in ms) to pause between commands.
        /// </summary>
        int CommandPauseInterval { get; set; }

        /// <summary>
        /// Gets the connection state.
        /// </summary>
        ConnectionState ConnectionState { get; }

        /// <summary>
        /// Determines if the connection is open or closed.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
		/// Gets the speed of the connection.
		/// </summary>
		uint BaudRate {get;}
		
		/// <summary>
		/// Gets the name of the device connected to (read-only).
		/// </summary>
		string COMPort {get;}

        /// <summary>
        /// Closes an open connection.
        /// </summary>
        void Close();

        /// <summary>
        /// Opens a communication port (Connects to device).
        /// </summary>
        void Open();

        /// <summary>
        /// Does not use BlockingRead nor require modem response.
        /// </summary>
        /// <param name="data">Command to send to the external device.</param>
        void AsyncSend(string data);

        /// <summary>
        /// Issues commands from the defaultEndTokens and defaultTimeout properties.
        /// This function sets <SerialComm>SendCommandCompleted</SerialComm>
        /// only if a modem response is expected from sent command.
        /// </summary>
        /// <param name="data">Data to send to the modem.</param>
        string SendCommand(string data);

        /// <summary>
        /// Writes information to the comm port.
        /// </summary>
        /// <param name="data">Data to send to the modem.</param>
        /// <param name="endTokens">Tokens for terminating response on receive</param>
        /// <param name="commandTimeout">The time to wait for a response to a command
        /// after sending it. -1 indicates that an infinite time-out interval is used.
        /// For very large messages, it may be a valuable help to set this to -1
        /// or a long time out to wait for data on slower modems.</param>
        /// <returns>Response from SendCommand operation or null</returns>
        string SendCommand(string data, string[] endTokens, int commandTimeout);

        /// <summary>
        /// Turns on logging and specfies the log file to log in to.
        /// </summary>
        /// <param name="filename">File to use for logging</param>
        /// <param name="logFileMode">Specifies how to open the file</param>
        void EnableLogging(string filename, LogFileMode logFileMode);

        /// <summary>
        /// Checks if logging is enabled.
        /// </summary>
        /// <returns></returns>
        bool IsLogging();

        /// <summary>
        /// Turns off logging.
        /// </summary>
        void DisableLogging();
    }
}
