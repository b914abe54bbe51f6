namespace Evletia.SerialComm.IO
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Threading;
	using System.Text.RegularExpressions;
	using Evletia.SerialComm.Framework.Interfaces;


	/// <summary>
	/// Serial Input/Output class. This class represents the gateway between this framework and serial communication. 
	/// It allows for issuing commands and receiveing datastreams through the COM object. Most likely this class 
	/// would be used through <see cref="SerialIOService"/> class, which using the service locator patter to 
	/// cache serial input/output portals.
	/// </summary>
	public class SerialIO : Component, ISerialIO
	{
		#region Serial IO Event Handlers

		private Evletia.SerialComm.Framework.Interfaces.ReceivedDataHandler receivedDataHandlers;

		/// <summary>
		/// Event that occurs when data is received on the serial line.
		/// </summary>
		public event Evletia.SerialComm.Framework.Interfaces.ReceivedDataHandler OnReceive 
		{
			// Synchronized locks on the instance, the same lock used by SendCommand, Close and
			// AsyncSend, so changing handlers waits until a running command finishes.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			add
			{
				receivedDataHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			remove
			{
				receivedDataHandlers -= value;
			}
		} 


		private Evletia.SerialComm.Framework.Interfaces.ReceivedCmdResponseHandler commandResponseHandlers;

		/// <summary>
		/// Occurs in hte event of a response to a command request on the serial line.
		/// </summary>
		public event Evletia.SerialComm.Framework.Interfaces.ReceivedCmdResponseHandler OnCommandResponse
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			add
			{
				commandResponseHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			remove
			{
				commandResponseHandlers -= value;
			}
		}


		private Evletia.SerialComm.Framework.Interfaces.ConnectionHandler openHandlers;

		/// <summary>
		/// Occurs when connecting to the serial port.
		/// </summary>
		public event Evletia.SerialComm.Framework.Interfaces.ConnectionHandler OnOpen
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			add
			{
				openHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			remove
			{
				openHandlers -= value;
			}
		}


		private Evletia.SerialComm.Framework.Interfaces.ConnectionHandler closeHandlers;

		/// <summary>
		/// Occurs when disconnecting from the serial port.
		/// </summary>
		public event Evletia.SerialComm.Framework.Interfaces.ConnectionHandler OnClose
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			add
			{
				closeHandlers += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] // Always lock critical sections
			remove
			{
				closeHandlers -= value;
			}
		}

		#endregion

		private byte[] rcvBuffer;
		private AsyncCallback receiveCallback;
		private AsyncCallback sendCallback;
		private System.Threading.ManualResetEvent dataReceivedEvent;
		private System.Threading.ManualResetEvent dataSentEvent;
		/// <summary>
		/// Each SerialIO has its own stream, so one instance a port.
		/// </summary>
		private SerialStream serialStream;

		// Note: CommandIntervalTime Can Potentially Be An Issue With SerialIO Being A Service And
		// Having More Than One Reference To It
		private DateTime commandIntervalTime = DateTime.Now;
		private uint baudRate = 115200;
		private string comPort = null;
		/// <summary>
		/// Only commandInterval is given a value here; commandTimeout is set to 10000 in
		/// Initialise.
		/// </summary>
		private int commandTimeout, commandInterval = 0;
		private string[] endTokens;
		/// <summary>
		/// The text read since SendCommand last took it, guarded by receivedDataLock.
		/// </summary>
		private string lastReceivedData = "";
		private object receivedDataLock = new object();
		private ConnectionState connectionState = ConnectionState.Disconnected;

		enum LoggingType { Send, Receive, Error }
		private bool loggingEnabled;
		private StreamWriter logFile;

		/// <summary>
		/// Initialises a new instance of the <see cref="SerialIO"/> class.
		/// </summary>
		/// <param name="comPort">The COM port connection to the executing computer</param>
		/// <param name="baudRate">The Baud Rate to communicate at through the COM port</param>
		public SerialIO(string comPort, uint baudRate) 
		{
			Initialise(comPort, baudRate);
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="SerialIO"/> class with a baud rate of 115200.
		/// </summary>
		/// <param name="comPort">The COM port connection to the executing computer</param>
		public SerialIO(string comPort) 
		{
			Initialise(comPort, this.baudRate);
		}


		/// <summary>
		/// Gets or sets the allowable command timeout in milliseconds for all subsequent 
		/// command in request-response operations.
		/// </summary>
		/// <remarks>
		/// If a command request does not receive a response or data in this amount of time, a 
		/// <see cref="CommandTimeoutException"/> will occur.
		/// </remarks>
		public int CommandTimeout
		{
			get { return commandTimeout; }
			set { commandTimeout = value; }
		}


		/// <summary>
		/// Gets or sets the token strings that represent the end of a request-response operation.
		/// </summary>
		/// <remarks>
		/// This won't be applied to the command until <see cref="SendCommand(string, string[], int)"/> 
		/// is called on this instance.
		/// </remarks>
		public string[] DefaultEndTokens
		{
			get { return endTokens; }
			set { endTokens = value; }
		}
		

		/// <summary>
		/// Gets or sets the milliseconds of pause between commands issued through the <see cref="AsyncSend(string)"/>.
		/// </summary>
		public int CommandPauseInterval
		{
			get { return commandInterval; }
			set 
			{
				if(value >= 0)
				{
					commandInterval = value;
				}
			}
		}


		/// <summary>
		/// Gets the status of the connection for this <see cref="SerialIO"/> instance.
		/// </summary>
		public ConnectionState ConnectionState 
		{
			get { return connectionState; }
		}


		/// <summary>
		/// Gets a value indicating whether this instance is connected to a COM port.
		/// </summary>
		public bool IsConnected 
		{
			get 
			{ 
				return !serialStream.Closed; 
			}
		}


		/// <summary>
		/// Gets the Baud Rate set for communication this instance.
		/// </summary>
		public uint BaudRate
		{
			get { return this.baudRate; }
		}

		/// <summary>
		/// Gets the COM port that this instance is bound to.
		/// </summary>
		public string COMPort
		{
			get { return comPort; }
		}


		/// <summary>
		/// Close the open connection to the serial port.
		/// </summary>
		public void Close() 
		{
			lock (this)
			{
				// The stream is closed and OnClose raised only while connected, while the state
				// becomes Disconnected in every case.
				if (IsConnected)
				{
					serialStream.Close();

					if(closeHandlers != null)
					{
						foreach(Evletia.SerialComm.Framework.Interfaces.ConnectionHandler handler in closeHandlers.GetInvocationList()) 
						{
							// Handlers run on pool threads, so Close returns before they finish
							// and any exceptions they throw are not seen here.
							handler.BeginInvoke(null, null);
						}
					}
				}

				connectionState = ConnectionState.Disconnected;
			}
		}

		/// <summary>
		/// Opens a connection to the COM port.
		/// </summary>
		public void Open() 
		{
			// Only a Disconnected instance opens, so calling Open twice does not reopen the port.
			if(ConnectionState != ConnectionState.Disconnected)
				return;

			// A failure inside throws SerialConnectionException, and then OnOpen handlers are not
			// raised.
			OpenCOMPort(comPort, baudRate);

			if(openHandlers != null)
			{
				foreach(Evletia.SerialComm.Framework.Interfaces.ConnectionHandler handler in openHandlers.GetInvocationList()) 
				{
					handler.BeginInvoke(null, null);
				}
			}
		}


		/// <summary>
		/// Disposes of this <see cref="SerialIO"/> instance.
		/// </summary>
		public new void Dispose()
		{
			this.Close();
			base.Dispose();
		}


		/// <summary>
		/// Sends a command string asynchronously to the connected device and immediately returns from the method.
		/// </summary>
		/// <remarks>
		/// This method does not provide any response information. To periodically poll for response information, 
		/// use <see cref="OnReceive"/> Event or <see cref="OnCommandResponse"/> Event.
		/// </remarks>
		/// <param name="data">The command string to issue to the COM port</param>
		public void AsyncSend(string data) 
		{
			lock (this)
			{
				if (this.commandInterval > 0)
				{
					// Waits out what is left of the interval since the last send; for example with
					// a 500 ms interval and 200 ms gone, it sleeps about 300 ms.
					long timeSpan = commandIntervalTime.AddMilliseconds(this.commandInterval).Subtract(DateTime.Now).Ticks;

					if (timeSpan > 0)
					{
						Thread.Sleep(new TimeSpan(timeSpan));
					}
				}

				Send(data);

				// The time is taken after Send returns, so the pause counts from when the last
				// write finished, not when it began.
				this.commandIntervalTime = DateTime.Now;
			}
		}


		/// <summary>
		/// Sends a command string represented by the <see cref="string"/> type to a command port. 
		/// This call is blocked until the <see cref="CommandTimeout"/>, to wait on a response.
		/// </summary>
		/// <remarks>
		/// This method uses value of the <see cref="DefaultEndTokens"/>. If no relevant or empty data is to be returned 
		/// from the COM port. This method can be called.
		/// If no value has been assigned to <see cref="DefaultEndTokens"/> the default will be {OK, ERROR, NO CARRIER}.
		/// If this command responds with an error or no carrier, a <see cref="CommandFailedException"/> will be thrown.
		/// If no request is made in the <see cref="CommandTimeout"/> a <see cref="CommandTimeoutException"/> will be thrown.
		/// </remarks>
		/// <param name="data">The command data string</param>
		/// <returns>The response to the command request</returns>
		public string SendCommand(string data)
		{			
			// Uses the settings at the moment of the call, so changing DefaultEndTokens or
			// CommandTimeout later only affects commands sent after that.
			return SendCommand(data, this.DefaultEndTokens, this.CommandTimeout);
		}


		/// <summary>
		/// Sends a command string represented by the <see cref="string"/> type to a command port. 
		/// This call is blocked until the <see cref="CommandTimeout"/>, to wait on a response.
		/// </summary>
		/// <remarks>
		/// This method is given the EndTokens that is appropriate for the request.
		/// If this command responds with an error or no carrier, a <see cref="CommandFailedException"/> will be thrown.
		/// If no request is made in the <see cref="CommandTimeout"/> a <see cref="CommandTimeoutException"/> will be thrown.
		/// </remarks>
		/// <param name="data">The command data string</param>
		/// <param name="endTokens">The end tokens that should complete the request.</param>
		/// <param name="commandTimeout">The allowable timeout to issue the command</param>
		/// <returns>The response to the command request</returns>
		public string SendCommand(string data, string[] endTokens, int commandTimeout)
		{	
			bool commandComplete = false;
			string strReceivedData = "";
			string strCommandResponse = null;

			lock(this)
			{
				// Just Before We Send The Data, We Reset The Event Handles And Drop Earlier Text,
				// So A Reply That Comes Back Before The Wait Below Is Still Seen
				dataSentEvent.Reset();
				dataReceivedEvent.Reset();
				lock(receivedDataLock)
				{
					lastReceivedData = "";
				}

				// Send Data
				this.Send(data);

				// Block Current Thread Until Data Is Sent To Serial Port
				if(dataSentEvent.WaitOne(commandTimeout, false) == false)
				{
					// This plain Exception is raised with the instance lock still held by the lock
					// block and is released as the exception leaves it.
					throw new Exception("Send: Sending Data Timed Out");
				}

				// Wait Until Command Timeout Has Passed
				DateTime commandTimeoutTime = DateTime.Now;
				// The deadline is fixed once, so a reply that arrives in many pieces still has to
				// finish within the single commandTimeout.
				commandTimeoutTime = commandTimeoutTime.AddMilliseconds(commandTimeout);

				while(commandComplete == false) 
				{
					// Recomputed each pass so every wait uses only the time left, and the loop
					// stops once the deadline passes.
					int millisecondSpan = (int)commandTimeoutTime.Subtract(DateTime.Now).TotalMilliseconds;

					if(millisecondSpan <= 0)
						break;
					
					bool commandReady = dataReceivedEvent.WaitOne(millisecondSpan, false);

					if(commandReady == true) 
					{
						lock(receivedDataLock)
						{
							// Takes and clears the shared text in one step so one chunk isn't
							// processed twice.
							strReceivedData = lastReceivedData;
							lastReceivedData = "";
						}

						// Appending to null gives the text itself.
						strCommandResponse += strReceivedData;

						// We Scan The Whole Response For Any End Tokens, So A Token Split Across
						// Reads Is Found
						int i = ScanForEndTokens(strCommandResponse, endTokens);

						if(i >= 0) // If An End Token Is Found, The Command Is Complete
						{
							// i is the index just past the token, so the token is kept in the
							// response and anything after it is dropped.
							strCommandResponse = strCommandResponse.Substring(0, i);
							commandComplete = true;
						}
					}
					else
					{
						// Unreachable in practice, since a failed wait only happens once the
						// deadline is reached and the loop then exits.
						dataReceivedEvent.Reset();
					}

					// Gives up the rest of the time slice so the read callback thread can run
					// between polls.
					System.Threading.Thread.Sleep(0);
				}

				if(commandComplete == false)
				{
					// Raised when the deadline passes with no end token found, and carries any
					// partial text gathered so far.
					throw new CommandTimeoutException(data, commandTimeout, strCommandResponse);
				}

				if(commandResponseHandlers != null) 
				{
					foreach(ReceivedCmdResponseHandler handler in commandResponseHandlers.GetInvocationList()) 
					{  
						// The response is sent to handlers on pool threads and is returned even
						// when it ends in ERROR or NO CARRIER; no CommandFailedException is thrown
						// here.
						handler.BeginInvoke(this, new CommandResponseEventArgs(data, strCommandResponse), null, null);
					}
				}

				return strCommandResponse;
			}
		}


		/// <summary>
		/// Opens a communication log file that allows for inbound and outbound messages to be sent 
		/// through this instance.
		/// </summary>
		/// <param name="filename">The file name that is used to create a log file on this file system. 
		/// If it exists, it will be overwritten</param>
		/// <param name="logFileMode">Indicates that whether the file should be appended or overwritten</param>
		public void EnableLogging(string filename, LogFileMode logFileMode)
		{
			if (loggingEnabled)
			{
				DisableLogging();
			}

			loggingEnabled = true;
			// Append keeps an existing file; any other mode overwrites it.
			logFile = new StreamWriter(filename, logFileMode == LogFileMode.Append);
		}


		/// <summary>
		/// Determines whether a communication log file is being actively kept on this instance.
		/// </summary>
		/// <returns>True if <see cref="EnableLogging(string, LogFileMode)"/> has been called</returns>
		public bool IsLogging()
		{
			return loggingEnabled;
		}

		/// <summary>
		/// Stop logging using th current log file, if one exists.
		/// </summary>
		public void DisableLogging()
		{
			if (loggingEnabled)
			{
				loggingEnabled = false;
				// Flush before Close so buffered lines reach the file.
				logFile.Flush();
				logFile.Close();			
			}
		}


		/// <summary>
		/// Initialises non construction based operations of this <see cref="SerialIO"/> instance. This method 
		/// sets up the eventing to watch for serial communication and establishes delegates.
		/// </summary>
		/// <param name="comPort">The COM port connection to the executing computer</param>
		/// <param name="baudRate">The Baud Rate to communicate at through the COM port</param>
		private void Initialise(string comPort, uint baudRate) 
		{
			// Check Arguments To Initialisation
			if(comPort == null)
			{
				throw new ArgumentNullException("comPort");
			}

			// On a new instance the state is still Disconnected, so this check never stops setting
			// up here.
			if(ConnectionState != ConnectionState.Disconnected)
				return;

			this.comPort = comPort;
			this.baudRate = baudRate;

			// Create Asynchronous Send and Receive Callbacks
			sendCallback = new AsyncCallback(SendCallback);
			receiveCallback = new AsyncCallback(ReceiveCallback);

			// Setup The Synchronisation Events For The Connection
			dataReceivedEvent = new ManualResetEvent(false);
			dataSentEvent = new ManualResetEvent(false);

			// Make A New Serial Stream
			serialStream = new SerialStream();

			// Setup Communication Byte Buffer
			this.rcvBuffer = new Byte[short.MaxValue];

			// Generate Default End Tokens
			this.DefaultEndTokens = new string[] {"OK\r\n", "ERROR\r\n", "NO CARRIER\r\n"};

			// Generate Default Timeout
			this.commandTimeout = 10000;

			// Set Interal State Flag
			connectionState = ConnectionState.Disconnected;
		}

		/// <summary>
		/// Opens and establishes a connection to the COM port specified through the constructor.
		/// </summary>
		/// <param name="comPort">The COM port connection to the executing computer</param>
		/// <param name="baudRate">The Baud Rate to communicate at through the COM port</param>
		private void OpenCOMPort(string comPort, uint baudRate) 
		{
			// Check Argument To OpenCOMPort
			if(comPort == null)
			{
				throw new ArgumentNullException("comPort");
			}

			// Try To Establish Connection
			try 
			{
				lock (this)
				{
					connectionState = ConnectionState.Connecting;
					serialStream.Open(comPort);
					serialStream.SetPortSettings(baudRate);
					// The meaning of these values depends on SerialStream, so any change needs
					// checking against that class.
					serialStream.SetTimeouts(20, 0, 0, 0, 0);
					connectionState = ConnectionState.Connected;
				}

				// Start Asynchronous Read
				serialStream.BeginRead(rcvBuffer, 0, rcvBuffer.Length, receiveCallback, serialStream);
			}
			catch(Exception ex) 
			{
				// ReportConnectionError rethrows as SerialConnectionException, so a failed open
				// reaches the caller instead of being swallowed here.
				this.ReportConnectionError(ex.Message);
			}
		}


		/// <summary>
		/// Sends a command immediately to the connected serial port. This method is Asynchronous, therefore 
		/// returns data to message responses can be asynchronously received. This method return when the very first 
		/// byte of the data was sent.
		/// </summary>
		/// <param name="data">The command string to issue to the serial port</param>
		private void Send(string data) 
		{
			try 
			{
				// Convert String Data To Byte Data
				Byte[] serialSendBuffer = new Byte[data.Length];

				for(int i = 0; i < data.Length; i++) 
				{
					// Each char becomes one byte, and Convert.ToByte throws OverflowException for
					// any character above 255, which ends up reported as a connection error.
					serialSendBuffer[i] = Convert.ToByte(data[i]);
				}

				// Start Asynchronous Write
				IAsyncResult result = serialStream.BeginWrite(serialSendBuffer, 0, serialSendBuffer.Length, sendCallback, serialStream);
				
				// Block This Thread, Until End Write Has Been Called
				serialStream.EndWrite(result);

				// Signal Data Has Been Sent
				dataSentEvent.Set();

				// Check Whether Data Should Be Logged
				LogDataSnd(data);
			}
			catch(Exception ex)
			{
				this.ReportConnectionError(ex.Message);
			}
		}


		/// <summary>
		/// Occurs when the call to <see cref="Send(string)"/> has completed successfully.
		/// </summary>
		/// <param name="ar">The asynchronous result from the connection</param>
		private void SendCallback(IAsyncResult ar) 
		{
			// Nothing to start: the read chain started at open keeps reading.
		}


		/// <summary>
		/// A receiving callback that occurs when data has been received asynchronously on the connected serial port.
		/// </summary>
		/// <param name="ar">The asynchronous result from the connection</param>
		private void ReceiveCallback(IAsyncResult ar) 
		{
			try 
			{
				// End The Asynchronous Read
				SerialStream serialStream = (SerialStream) ar.AsyncState;
				int numBytesRead = serialStream.EndRead(ar);

				// If Any Bytes Were Read, Signal The Waiting Send Function And Fire Event
				if(numBytesRead > 0) 
				{
					// Get String Represenation Of Send Buffer
					string temporarilyCachedData = System.Text.Encoding.UTF8.GetString(rcvBuffer, 0 , numBytesRead);

					// If Data Was Not Empty, Then Relay It
					if(temporarilyCachedData != "" && receivedDataHandlers != null)
					{
						// Fire OnReceive Event
						foreach(ReceivedDataHandler handler in receivedDataHandlers.GetInvocationList()) 
						{  
							handler.BeginInvoke(this, new ReceivedDataEventArgs(temporarilyCachedData), null, null);
						}
					}

					// Tell Send Function To Stop Waiting
					lock(receivedDataLock)
					{
						// Adds to the text, so a chunk SendCommand hasn't taken yet is kept.
						this.lastReceivedData += temporarilyCachedData;
					}

					dataReceivedEvent.Set();

					// Check Whether Data Should Be Logged
					LogDataRcv(temporarilyCachedData);
					
					// Rest For A Bit
					System.Threading.Thread.Sleep(0);

					// Restart The Read Operation
					serialStream.BeginRead(rcvBuffer, 0, rcvBuffer.Length, receiveCallback, serialStream);
				}
				else
				{
					// A read of zero bytes counts as the port closing.
					this.Close();
				}
			}
			catch(ObjectDisposedException)
			{
				// Nothing To Do If Connection Is Disposed
			}
		}

		/// <summary>
		/// Scans an input string for specified tokens. A token represents the sign of the end of a response.
		/// </summary>
		/// <param name="inputString">The data received from the serial port</param>
		/// <param name="endTokens">The end tokens that should complete the request.</param>
		/// <returns>The index position in the inputString of the first found token. Returns -1 if no token was discovered</returns>
		private int ScanForEndTokens(string inputString, string[] endTokens) 
		{
			// The regex is rebuilt on every scan, and an empty token array makes the pattern
			// building throw.
			string strPattern = GenerateEndTokenPattern(endTokens);

			// Execute Regular Expression Query
			Regex r = new Regex(strPattern);
			Match m = r.Match(inputString);

			if(m.Success) 
			{
				// Index plus match length points just past the end token, so the caller's
				// Substring keeps the token.
				return m.Index + m.Result("$0").Length;
			}
			else 
			{
				return -1;
			}
		}


		/// <summary>
		/// Generates a Regex search pattern for issuing of a regex search.
		/// </summary>
		/// <param name="endTokens">The list of tokens to build into the regex search pattern</param>
		/// <returns>A regex search query schema</returns>
		private string GenerateEndTokenPattern(string[] endTokens) 
		{
			string endTokenPattern = "";

			// Generate End Token Pattern
			foreach(string endToken in endTokens) 
			{
				endTokenPattern += Regex.Escape(endToken) + "|";
			}
			
			// Remove Last '|' Charactar
			endTokenPattern = endTokenPattern.Remove(endTokenPattern.Length - 1, 1);
			endTokenPattern = "(" + endTokenPattern + ")";
			
			return endTokenPattern;
		}


		/// <summary>
		/// Logs outbound message to the forming log file.
		/// </summary>
		/// <param name="data">The log data string</param>
		private void LogDataSnd(string data)
		{
			LogData(data, LoggingType.Send);
		}


		/// <summary>
		/// Logs inbound message to the forming log file.
		/// </summary>
		/// <param name="data">The log data string</param>
		private void LogDataRcv(string data)
		{
			LogData(data, LoggingType.Receive);
		}
		

		/// <summary>
		/// Logs a connection error to the forming log file.
		/// </summary>
		/// <param name="data">The log data string</param>
		private void LogDataErr(string data)
		{
			LogData(data, LoggingType.Error);
		}
		
		
		/// <summary>
		/// Logs data to the forming log, if the log exists.
		/// </summary>
		/// <param name="data">The data to log to the file</param>
		/// <param name="loggingType">The type of the logging to indicate to the file, if and what follows the time stamp identifier</param>
		private void LogData(string data, LoggingType loggingType)
		{
			if (loggingEnabled)
			{
				string mode;

				DateTime logDateTime = DateTime.Now; 
				string logTime = logDateTime.ToLongTimeString();

				if (loggingType == LoggingType.Error)
				{
					mode = "ERROR: ";
				}
				else
				{
					mode = (loggingType == LoggingType.Send) ? " --->" : " <---";
				}

				// The writer is not flushed here, so lines may not reach the file until
				// DisableLogging runs. Sends and receives log from different threads.
				lock (logFile)
				{
					logFile.WriteLine("[" + logTime + "]" + mode + data);
				}
			}
		}


		/// <summary>
		/// Reports a connection error to the underlying serial port, logs the error to the forming log file and closes 
		/// down the serial connection.
		/// </summary>
		/// <param name="message">The error message the underlying serial port is reporting</param>
		private void ReportConnectionError(string message)
		{
			LogDataErr(message);
			Close();
			// Always throws, so whoever calls this never carries on past the failure.
			throw new SerialConnectionException(comPort, baudRate, message);
		}
	}
}
