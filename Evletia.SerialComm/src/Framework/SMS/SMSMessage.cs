using System;

namespace Evletia.SerialComm.Framework.SMS
{
    /// <summary>
    /// Represents an SMS message. This class does not contain properties such as
    /// PDUTypeSubmit, MR, VP, MTI, MMS, VPF, UDHI, SRQ, RP, etc.
    /// This means they are not considered when creating SMSMessage objects with PDU data.
    /// You can only read values from these properties.
    /// </summary>
    [Serializable]
    public class SMSMessage : EventArgs
    {
        /// <summary>
        /// Length and type for each number are always set together through SetSMSCNumber or
        /// SetSenderNumber.
        /// </summary>
        private int          smscNumLength;
        private NumberType   smscNumberType;
        private string       smscNumber;

        private int          senderNumLength;
        private NumberType   senderNumberType;
        private string       senderNumber;

        internal ProtocolIdentifier protocolIdentifier;
        internal DataCodingScheme   dataCodingScheme;
        internal DateTime           timestamp;
        
        private int          userDataLength;
        private string       message;
        private string       rawPDUData;

        internal bool        isValid;
        /// <summary>
        /// Starts at 0x00, which gives MTI Deliver and all other flags cleared.
        /// </summary>
        internal PDUTypeDeliver pduFlags = new PDUTypeDeliver(0x00);

        private SMSMemoryStore messageMemoryStore= SMSMemoryStore.Unknown;
        internal string senderName               = null;
        internal int messageMemoryIndex          = Framework.Constant.UNKNOWN_MESSAGEMEMORYINDEX;
        internal int messageIndex                = Framework.Constant.UNKNOWN_MESSAGEINDEX;

        #region Constructor
        /// <summary>
        /// Initialize a new instance of the <see cref="Evletia.SerialComm.Framework.SMS.SMSMessage"/> class.
        /// </summary>
        /// <param name="rawPDUData">Raw PDU hex string.</param>
        /// <param name="userDataLength">User data length.</param>
        public SMSMessage(string rawPDUData, int userDataLength)
        {
            // A new message starts valid with the given raw PDU.
            SetRawPDUData(rawPDUData, userDataLength);
        }
        #endregion

        #region Properties
        /// <summary>
		/// SMSC telephone number length.
		/// </summary>
        public int SmscNumLength
        {
            get { return /*read only*/ smscNumLength; }
        }

        /// <summary>
        /// SMSCNumberType
        /// </summary>
        public NumberType SmscNumberType
        {
            get { return /*read only*/ smscNumberType; }
        }

		/// <summary>
		/// SMSC telephone number.
		/// </summary>
		public string SmscNumber
        {
			get { 
				return smscNumber; 
			}
			set { 
				// Altered runs before the new value is set, which drops the cached PDU hex now
				// that it no longer matches.
				Altered();
				SetSMSCNumber(value);
			}
        }

        /// <summary>
        /// PDUDeliver object values.
        /// </summary>
        public PDUTypeDeliver PDUFlags
        {
            get { return /*read only*/ pduFlags; }
        }

		/// <summary>
        /// Sender telephone number length.
		/// </summary>
        public int SenderNumLength
        {
            get { return /*read only*/ senderNumLength; }
        }

        /// <summary>
        /// SMSSenderNumberType
        /// </summary>
        public NumberType SenderNumberType
        {
            get { return /*read only*/ senderNumberType; }
        }

		/// <summary>
		/// Sender telephone number.
		/// </summary>
		public string SenderNumber
        {
            get { 
				return senderNumber; 
			}
			set { 
				Altered();
				SetSenderNumber(value);
			}
        }
   
        /// <summary>
        /// Protocol identifier.
        /// </summary>
        public ProtocolIdentifier ProtocolIdentifier
        {
            get { return protocolIdentifier; }
            set { 
				Altered();
				protocolIdentifier = value; 
			}
        }

        /// <summary>
        /// Data code scheme.
        /// </summary>
        public DataCodingScheme DataCodingScheme
        {
            get { return dataCodingScheme; }
			set { 
				Altered();
				dataCodingScheme = value; 
			}
        }

        /// <summary>
        /// Timestamp.
        /// </summary>
        public DateTime Timestamp
        {
            get { return timestamp; }
			set {
				Altered();
				timestamp = value;
			}
        }

        /// <summary>
        /// User data length.
        /// </summary>
        public int UserDataLength
        {
            get { return /*read only*/ userDataLength; }
        }

		/// <summary>
		/// Message.
		/// </summary>
		public string Message
        {
			get { 
				return message; 
			}
			set {
				// Set first, so a message that is too long leaves the raw PDU in place.
				SetMessage(value);
				Altered();
			}
        }

		/// <summary>
		/// Raw PDU hex string.
		/// </summary>
		public string RawPDUData
        {
			get { return /*read only*/ rawPDUData; }
        }
       
        /// <summary>
        /// Get or sets, if available, this SMSMessage object's sender name.
        /// </summary>
        public string SenderName
        {
            get { return senderName; }
            set { senderName = value; }
        }

        /// <summary>
        /// Gets or sets the SMS memory index of the where this SMSMessage object is rerieved from.
        /// </summary>
        public int MessageMemoryIndex
        {
           get { return messageMemoryIndex; }
           set { messageMemoryIndex = value; }
        }

        /// <summary>
        /// Gets or sets the memory index within a particular SMS memory the SMS is stored.
        /// This member is valid only if the SMS memory type is set as "SM" and the modem type is GSM.
        /// </summary>
        public int MessageIndex
        {
           get { return messageIndex; }
           set { messageIndex = value; }
        }

        /// <summary>
        /// Gets or sets the memory store of the where this SMSMessage object is rerieved from.
        /// </summary>
        public SMSMemoryStore MessageMemoryStore
        {
           get { return messageMemoryStore; }
           set { messageMemoryStore = value; }
        }
    
        /// <summary>
		/// Indicates whether this message is valid or not.
		/// </summary>
        public bool IsValid
        {
            get { return isValid; }
        }
        #endregion

        /// <summary>
        /// This is a shallow copy: pduFlags stays shared with the original.
        /// </summary>
        public SMSMessage Clone() { 
            return (SMSMessage)this.MemberwiseClone();
        }

		internal void SetSMSCNumber(string number) {
			smscNumber = number;
			smscNumberType = SMSUtil.GetNumberType(number);
			// The length counts digits only, so "+123" gives 3.
			smscNumLength = number == null ? 0 : number.Replace("+", "").Length;
		}

		internal void SetSenderNumber(string number) {
			senderNumber = number;
			senderNumberType = SMSUtil.GetNumberType(number);
			senderNumLength = number == null ? 0 : number.Replace("+", "").Length;
		}

		internal void SetMessage(string message) {
			// Text longer than 160 characters is rejected, and the field is left unchanged.
			if(message.Length > Constant.MAX_MESSAGE_LENGTH) {
				throw new ArgumentException("message length must be < " + Constant.MAX_MESSAGE_LENGTH, "message");
			}
			this.message = message;
		}

		internal void SetRawPDUData(string rawPDUData, int userDataLength) {
			this.rawPDUData = rawPDUData;
			this.userDataLength = userDataLength;
			this.isValid = true;
		}

		/// <summary>
		/// Clears the raw PDU and sets the length to -1 on the first change only. It stays invalid
		/// until SetRawPDUData is called again.
		/// </summary>
		private void Altered() {
			if(this.IsValid) {
				this.rawPDUData = null;
				this.userDataLength = -1;
				this.isValid = false;
			}
		}
    }
}
