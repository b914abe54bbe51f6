namespace Evletia.SerialComm.IO
{
	using System;

	/// <summary>
	/// The exception that is thrown in the event of a command failing.
	/// </summary>
	public class CommandFailedException : Exception
	{
		private String command;
		/// <summary>
		/// Stays null when the single-argument constructor is used, so callers of Response must
		/// allow for null.
		/// </summary>
		private string response = null;

		/// <summary>
		/// Initialises a new instance of the <see cref="CommandFailedException"/> class with the specified command flag.
		/// </summary>
		/// <param name="command">The command string that failed</param>
		public CommandFailedException(string command) 
		{
			// No message is passed to the base Exception, so Message holds the framework's default
			// text rather than the command.
			this.command = command;
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="CommandFailedException"/> class with the specified command flag and response.
		/// </summary>
		/// <param name="command">The command string that failed</param>
		/// <param name="response">The issued response to the failed command</param>
		public CommandFailedException(string command, string response)
		{
			this.command = command;
			this.response = response;
		}

		/// <summary>
		/// Gets a string representation of the command that failed.
		/// </summary>
		public string Command 
		{
			get { return command; } 
		}

		/// <summary>
		/// Gets the response to the failed command.
		/// </summary>
		public string Response 
		{ 
			get { return response; } 
		}
	}
}
