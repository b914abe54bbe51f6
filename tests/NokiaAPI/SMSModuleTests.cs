using System;
using System.Collections;
using System.IO;
using System.Threading;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.Interfaces;
using Evletia.SerialComm.Framework.SMS;
using Evletia.SerialComm.IO;
using Xunit;

namespace Evletia.Tests.NokiaAPI
{
    [Collection("Phone")]
    public class SMSModuleTests
    {
        private PhoneFixture phone;
        private ISMSModule sms;

        public SMSModuleTests(PhoneFixture phone)
        {
            this.phone = phone;
            sms = phone.Api.SMS;
        }

        private PreferredMemoryStorage Storage(SMSMemoryStore read, SMSMemoryStore write)
        {
            PreferredMemoryStorage storage = new PreferredMemoryStorage();
            storage.Inbox = read;
            storage.Outbox = write;
            storage.Incoming = SMSMemoryStore.SimCard;
            return storage;
        }

        [Fact]
        public void SendMessageReachesTheNumber()
        {
            // before counts the sends recorded so far, so only the line this send adds is checked.
            int before = phone.Sent(0).Length;
            Assert.True(sms.SendMessage(new PDUSubmit("+4587654321", "hello world")));
            Assert.Equal("+4587654321 hello world", phone.Sent(before + 1)[before]);
        }

        [Fact]
        public void StoredMessagesAreSentReadListedAndDeleted()
        {
            sms.PreferredMemoryStorage = Storage(SMSMemoryStore.OnPhoneMemory, SMSMemoryStore.OnPhoneMemory);
            Assert.Equal(SMSMemoryStore.OnPhoneMemory, sms.PreferredMemoryStorage.Outbox);
            int before = phone.Sent(0).Length;

            // The phone memory is empty at first, so the stored SUBMIT gets index 1.
            Assert.True(sms.WriteMessageToMemory(new PDUSubmit("+4511111111", "stored one"), WriteToMemoryOptions.DEVICE_OUTBOX));
            Assert.True(sms.SendStoredMessage(1));
            // The number given replaces the stored destination and is recorded just as passed,
            // without a plus.
            Assert.True(sms.SendStoredMessage(1, "22222222"));
            string[] sent = phone.Sent(before + 2);
            Assert.Equal("+4511111111 stored one", sent[before]);
            Assert.Equal("22222222 stored one", sent[before + 1]);

            // A received message, altered and stored at index 2, read back with the sender's name.
            SMSMessage received = SMSConvert.DecodePDUData(new PDUDeliver("0004" + "0A915421436587" + "0000" + "62214171050200" + "03" + "E8329B"));
            received.Message = "abc def";
            Assert.True(sms.WriteMessageToMemory(received, WriteToMemoryOptions.PHONE));
            SMSMessage read = sms.ReadMessage(2);
            Assert.Equal("abc def", read.Message);
            Assert.Equal(PhoneFixture.Sender, read.SenderNumber);
            Assert.Equal("Test Sender", read.SenderName);

            // The SUBMIT at index 1 is not a received message.
            Assert.Throws<CommandFailedException>(() => sms.ReadMessage(1));

            ArrayList all = sms.ReadAllMessages();
            Assert.Contains(all.ToArray(), m => ((SMSMessage)m).Message == "abc def" && ((SMSMessage)m).MessageMemoryStore == SMSMemoryStore.DEVICE_OUTBOX);
            // Reading all messages leaves the preferred inbox as it was.
            Assert.Equal(SMSMemoryStore.OnPhoneMemory, sms.PreferredMemoryStorage.Inbox);

            Assert.True(sms.DeleteMessage(2));
            Assert.False(sms.DeleteMessage(2));
            Assert.Throws<CommandFailedException>(() => sms.ReadMessage(2));
            Assert.True(sms.DeleteMessage(1));
            sms.PreferredMemoryStorage = Storage(SMSMemoryStore.SimCard, SMSMemoryStore.SimCard);
        }

        [Fact]
        public void MistakesAreRefused()
        {
            Assert.Throws<ArgumentException>(() => sms.WriteMessageToMemory(new PDUSubmit("123", "x"), WriteToMemoryOptions.SIM));
            Assert.Throws<ArgumentException>(() => sms.WriteMessageToMemory(SMSConvert.DecodePDUData(new PDUDeliver("0004" + "0A915421436587" + "0000" + "62214171050200" + "00")), WriteToMemoryOptions.DEVICE_INBOX));
            // The phone answers a status it does not know with ERROR instead of the prompt.
            Assert.False(sms.WriteMessageToMemory(new PDUSubmit("123", "x"), (WriteToMemoryOptions)4));
            Assert.False(sms.SendStoredMessage(200));
            Assert.True(sms.SelectActiveMessageStore(MemoryStore.Phonebook_SM));
            Assert.False(sms.SelectActiveMessageStore(MemoryStore.EmergencyNumber));
        }

        [Fact]
        public void IncomingSMSIsRaisedAndStored()
        {
            ArrayList received = ArrayList.Synchronized(new ArrayList());
            NewSMSHandler handler = delegate(object sender, SMSMessage e) { received.Add(e); };
            sms.OnIncomingSMS += handler;
            sms.IncomingSMSEventsEnabled = true;
            phone.Arrive("+4533333333", "incoming abcdefg");
            PhoneFixture.WaitFor(delegate { return received.Count > 0; });
            sms.IncomingSMSEventsEnabled = false;
            phone.Arrive("+4533333333", "not raised");
            Thread.Sleep(1000);
            sms.OnIncomingSMS -= handler;

            SMSMessage msg = (SMSMessage)Assert.Single(received);
            Assert.Equal("incoming abcdefg", msg.Message);
            Assert.Equal("+4533333333", msg.SenderNumber);
            // Each arrival is kept by the phone, and the raised one is also copied to the SIM.
            int copies = 0;
            foreach (SMSMessage m in sms.ReadAllMessages())
                if (m.Message == "incoming abcdefg") copies++;
            Assert.Equal(2, copies);
        }

        [Fact]
        public void SMSThatArriveTogetherAreAllRaisedWhileSending()
        {
            ArrayList received = ArrayList.Synchronized(new ArrayList());
            NewSMSHandler handler = delegate(object sender, SMSMessage e) { received.Add(e.Message); };
            sms.OnIncomingSMS += handler;
            sms.IncomingSMSEventsEnabled = true;
            string lines = "";
            for (int i = 0; i < 10; i++) lines += "+4533333333 together " + i + "\n";
            File.AppendAllText(PhoneFixture.Port + ".in", lines);
            // Each arrival is stored on the SIM while this thread sends.
            DateTime end = DateTime.Now.AddSeconds(10);
            // Sending goes on until all ten are raised or ten seconds pass, after which the count
            // check fails.
            while (received.Count < 10 && DateTime.Now < end)
                Assert.True(sms.SendMessage(new PDUSubmit("+4587654321", "meanwhile")));
            sms.IncomingSMSEventsEnabled = false;
            sms.OnIncomingSMS -= handler;
            Assert.Equal(10, received.Count);
        }
    }
}
