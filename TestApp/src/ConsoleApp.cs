/*
 * Reads the master password, COM port and processor path from app settings, then builds a
 * MessageProcessor from ProcessorHelperData holding those settings and a NokiaApi on that port,
 * and reports readiness or the error.
 */
using System;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SMSProcessor;
using Evletia.NokiaAPI;

namespace TestApp
{
public class ConsoleApp
{
	[STAThread]
	static void Main(string[] args)
	{
        MessageProcessor processor;
        ProcessorHelperData MessageData;

        // A missing key yields null here rather than throwing.
        string password = System.Configuration.ConfigurationSettings.AppSettings["MasterPassword"];
        string comport = System.Configuration.ConfigurationSettings.AppSettings["COMPort"];
        string MessageProcessorPath = System.Configuration.ConfigurationSettings.AppSettings["IMessageProcessorsPath"];

        NokiaApi phoneApi = new NokiaApi(comport);

         try
         {

             MessageData = new ProcessorHelperData(password, System.Configuration.ConfigurationSettings.AppSettings, new NokiaApi(comport));
             processor = new MessageProcessor(MessageData, MessageProcessorPath);
             Console.WriteLine("Ready for processing Messages");
         }
         catch(Exception e)
         {
            // Only the message is printed, and execution still reaches the final wait.
            Console.WriteLine("ERROR: " + e.Message );
         }
        
        // Blocks until Enter on both the success and error paths before Main returns.
        Console.ReadLine();
	}

   
}
}
