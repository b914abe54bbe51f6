using System;
using Evletia.SMSProcessor.Interfaces;

namespace Evletia.SMSProcessor
{
	/// <summary>
	/// Writes log lines to the console, each with its level and the name of the type it is for.
	/// </summary>
	public class ConsoleLog : ILog
	{
		private Type type;

		/// <summary>
		/// Initialises a new instance of the <see cref="ConsoleLog"/> class.
		/// </summary>
		/// <param name="type">The type whose lines this logger writes</param>
		public ConsoleLog(Type type)
		{
			this.type = type;
		}

		/// <summary>
		/// See parent interface <see cref="ILog.Info"/>
		/// </summary>
		public void Info(string message)
		{
			Console.WriteLine("INFO  " + type.Name + ": " + message);
		}

		/// <summary>
		/// See parent interface <see cref="ILog.Error"/>
		/// </summary>
		public void Error(string message)
		{
			Console.WriteLine("ERROR " + type.Name + ": " + message);
		}
	}
}
