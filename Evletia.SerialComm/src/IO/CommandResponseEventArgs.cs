namespace Evletia.SerialComm.IO
{
	using System;

	/// <summary>
	/// Event Argument Class for <see cref="OnCommandResponse"/> event. 
	/// </summary>
	public class CommandResponseEventArgs : EventArgs
	{
		private string response;
		private string command;


		/// <summary>
		/// Initialises a new instance of <see cref="CommandResponseEventArgs"/> class.
		/// </summary>
		/// <param name="command">The data in the command request</param>
		/// <param name="data">The response for the command request</param>
		public CommandResponseEventArgs(string command, string data)
		{
			this.command = command;
			// This can be null when the command finished with no text before the end token,
			// because SendCommand builds its response by appending to null.
			this.response = data;
		}


		/// <summary>
		/// Gets the command request data for the received command response.
		/// </summary>
		public string Command 
		{ 
			get { return command; } 
		}


		/// <summary>
		/// Gets the received command response data.
		/// </summary>
		public string Response 
		{ 
			get { return response; } 
		}
	}
}
