using System;

namespace Evletia.SerialComm.Framework
{
    /// <summary>
    /// The various memories available to a cellular modem.
    /// Note that some of these memories are for future releases.
    /// </summary>
    public enum MemoryStore
    {
        /// <summary>
        /// List of numbers most recently dialed.
        /// </summary>
        DialedCallsList_ME          = 0,

        /// <summary>
        /// Emergency numbers.
        /// </summary>
        EmergencyNumber             = 1,

        /// <summary>
        /// Fixed dial phonebook.
        /// </summary>
        FixedDialingNumberPhonebook_SM= 2,

        /// <summary>
        /// List of missed calls.
        /// </summary>
        MissedCallsList_ME          = 3,

        /// <summary>
        /// Default phone storage (SMSMemory = 4).
        /// </summary>
        Phonebook_ME                = 4,

        /// <summary>
        /// List of user's own numbers.
        /// </summary>
        OwnNumbersList_SM           = 5,

        /// <summary>
        /// List of user's own telephone numbers.
        /// </summary>
        OwnTelephoneNumbers         = 6,

        /// <summary>
        /// List of calls received.
        /// </summary>
        ReceivedCallsList_ME        = 7,

        /// <summary>
        /// SIM phonebook.
        /// </summary>
        Phonebook_SM                = 8,

        /// <summary>
        /// Terminal adapter phonebook.
        /// </summary>
        Phonebook_TA                = 9,

        /// <summary>
        /// Memory for last number dialed.
        /// </summary>
        LastNumberRedialMemory      = 10,

        /// <summary>
        /// Last dialing phonebook.
        /// </summary>
        LastDialingPhonebook_SM     = 11,

        /// <summary>
        /// Combined phonebook.
        /// </summary>
        CombinedPhonebook_ME_SM     = 12,

        /// <summary>
        /// List of numbers available for voice activated dialing.
        /// </summary>
        VoiceActivatedDialingList_ME= 13,

        /// <summary>
        /// Hierarchical phonebook.
        /// </summary>
        HierarchicalPhonebook       = 14,

        /// <summary>
        /// Business card.
        /// </summary>
        OwnBusinessCard             = 15
    }

    /// <summary>
    /// Message states for writing to storage, numbered 0 to 3.
    /// </summary>
    public enum WriteToMemoryOptions
    {
        ReceivedUnread  = 0,
        ReceivedRead    = 1,
        StoredUnsent    = 2,
        StoredSent      = 3,

        /// <summary>
        /// A received message kept as unread.
        /// </summary>
        PHONE           = ReceivedUnread,

        /// <summary>
        /// A received message kept as read.
        /// </summary>
        SIM             = ReceivedRead,

        /// <summary>
        /// A message to send, kept as unsent.
        /// </summary>
        DEVICE_INBOX    = StoredUnsent,

        /// <summary>
        /// A message to send, kept as sent.
        /// </summary>
        DEVICE_OUTBOX   = StoredSent
    }

    /// <summary>
    /// SMS Memory store type.
    /// </summary>
    public enum SMSMemoryStore
    {
        /// <summary>
        /// SIM.
        /// </summary>
        SimCard         = MemoryStore.Phonebook_SM,

        /// <summary>
        /// Phone memory.
        /// </summary>
        OnPhoneMemory   = MemoryStore.Phonebook_ME,

        /// <summary>
        /// The memory received messages are read from: the SIM.
        /// </summary>
        DEVICE_INBOX    = SimCard,

        /// <summary>
        /// The second memory messages are read from: the phone memory.
        /// </summary>
        DEVICE_OUTBOX   = OnPhoneMemory,

        /// <summary>
        /// Memory type not supported by the modem.
        /// </summary>
        Unknown         = -1
    }
}
