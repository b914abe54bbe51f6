using System;

namespace Evletia.SerialComm.Framework.SMS
{
	/// <summary>
	/// This class holds DELIVER PDU Type flags.
	/// Note that pduType is a generic flag member in the base class.
    /// When pduType changes, it changes here automatically.
	/// </summary>
    [Serializable]
    public class PDUTypeDeliver : PDUTypeBase
    {
        /// <summary>
        /// Bits 5 and 2 have DELIVER meanings here. The Submit class reads the same positions as
        /// SRR and RD.
        /// </summary>
        public PDUTypeDeliver(byte pduType) : base(pduType) {}

        /// <summary>
        /// StatusReportIndication flag.
        /// </summary>
        public StatusReportIndication SRI
        {
            // Bit 5 of the type byte.
            get {
                return (StatusReportIndication)GetBit(0x01, 5);
            }
            set {
                SetBit(0x01, (byte)value, 5);
            }
        }

        /// <summary>
        /// MMS flags.
        /// </summary>
        public MessagesToSend MMS
        {
            // Bit 2 of the type byte.
            get {
                return (MessagesToSend)GetBit(0x01, 2);
            }
            set {
                SetBit(0x01, (byte)value, 2);
            }
        }
    }
}
