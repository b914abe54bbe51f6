namespace Evletia.SerialComm.Framework
{
    /// <summary>
    /// Number type. It can be Unknown, International or Local.
    /// </summary>
    public enum NumberType
    {
        /// <summary>
        /// Unknown type.
        /// </summary>
        Unknown         = 0x00,

        /// <summary>
        /// International format.
        /// </summary>
        International   = 0x91,

        /// <summary>
        /// Local format.
        /// </summary>
        Local           = 0x81
    }
}
