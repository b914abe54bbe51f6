namespace Evletia.SerialComm.Framework
{
    /// <summary>
    /// Defines constants used by this project.
    /// </summary>
    public struct Constant
    {
        /// <summary>
        /// The maximum character length a PDU hex string can contain.
        /// </summary>
        public const int MAX_MESSAGE_LENGTH       = 160;

        /// <summary>
        /// Indicates that a memory index within a SMS memory is unknown.
        /// </summary>
        public const int UNKNOWN_MESSAGEMEMORYINDEX= -1;

        /// <summary>
        /// Indicates that a message index within a SMS memory is unknown.
        /// </summary>
        public const int UNKNOWN_MESSAGEINDEX= -1;
    };
}
