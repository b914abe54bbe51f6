namespace Evletia.SerialComm.Framework.SMS
{
    /// <summary>
    /// PreferredMemoryStorage
    /// </summary>
    public class PreferredMemoryStorage
    {
        /// <summary>
        /// Inbox
        /// </summary>
        public SMSMemoryStore Inbox;

        /// <summary>
        /// Outbox
        /// </summary>
        public SMSMemoryStore Outbox;

        /// <summary>
        /// Incoming
        /// </summary>
        public SMSMemoryStore Incoming;

        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>A new copy of PreferredMemoryStorage.</returns>
        public PreferredMemoryStorage Clone()
        {
            // MemberwiseClone copies the three store fields by value, since SMSMemoryStore is an
            // enum, so changing the copy leaves this instance untouched.
            return (PreferredMemoryStorage)this.MemberwiseClone();
        }
    }
}
