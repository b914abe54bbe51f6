using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Evletia.NokiaAPI;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.Phonebook;
using Xunit;

namespace Evletia.Tests
{
    /// <summary>
    /// The phone stand-in on a socat pseudo-terminal named COMT in the test folder, and one
    /// NokiaApi on it for every test.
    /// </summary>
    public class PhoneFixture : IDisposable
    {
        public const string Port = "COMT";
        public const string Sender = "+4512345678";
        public readonly NokiaApi Api;
        private Process socat;

        public PhoneFixture()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            File.Delete(Port);
            File.Delete(Port + ".in");
            File.Delete(Port + ".sent");
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " EXEC:\"mono PhoneStub.exe " + Port + "\"") { UseShellExecute = false });
            for (int i = 0; i < 50 && !File.Exists(Port); i++) Thread.Sleep(100);
            Api = new NokiaApi(Port.ToLower());
            Api.Phonebook.AddPhonebookEntry(new PhonebookEntry(0, Sender, NumberType.International, "Test Sender"));
        }

        /// <summary>
        /// Lets an SMS arrive at the phone.
        /// </summary>
        public void Arrive(string sender, string text)
        {
            File.AppendAllText(Port + ".in", sender + " " + text + "\n");
        }

        /// <summary>
        /// The SMS the phone has sent, one "number text" a line, waiting up to five seconds for count of them.
        /// </summary>
        public string[] Sent(int count)
        {
            for (int i = 0; ; i++, Thread.Sleep(100))
            {
                string[] lines = File.Exists(Port + ".sent") ? File.ReadAllLines(Port + ".sent") : new string[0];
                if (lines.Length >= count || i == 50) return lines;
            }
        }

        public void Dispose()
        {
            Api.SerialIO.Close();
            socat.Kill();
        }
    }

    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture> {}
}
