using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Evletia.NokiaAPI;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.Phonebook;
using Xunit;

namespace Evletia.Tests
{
    /// <summary>
    /// The phone stand-in on a socat pseudo-terminal named COMT in the test folder, one NokiaApi
    /// on it for every test, the what-is-my-IP stand-in on 127.0.0.1:8071 and an SMTP server on
    /// 127.0.0.1:25 whose printed mail is kept in Mail.
    /// </summary>
    public class PhoneFixture : IDisposable
    {
        public const string Port = "COMT";
        public const string Sender = "+4512345678";
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public readonly NokiaApi Api;
        public readonly StringBuilder Mail = new StringBuilder();
        private Process socat, ipPage, smtp;

        public PhoneFixture()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            ipPage = Start("python3", Path.Combine(Root, "stubs/ipstub.py") + " 8071", Root);
            smtp = Start("/usr/bin/python3", "-u -m aiosmtpd -n -l 127.0.0.1:25", Root);
            smtp.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e) { lock (Mail) Mail.Append(e.Data + "\n"); };
            smtp.BeginOutputReadLine();
            socat = StartPhone(Environment.CurrentDirectory, Port);
            Api = new NokiaApi(Port.ToLower());
            Api.Phonebook.AddPhonebookEntry(new PhonebookEntry(0, Sender, NumberType.International, "Test Sender"));
        }

        public static Process Start(string program, string arguments, string folder)
        {
            ProcessStartInfo info = new ProcessStartInfo(program, arguments);
            info.WorkingDirectory = folder;
            info.UseShellExecute = false;
            info.RedirectStandardInput = info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        /// <summary>
        /// Starts a phone stand-in whose pseudo-terminal link and files are in folder.
        /// </summary>
        public static Process StartPhone(string folder, string port)
        {
            foreach (string file in new string[] { port + ".in", port + ".sent" })
                File.Delete(Path.Combine(folder, file));
            return StartDevice(folder, port, "mono " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PhoneStub.exe") + " " + port);
        }

        /// <summary>
        /// Starts command as the device on a socat pseudo-terminal linked as port in folder.
        /// </summary>
        public static Process StartDevice(string folder, string port, string command)
        {
            File.Delete(Path.Combine(folder, port));
            Process device = Start("socat", "pty,raw,echo=0,link=" + Path.Combine(folder, port) + " EXEC:\"" + command + "\"", folder);
            WaitFor(delegate { return File.Exists(Path.Combine(folder, port)); });
            return device;
        }

        /// <summary>
        /// Waits up to ten seconds for the condition.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                if (condition()) return true;
            return false;
        }

        /// <summary>
        /// Lets an SMS arrive at the phone.
        /// </summary>
        public void Arrive(string sender, string text)
        {
            File.AppendAllText(Port + ".in", sender + " " + text + "\n");
        }

        /// <summary>
        /// The SMS the phone has sent, one "number text" a line, waiting for count of them.
        /// </summary>
        public string[] Sent(int count)
        {
            string[] lines = new string[0];
            WaitFor(delegate { lines = File.Exists(Port + ".sent") ? File.ReadAllLines(Port + ".sent") : lines; return lines.Length >= count; });
            return lines;
        }

        public void Dispose()
        {
            Api.SerialIO.Close();
            foreach (Process process in new Process[] { socat, ipPage, smtp })
                process.Kill();
        }
    }

    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture> {}
}
