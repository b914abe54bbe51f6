/*
 * Answers an SMS command asking for this machine's public IP address. After SetHelperData supplies
 * the helper data and logger, ProcessMessageCode checks the master password, fetches the address
 * from the URL held in the "MYIP_ipUrl" setting, and replies. The reply goes back by SMS to the
 * sender, or by email when the message carries a second word. SetHelperData must run first,
 * because both fields are null until it does.
 */
using System;
using System.Web.Mail;
using System.Text.RegularExpressions;
using Evletia.SMSProcessor;
using Evletia.SMSProcessor.Utility;
using Evletia.SMSProcessor.Interfaces;
using Evletia.SerialComm.Framework.SMS;
using System.IO.Ports;


namespace Evletia.MyIpProcessor
{
	public class IpProcessor: IMessageProcessor
	{
		private ProcessorHelperData processorHelperData;
		private ILog log;
		
		public IpProcessor()
		{
		}
		public string Author
		{
			get
			{
				return "Northwind Research Group (www.northwind.example)";
			}
		}

		public string Version
		{
			get
			{
				return "0.1";
			}
		}

		public string MessageCode
		{
			get
			{
				return "MYIP:";
			}
		}

		public void SetHelperData(ProcessorHelperData processorHelperData)
		{
			this.processorHelperData = processorHelperData;
			this.log = processorHelperData.GetLogger(this.GetType());
		}

		public string MessageCodeSyntax
		{
			get
			{
				
				return MessageCode + " <password> [<email@address.com>]";
			}
		}

		public void ProcessMessageCode(SMSMessage smsMessage)
		{
			Regex re = new Regex(@"\S+ (\S+)\s*(\S*)");
			Match match = re.Match(smsMessage.Message);
			// A missing or wrong password sends no reply and only writes a log entry.
			if(!match.Success || !processorHelperData.IsMasterPasswordMatch(match.Result("$1")))
			{
				
				log.Error("Incorrect Master Password");
				return;
			}

			log.Info("Accessing Web");
			string ipUrl = processorHelperData.GetSetting("MYIP_ipUrl");
			HttpWebComm httpWebComm = new HttpWebComm();
			string ipAddress = httpWebComm.GetUrl(ipUrl);
			string returnMessage="";
			// Any fetched text that is not a valid IP address becomes an ERROR reply, so the
			// sender still gets an answer.
			if(StringUtil.IsValidIPAddress(ipAddress))
			{
				returnMessage = string.Format("X-{0} {1}", MessageCode, ipAddress);
			}
			else
			{
				returnMessage = string.Format("X-{0} ERROR", MessageCode);
			}
			
			if(match.Result("$2")=="")
			{
				log.Info("Returning result via GSM network");
				// use SMS
				processorHelperData.IMobilePhoneAPI.SMS.SendMessage(new PDUSubmit(smsMessage.SenderNumber, returnMessage));
			}
			else
			{
				// Email
				log.Info("Returning result via email");
				SendReplyAsMail(returnMessage, match.Result("$2"), processorHelperData.SmtpServer);
			}
			
		}

		private void SendReplyAsMail(string reply, string emailAddress, string smtpServer)
		{
			// An invalid address is logged and the reply is dropped, with no fallback to SMS.
			if(!StringUtil.IsValidEmailAddress(emailAddress))
			{ // test if valid Email address
				log.Error("Invalid Email Address: " + emailAddress);
				return;
			}
			// Email Reply
			MailMessage mail = new MailMessage();
			mail.To= emailAddress;
			mail.Subject=reply;
			mail.Body=reply;
			mail.From="\"SMS Proc\" <sms@northwind.example>";
			// SmtpServer is static, so this sets the server for every later send in the process.
			SmtpMail.SmtpServer = smtpServer;
			SmtpMail.Send(mail);
		}

	}
}
