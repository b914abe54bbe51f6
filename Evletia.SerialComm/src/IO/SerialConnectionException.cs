namespace Evletia.SerialComm.IO
{
	using System;

	/// <summary>
	/// The exception that is thrown when there is a problem encountered connecting to a device.
	/// </summary>
	public class SerialConnectionException : Exception
	{
		private string comPort;
		private uint baudRate;


		/// <summary>
		/// Initialises a new instance of the <see cref="SerialConnectionException"/> class with the specified com port, 
		/// baud rate and exception message.
		/// </summary>
		/// <param name="comPort">The COM port that failed to connect</param>
		/// <param name="baudRate">The Baud Rate that failed to connect</param>
		/// <param name="message">The exception message</param>
		public SerialConnectionException(string comPort, uint baudRate, string message) : base(message)
		{
			this.comPort = comPort;
			this.baudRate = baudRate;
		}


		/// <summary>
		/// Gets the COM port that failed to connect.
		/// </summary>
		public string ComPort 
		{ 
			get { return comPort; } 
		}


		/// <summary>
		/// Gets the Baud Rate that failed to connect.
		/// </summary>
		public uint BaudRate 
		{ 
			get { return baudRate; } 
		}
	}
}
