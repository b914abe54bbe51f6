using System.Collections;
using Evletia.SerialComm.Framework.SMS;

namespace Evletia.SerialComm.Framework.Interfaces
{
    /// <summary>
    /// Raised with the module as sender and the decoded message for each incoming SMS.
    /// </summary>
    public delegate void NewSMSHandler(object sender, SMSMessage e);

    /// <summary>
    /// Sends, stores and reads text messages, and reports incoming ones.
    /// </summary>
    public interface ISMSModule
    {
        /// <summary>
        /// Occurs for each incoming SMS while <see cref="IncomingSMSEventsEnabled"/> is set.
        /// </summary>
        event NewSMSHandler OnIncomingSMS;

        /// <summary>
        /// Gets or sets the memories for reading, writing and receiving messages.
        /// </summary>
        PreferredMemoryStorage PreferredMemoryStorage { get; set; }

        /// <summary>
        /// Gets or sets whether each incoming SMS is also written to the phone's memory.
        /// </summary>
        bool WriteIncomingSMSEventsToPhone { get; set; }

        /// <summary>
        /// Gets or sets whether the phone reports incoming SMS as they arrive.
        /// </summary>
        bool IncomingSMSEventsEnabled { get; set; }

        /// <summary>
        /// Sends a message.
        /// </summary>
        bool SendMessage(PDUSubmit msg);

        /// <summary>
        /// Stores a message to send, as DEVICE_INBOX or DEVICE_OUTBOX.
        /// </summary>
        bool WriteMessageToMemory(PDUSubmit msg, WriteToMemoryOptions wmo);

        /// <summary>
        /// Stores a received message, as PHONE or SIM.
        /// </summary>
        bool WriteMessageToMemory(SMSMessage msg, WriteToMemoryOptions wmo);

        /// <summary>
        /// Sends the stored message at the given index.
        /// </summary>
        bool SendStoredMessage(int msgNum);

        /// <summary>
        /// Sends the stored message at the given index to the given number.
        /// </summary>
        bool SendStoredMessage(int msgNum, string toNumber);

        /// <summary>
        /// Reads the message at the given index.
        /// </summary>
        SMSMessage ReadMessage(int msgNum);

        /// <summary>
        /// Reads every received message of the inbox and outbox memories.
        /// </summary>
        ArrayList ReadAllMessages();

        /// <summary>
        /// Deletes the message at the given index.
        /// </summary>
        bool DeleteMessage(int msgNum);

        /// <summary>
        /// Selects the memory that messages are read from.
        /// </summary>
        bool SelectActiveMessageStore(MemoryStore ms);
    }
}
