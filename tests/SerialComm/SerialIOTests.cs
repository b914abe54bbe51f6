/*
 * Runs the shared serial connection against a live phone process and checks synchronous commands
 * with custom terminators and timeouts, paced asynchronous sends, close and reopen events, a
 * second port that replies in pieces, and logging. Every test uses the one connection that
 * SerialIOService hands out for the fixture's port. Each test therefore removes the handlers it
 * adds and leaves the connection able to answer a plain AT command. Events arrive on another
 * thread, so results go into synchronized lists, and the tests poll with WaitFor before they
 * assert.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.IO;
using Xunit;

namespace Evletia.Tests.SerialComm
{
    [Collection("Phone")]
    public class SerialIOTests
    {
        private ISerialIO serialIO;

        public SerialIOTests(PhoneFixture phone)
        {
            // Asserting sameness with the fixture's connection shows that the service returns one
            // shared instance per port, even when asked with the lowercased port name.
            serialIO = SerialIOService.Instance.GetSerialConnection(PhoneFixture.Port.ToLower());
            Assert.Same(phone.Api.SerialIO, serialIO);
        }

        [Fact]
        public void CommandsAreAnswered()
        {
            ArrayList responses = ArrayList.Synchronized(new ArrayList());
            ReceivedCmdResponseHandler handler = delegate(object sender, CommandResponseEventArgs e) { responses.Add(e.Command + e.Response); };
            serialIO.OnCommandResponse += handler;
            // With no terminators given, the call returns the whole reply up to and including the
            // final OK line.
            Assert.Equal("\r\n+CSQ: 15,99\r\n\r\nOK\r\n", serialIO.SendCommand("AT+CSQ\r\n"));
            Assert.Equal("\r\nERROR\r\n", serialIO.SendCommand("AT+UNKNOWN\r\n"));
            // With "CSQ:" as the terminator, the result stops right after that text and does not
            // wait for the rest of the reply.
            Assert.Equal("\r\n+CSQ:", serialIO.SendCommand("AT+CSQ\r\n", new string[] { "CSQ:" }, 2000));
            // Three commands should raise three response events, which may arrive after
            // SendCommand has already returned.
            PhoneFixture.WaitFor(delegate { return responses.Count >= 3; });
            serialIO.OnCommandResponse -= handler;
            // Each event's command and response are joined, so the failing command shows up as its
            // echo followed by the ERROR reply.
            Assert.Contains("AT+UNKNOWN\r\n\r\nERROR\r\n", responses.ToArray());

            // The terminator never arrives, so the call gives up after 500 ms. The exception still
            // carries what was received, here the plain OK reply.
            CommandTimeoutException timeout = Assert.Throws<CommandTimeoutException>(() => serialIO.SendCommand("AT\r\n", new string[] { "NEVER" }, 500));
            Assert.Equal("\r\nOK\r\n", timeout.DataRecieved);
            // The next command is not confused by what came before.
            Assert.Equal("\r\nOK\r\n", serialIO.SendCommand("AT\r\n"));
        }

        [Fact]
        public void AsyncSendIsPausedAndReceived()
        {
            ArrayList received = ArrayList.Synchronized(new ArrayList());
            ReceivedDataHandler handler = delegate(object sender, ReceivedDataEventArgs e) { received.Add(e.ReceivedData); };
            serialIO.OnReceive += handler;
            // With a 500 ms pause, the second AsyncSend must wait before writing. The check below
            // allows 50 ms of slack.
            serialIO.CommandPauseInterval = 500;
            System.DateTime start = System.DateTime.Now;
            serialIO.AsyncSend("AT\r\n");
            serialIO.AsyncSend("AT+CBC\r\n");
            Assert.True(System.DateTime.Now - start >= System.TimeSpan.FromMilliseconds(450));
            // The pause is shortened again so that later sends on the shared connection are not
            // held up.
            serialIO.CommandPauseInterval = 100;
            PhoneFixture.WaitFor(delegate { return received.Count >= 2; });
            // Data can come in several chunks, so the test waits a little longer for the rest. The
            // chunks are joined before searching, because the battery line may be split across
            // them.
            Thread.Sleep(300);
            serialIO.OnReceive -= handler;
            Assert.Contains("+CBC: 0,80", string.Join("", (string[])received.ToArray(typeof(string))));
        }

        [Fact]
        public void ConnectionClosesAndReopens()
        {
            ArrayList events = ArrayList.Synchronized(new ArrayList());
            ConnectionHandler opened = delegate() { events.Add("open"); };
            ConnectionHandler closed = delegate() { events.Add("close"); };
            serialIO.OnOpen += opened;
            serialIO.OnClose += closed;
            serialIO.Close();
            Assert.False(serialIO.IsConnected);
            Assert.Equal(ConnectionState.Disconnected, serialIO.ConnectionState);
            serialIO.Open();
            Assert.True(serialIO.IsConnected);
            PhoneFixture.WaitFor(delegate { return events.Count >= 2; });
            serialIO.OnOpen -= opened;
            serialIO.OnClose -= closed;
            // Closing must raise the close event first and reopening must raise the open event, in
            // that order.
            Assert.Equal(new object[] { "close", "open" }, events.ToArray());
            Assert.Equal("\r\nOK\r\n", serialIO.SendCommand("AT\r\n"));
        }

        [Fact]
        public void SecondPortWithSplitRepliesLeavesTheFirstWorking()
        {
            // A device on a second port that answers every line with "O", then "K\r\n" a moment later.
            File.WriteAllText("split.sh", "while read l; do printf O; sleep 0.3; printf 'K\\r\\n'; done\n");
            Process device = PhoneFixture.StartDevice(Environment.CurrentDirectory, "COMS", "sh split.sh");
            try
            {
                ISerialIO second = SerialIOService.Instance.GetSerialConnection("COMS");
                second.Open();
                // The reply "O" and then "K\r\n" 0.3 s later must be put together into one result
                // that ends with the line break.
                Assert.Equal("OK\r\n", second.SendCommand("AT\r\n"));
                // The first port still answers normally while the second is in use.
                Assert.Equal("\r\nOK\r\n", serialIO.SendCommand("AT\r\n"));
                second.Close();
            }
            finally
            {
                // Killing the device in finally stops the script from outliving a failed
                // assertion.
                device.Kill();
            }
        }

        [Fact]
        public void LoggingWritesBothDirections()
        {
            // Overwrite mode keeps earlier runs' lines from matching the checks below.
            serialIO.EnableLogging("serial.log", LogFileMode.Overwrite);
            Assert.True(serialIO.IsLogging());
            serialIO.SendCommand("AT+CGMM\r\n");
            // The reply is logged on the read thread just after SendCommand has it.
            Thread.Sleep(300);
            serialIO.DisableLogging();
            Assert.False(serialIO.IsLogging());
            string log = File.ReadAllText("serial.log");
            // Sent data is marked " --->" and received data " <---".
            Assert.Contains(" --->AT+CGMM", log);
            Assert.Contains(" <---\r\nStub 1", log);
        }
    }
}
