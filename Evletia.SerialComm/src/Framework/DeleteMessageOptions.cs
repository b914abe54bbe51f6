using System;

namespace Evletia.SerialComm.Framework
{
    /// <summary>
    /// Specifies an operation to perform on the SMS Memory
    /// when deleting SMS commands are issued. Refer to your modem's documentation
    /// for a complete knowledge of this option's behavior, since this option
    /// is supported [Only] on some GSM modems.
    /// 
    /// If you are using a CDMA modem, then this option is irrelevant, as this feature
    /// is rather supported by the modem's protocol.
    /// </summary>
    public enum DeleteMessageOptions
    {
        /// <summary>
        /// Delete all read messages from the memory or from all memories.
        /// </summary>
        DeleteAllReadMessages           = 1,

        /// <summary>
        /// Delete all read and sent messages from the memory or from all memories.
        /// </summary>
        DeleteAllReadAndSentMessages    = 2,

        /// <summary>
        /// Delete all read and unsent messages from the memory or from all memories.
        /// </summary>
        DeleteAllReadAndUnsentMessages  = 3,

        /// <summary>
        /// Delete all the messages.
        /// </summary>
        DeleteAllMessages               = 4
    }
}
