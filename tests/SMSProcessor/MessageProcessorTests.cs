using System;
using System.Collections.Specialized;
using System.IO;
using Evletia.SMSProcessor;
using Evletia.SMSProcessor.Utility;
using Xunit;

namespace Evletia.Tests.SMSProcessor
{
    /// <summary>
    /// The MYIP plug-in loaded by MessageProcessor from the processors folder, answering SMS that
    /// arrive at the phone stand-in.
    /// </summary>
    [Collection("Phone")]
    public class MessageProcessorTests : IDisposable
    {
        /// <summary>
        /// Static so that only the first test instance builds the MessageProcessor; later instances
        /// reuse the same collection.
        /// </summary>
        private static NameValueCollection settings;
        private PhoneFixture phone;
        private TextWriter console = Console.Out;
        private StringWriter log = new StringWriter();

        public MessageProcessorTests(PhoneFixture phone)
        {
            this.phone = phone;
            if (settings == null)
            {
                settings = new NameValueCollection();
                settings["MYIP_ipUrl"] = "http://127.0.0.1:8071/";
                settings["SmtpServer"] = "127.0.0.1";
                new MessageProcessor(new ProcessorHelperData("secret", settings, phone.Api), Path.Combine(PhoneFixture.Root, "processors"));
            }
            // Another test may have turned the events off.
            phone.Api.SMS.IncomingSMSEventsEnabled = true;
            // The plug-in logs to Console, so its output is caught here; Dispose gives Console its
            // writer back.
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        /// <summary>
        /// Lets the SMS arrive, waits until logged is logged, and checks that no SMS was sent.
        /// </summary>
        private void AnsweredWithoutSms(string text, string logged)
        {
            int sent = phone.Sent(0).Length;
            phone.Arrive(PhoneFixture.Sender, text);
            // On timeout the log so far becomes the failure message.
            Assert.True(PhoneFixture.WaitFor(delegate { return log.ToString().Contains(logged); }), log.ToString());
            Assert.Equal(sent, phone.Sent(0).Length);
        }

        [Fact]
        public void ReplyIsMailedToTheAddressGiven()
        {
            AnsweredWithoutSms("MYIP: secret someone@example.com", "Returning result via email");
            Assert.True(PhoneFixture.WaitFor(delegate { return phone.Mail.ToString().Contains("To: <someone@example.com>"); }));
            Assert.Contains("Subject: X-MYIP: 127.0.0.1", phone.Mail.ToString());
            Assert.Contains("\nX-MYIP: 127.0.0.1\n", phone.Mail.ToString());
        }

        [Fact]
        public void WrongOrMissingPasswordIsNotAnswered()
        {
            AnsweredWithoutSms("MYIP: wrong", "ERROR IpProcessor: Incorrect Master Password");
            // The log is emptied so the second wait cannot be met by the first refusal.
            log.GetStringBuilder().Length = 0;
            AnsweredWithoutSms("MYIP:", "ERROR IpProcessor: Incorrect Master Password");
            // Neither refused request got as far as fetching the page.
            Assert.DoesNotContain("Accessing Web", log.ToString());
        }

        [Fact]
        public void PageThatIsNoAddressGivesError()
        {
            string page = Path.GetFullPath("page.txt");
            File.WriteAllText(page, "no address here");
            // A file URI serves a page with no IP address in it; the finally block puts the usual
            // URL back so the other tests are unaffected.
            settings["MYIP_ipUrl"] = new Uri(page).AbsoluteUri;
            try
            {
                int sent = phone.Sent(0).Length;
                phone.Arrive(PhoneFixture.Sender, "MYIP: secret");
                Assert.Equal(PhoneFixture.Sender + " X-MYIP: ERROR", phone.Sent(sent + 1)[sent]);
            }
            finally
            {
                settings["MYIP_ipUrl"] = "http://127.0.0.1:8071/";
            }
        }

        [Fact]
        public void InvalidEmailAddressIsNotMailed()
        {
            AnsweredWithoutSms("MYIP: secret not-an-address", "Invalid Email Address: not-an-address");
            // The mail log must not mention the rejected address at all.
            Assert.DoesNotContain("not-an-address", phone.Mail.ToString());
        }

        [Fact]
        public void AddressesAreChecked()
        {
            Assert.True(StringUtil.IsValidIPAddress("127.0.0.1"));
            Assert.True(StringUtil.IsValidIPAddress("255.249.199.9"));
            // 256 is past the largest octet, 1.2.3 has only three parts, and a valid address
            // followed by more text is still refused.
            Assert.False(StringUtil.IsValidIPAddress("256.1.1.1"));
            Assert.False(StringUtil.IsValidIPAddress("1.2.3"));
            Assert.False(StringUtil.IsValidIPAddress("127.0.0.1\n<html>"));
            Assert.True(StringUtil.IsValidEmailAddress("first.last+tag@mail.example.com"));
            // A host with no dotted domain and an address with a second @ are both refused.
            Assert.False(StringUtil.IsValidEmailAddress("someone@localhost"));
            Assert.False(StringUtil.IsValidEmailAddress("a@b@example.com"));
        }
    }
}
