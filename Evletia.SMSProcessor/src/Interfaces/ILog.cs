namespace Evletia.SMSProcessor.Interfaces
{
	/// <summary>
	/// A logger for a message processor.
	/// </summary>
	public interface ILog
	{
		/// <summary>
		/// Logs what is being done.
		/// </summary>
		void Info(string message);

		/// <summary>
		/// Logs what went wrong.
		/// </summary>
		void Error(string message);
	}
}
