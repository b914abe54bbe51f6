using System;

namespace Evletia.SerialComm.Framework.SMS
{
	/// <summary>
	/// This class holds generic PDU Type flags.
	/// </summary>
	[Serializable]
	public abstract class PDUTypeBase
	{
        /// <summary>
        /// Holds raw data.
        /// </summary>
        internal byte pduType = 0x00;
        
        /// <summary>
        /// Keeps the raw type byte. Each property below reads or writes its own bit field in place.
        /// </summary>
        public PDUTypeBase(byte pduType)
        {
            this.pduType = pduType;
        }

        /// <summary>
        /// Gets or sets the RP flag.
        /// </summary>
        public ReplyPath RP
        {
            get {
                return (ReplyPath)GetBit(0x01, 7);
            }
            set {
                SetBit(0x01, (byte)value, 7);
            }
        }
    
        /// <summary>
        /// The UDHI flag.
        /// </summary>
        public UserDataHeaderIndicator UDHI
        {
            get {
                return (UserDataHeaderIndicator)GetBit(0x01, 6);
            }
            set {
                SetBit(0x01, (byte)value, 6);
            }
        }
      
        /// <summary>
        /// Message type indicator flags.
        /// </summary>
        public MessageTypeIndicator MTI
        {
            get {
                return (MessageTypeIndicator)GetBit(0x03, 0);
            }
            set {
                SetBit(0x03, (byte)value, 0);
            }
        }
      
        /// <summary>
        /// Validity period format flags.
        /// </summary>
        public ValidityPeriodFormat VPF
        {
            get {
                return (ValidityPeriodFormat)GetBit(0x03, 3);
            }
            set {
                SetBit(0x03, (byte)value, 3);
            }
        }

        /// <summary>
        /// Shifts the field down to bit 0, then masks it. For example, 0x11 &gt;&gt; 3 &amp; 0x03
        /// gives 2, which is Relative.
        /// </summary>
        protected byte GetBit(byte mask, int rightShift)
        {
            return (byte)((pduType >> rightShift) & mask);
        }

        /// <summary>
        /// Clears only the masked field, then ORs in the new bits, so the other flags survive.
        /// Values wider than the mask are cut off.
        /// </summary>
        protected void SetBit(byte mask, byte newBits, int leftShift)
        {
            pduType = (byte)((pduType & ~(mask << leftShift)) | (((newBits & mask) << leftShift)));
        }
	}
}
