using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.Framework.SMS;
using Evletia.SMSProcessor.Interfaces;

namespace Evletia.SMSProcessor
{
	/// <summary>
	/// Loads the message processors from a folder and hands each incoming SMS to the processor
	/// whose message code it begins with.
	/// </summary>
	public class MessageProcessor
	{
		private ArrayList processors = new ArrayList();
		private ILog log;

		/// <summary>
		/// Loads every <see cref="IMessageProcessor"/> in the assemblies of processorsPath, hands
		/// each the helper data and turns on the phone's incoming SMS events.
		/// </summary>
		/// <param name="helperData">The data handed to every processor</param>
		/// <param name="processorsPath">The folder of the processor assemblies</param>
		public MessageProcessor(ProcessorHelperData helperData, string processorsPath)
		{
			log = helperData.GetLogger(this.GetType());
			foreach (string file in Directory.GetFiles(processorsPath, "*.dll"))
			{
				foreach (Type type in Assembly.LoadFrom(file).GetTypes())
				{
					if (type.IsClass && !type.IsAbstract && typeof(IMessageProcessor).IsAssignableFrom(type))
					{
						IMessageProcessor processor = (IMessageProcessor)Activator.CreateInstance(type);
						processor.SetHelperData(helperData);
						processors.Add(processor);
						log.Info("Loaded " + processor.MessageCodeSyntax + " (" + processor.Author + ", version " + processor.Version + ")");
					}
				}
			}

			ISMSModule sms = helperData.IMobilePhoneAPI.SMS;
			sms.OnIncomingSMS += new NewSMSHandler(OnIncomingSMS);
			sms.IncomingSMSEventsEnabled = true;
		}

		private void OnIncomingSMS(object sender, SMSMessage smsMessage)
		{
			foreach (IMessageProcessor processor in processors)
			{
				if (smsMessage.Message.StartsWith(processor.MessageCode))
				{
					// The event is raised on a pool thread, where an exception would go unseen.
					try
					{
						processor.ProcessMessageCode(smsMessage);
					}
					catch (Exception e)
					{
						log.Error(processor.MessageCode + " " + e.Message);
					}
				}
			}
		}
	}
}
