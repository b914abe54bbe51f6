using System;

namespace Evletia.SerialComm.Framework.SMS
{
	/// <summary>
	/// This class holds SUBMIT PDU Type flags.
	/// Note that pduType is a generic flag member in the base class. 
    /// When pduType changes, it changes here automatically.
	/// </summary>
    [Serializable]
    public class PDUTypeSubmit : PDUTypeBase
    {
        /// <summary>
        /// Bits 5 and 2 have SUBMIT meanings here. The Deliver class reads the same positions as
        /// SRI and MMS.
        /// </summary>
        public PDUTypeSubmit(byte pduType) : base(pduType) {}

        /// <summary>
        /// StatusReportRequest flag.
        /// </summary>
        public StatusReportRequest SRR
        {
            // Bit 5 of the type byte.
            get {
                return (StatusReportRequest)GetBit(0x01, 5);
            }
            set {
                SetBit(0x01, (byte)value, 5);
            }
        }
   
        /// <summary>
        /// RD Reject Duplicate flag
        /// </summary>
        public RejectDuplicate RD
        {
            // Bit 2 of the type byte.
            get {
                return (RejectDuplicate)GetBit(0x01, 2);
            }
            set {
                SetBit(0x01, (byte)value, 2);
            }
        }
    }
}
