namespace Evletia.SerialComm.IO
{
	using System;
	using System.Collections;
	using Evletia.SerialComm.Framework.Interfaces;

	/// <summary>
	/// A Singleton Service Object for serial comminication. This class allows for caching 
	/// serial connections to COM port bindings that are being repeatedly used in an implementing project.
	/// </summary>
	public class SerialIOService
	{
		/// <summary>
		/// One cache for the whole process; access to the Hashtable is not synchronised.
		/// </summary>
		public static readonly SerialIOService Instance = new SerialIOService();
		private Hashtable serialIOCache;

		private SerialIOService()
		{
			this.serialIOCache = new Hashtable();
		}


		/// <summary>
		/// Gets a serial communications connection at the specified COM port.
		/// </summary>
		/// <param name="comPort">The target COM port to utilise a serial connection through</param>
		/// <returns>A serial communications connection bound to the specified COM port</returns>
		public ISerialIO GetSerialConnection(string comPort)
		{
			// Makes the key upper case so "com1" and "COM1" share one connection.
			comPort = comPort.ToUpper();
		
			if(!this.serialIOCache.Contains(comPort))
			{
				// The check and the add are separate steps, so two threads racing here can both
				// try to add, and the second Add throws on the duplicate key.
				this.serialIOCache.Add(comPort, new SerialIO(comPort));
			}

			return (ISerialIO)this.serialIOCache[comPort];
		}


		/// <summary>
		/// Gets a serial communications connection at the specified COM port and at a specified baud rate.
		/// </summary>
		/// <param name="comPort">The target COM port to utilise a serial connection through</param>
		/// <param name="baudRate">The Baud Rate to issue communications at through the COM port</param>
		/// <returns>A serial communications connection bound to the specified COM port with a custom baud rate</returns>
		public ISerialIO GetSerialConnection(string comPort, uint baudRate)
		{
			comPort = comPort.ToUpper();
		
			// If the port is already cached, the existing connection is returned and baudRate is
			// ignored.
			if(!this.serialIOCache.Contains(comPort))
			{
				this.serialIOCache.Add(comPort, new SerialIO(comPort, baudRate));
			}

			return (ISerialIO)this.serialIOCache[comPort];
		}
	}
}
