namespace Evletia.SerialComm.IO
{
	using System;

	/// <summary>
	/// The exception that is thrown when a command fails to communicate in the specified 
	/// <see cref="SerialIO.CommandTimeout"/> Period.
	/// </summary>
	public class CommandTimeoutException : Exception 
	{
		private string command;
		/// <summary>
		/// Held in milliseconds, the same unit as SerialIO.CommandTimeout.
		/// </summary>
		private int timeoutLength;
		private string dataReceived;


		/// <summary>
		/// Initialises an instance of the <see cref="CommandTimeoutException"/> class with the 
		/// specified timeout command, timeout length and dataReceived received
		/// </summary>
		/// <param name="command">The command issued</param>
		/// <param name="timeoutLength">The timeout length of the command</param>
		/// <param name="dataReceived">The data received before the timeout occurred</param>
		public CommandTimeoutException(string command, int timeoutLength, string dataReceived)
		{
			this.command = command;
			this.timeoutLength = timeoutLength;
			// This is whatever was gathered before the deadline and may be null if nothing arrived
			// at all.
			this.dataReceived = dataReceived;
		}


		/// <summary>
		/// Gets the command issued.
		/// </summary>
		public string Command 
		{ 
			get { return command; } 
		}


		/// <summary>
		/// Gets the timeout length of the command in milliseconds.
		/// </summary>
		public int TimeoutLength 
		{ 
			get { return timeoutLength; } 
		}


		/// <summary>
		/// Gets the data that was received from the command timeout call.
		/// </summary>
		public string DataRecieved 
		{ 
			get { return dataReceived; }
		}		
	}
}
