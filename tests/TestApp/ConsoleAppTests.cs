/*
 * Starts the built TestApp with mono in a fresh temporary folder, with a phone process on COM1,
 * and collects its standard output. The first run has no processors folder and must report an
 * error. The second run has the MyIp processor DLL copied in, and an incoming MYIP message must be
 * answered by a text carrying the local address. A newline on standard input ends the app each
 * time, and the phone process and folder are removed at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Evletia.Tests.TestApp
{
    /// <summary>
    /// TestApp started as a user starts it, in a folder with its own phone stand-in on COM1.
    /// </summary>
    [Collection("Phone")]
    public class ConsoleAppTests
    {
        private static Process StartApp(string folder, StringBuilder output)
        {
            // The parent folder's name is used as the build configuration. For example, a test
            // base directory under bin/Release/net48 starts TestApp/bin/Release/net48/TestApp.exe.
            string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            Process app = PhoneFixture.Start("mono", Path.Combine(PhoneFixture.Root, "TestApp/bin/" + configuration + "/net48/TestApp.exe"), folder);
            // Output lines arrive on another thread, so each append is made under a lock. The
            // handler is attached before BeginOutputReadLine so that no line is lost.
            app.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e) { lock (output) output.Append(e.Data + "\n"); };
            app.BeginOutputReadLine();
            return app;
        }

        [Fact]
        public void StartsAndAnswersMyIpBySms()
        {
            string folder = Path.Combine(Path.GetTempPath(), "testapp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Process phone = PhoneFixture.StartPhone(folder, "COM1");
            try
            {
                // No processors folder here yet.
                StringBuilder output = new StringBuilder();
                Process app = StartApp(folder, output);
                // The collected output is passed as the failure message so that a timeout shows
                // what the app printed.
                Assert.True(PhoneFixture.WaitFor(delegate { return output.ToString().Contains("ERROR: "); }), output.ToString());
                app.StandardInput.WriteLine();
                Assert.True(app.WaitForExit(10000));

                Directory.CreateDirectory(Path.Combine(folder, "processors"));
                File.Copy(Path.Combine(PhoneFixture.Root, "processors/Evletia.MyIpProcessor.dll"), Path.Combine(folder, "processors/Evletia.MyIpProcessor.dll"));
                // The buffer is cleared so that the first run's text cannot satisfy the second
                // wait.
                output.Length = 0;
                app = StartApp(folder, output);
                Assert.True(PhoneFixture.WaitFor(delegate { return output.ToString().Contains("Ready for processing Messages"); }), output.ToString());
                // A line holding the sender and the message is appended to COM1.in for the phone
                // process to deliver.
                File.AppendAllText(Path.Combine(folder, "COM1.in"), PhoneFixture.Sender + " MYIP: secret\n");
                string sent = Path.Combine(folder, "COM1.sent");
                // Success requires COM1.sent to hold exactly one reply line to the same sender,
                // with the X-MYIP header and 127.0.0.1.
                Assert.True(PhoneFixture.WaitFor(delegate { return File.Exists(sent) && File.ReadAllText(sent) == PhoneFixture.Sender + " X-MYIP: 127.0.0.1\n"; }), output.ToString());
                app.StandardInput.WriteLine();
                Assert.True(app.WaitForExit(10000));
            }
            finally
            {
                phone.Kill();
                Directory.Delete(folder, true);
            }
        }
    }
}
