using Evletia.SerialComm.Framework.SMS;

namespace Evletia.SMSProcessor.Interfaces
{
	/// <summary>
	/// A plug-in that answers the incoming SMS that begin with its message code.
	/// </summary>
	public interface IMessageProcessor
	{
		/// <summary>
		/// Gets who wrote the processor.
		/// </summary>
		string Author { get; }

		/// <summary>
		/// Gets the processor's version.
		/// </summary>
		string Version { get; }

		/// <summary>
		/// Gets the text an SMS begins with to be handed to this processor.
		/// </summary>
		string MessageCode { get; }

		/// <summary>
		/// Gets how a message for this processor is written.
		/// </summary>
		string MessageCodeSyntax { get; }

		/// <summary>
		/// Hands the processor the program's helper data; called once, before any message.
		/// </summary>
		void SetHelperData(ProcessorHelperData processorHelperData);

		/// <summary>
		/// Handles an incoming SMS that begins with <see cref="MessageCode"/>.
		/// </summary>
		void ProcessMessageCode(SMSMessage smsMessage);
	}
}
