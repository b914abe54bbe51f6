namespace Evletia.SerialComm.IO
{
	using System;

	/// <summary>
	/// Event Argument Class for <see cref="OnReceive"/> event. 
	/// </summary>
	public class ReceivedDataEventArgs : EventArgs
	{
		private string receivedData;

		/// <summary>
		/// Initialises a new instance of the <see cref="ReceivedDataEventArgs"/> class.
		/// </summary>
		/// <param name="receivedData">The data that was recieved on the corresponding event</param>
		public ReceivedDataEventArgs(string receivedData)
		{
			// Holds one read's worth of decoded text, so a single device reply can be split across
			// several events.
			this.receivedData = receivedData;
		}

		/// <summary>
		/// Gets the data for the received event.
		/// </summary>
		public string ReceivedData 
		{ 
			get { return receivedData; } 
		}
	}
}
