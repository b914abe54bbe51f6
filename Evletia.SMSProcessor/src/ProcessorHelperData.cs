using System;
using System.Collections.Specialized;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SMSProcessor.Interfaces;

namespace Evletia.SMSProcessor
{
	/// <summary>
	/// What the program hands each message processor: the master password check, the program's
	/// settings, the phone and loggers.
	/// </summary>
	public class ProcessorHelperData
	{
		private string masterPassword;
		private NameValueCollection settings;
		private IMobilePhoneAPI phone;

		/// <summary>
		/// Initialises a new instance of the <see cref="ProcessorHelperData"/> class.
		/// </summary>
		/// <param name="masterPassword">The password an SMS must hold to be answered</param>
		/// <param name="settings">The program's settings</param>
		/// <param name="phone">The phone the messages come from</param>
		public ProcessorHelperData(string masterPassword, NameValueCollection settings, IMobilePhoneAPI phone)
		{
			this.masterPassword = masterPassword;
			this.settings = settings;
			this.phone = phone;
		}

		/// <summary>
		/// Gets the phone the messages come from.
		/// </summary>
		public IMobilePhoneAPI IMobilePhoneAPI
		{
			get { return phone; }
		}

		/// <summary>
		/// Gets the SMTP server that mail is sent through, the setting SmtpServer.
		/// </summary>
		public string SmtpServer
		{
			get { return GetSetting("SmtpServer"); }
		}

		/// <summary>
		/// Determines whether the given password is the master password.
		/// </summary>
		public bool IsMasterPasswordMatch(string password)
		{
			return masterPassword != null && masterPassword == password;
		}

		/// <summary>
		/// Gets a setting of the program, or null when it has none of that name.
		/// </summary>
		public string GetSetting(string name)
		{
			return settings[name];
		}

		/// <summary>
		/// Gets a logger for the given type.
		/// </summary>
		public ILog GetLogger(Type type)
		{
			return new ConsoleLog(type);
		}
	}
}
