using System;

namespace Evletia.SerialComm.Framework.SMS
{
	/// <summary>
	/// Parses an SMS-DELIVER hex string once, at construction, and then exposes each field as a
	/// read-only value.
	/// </summary>
	[Serializable]
	public class PDUDeliver
	{
        private byte[]               pduBytes;
        private byte[]               sca;
        private PDUTypeDeliver       pduTypeDeliver;
        private byte[]               oa;
        private ProtocolIdentifier   pid;
        private DataCodingScheme     dcs;
        private byte[]               scts;
        private byte                 udl;
        private byte[]               ud;

        private string rawPDUData       = null;
        private int    messageMemoryIndex = Constant.UNKNOWN_MESSAGEMEMORYINDEX;
        private int    messageIndex       = Constant.UNKNOWN_MESSAGEINDEX;

        /// <summary>
        /// Initialize a new instance of the <see cref="Evletia.SerialComm.Framework.SMS.PDUDeliver"/> class.
        /// </summary>
        /// <param name="rawPDUData">Raw data of the PDU.</param>
        /// <param name="messageMemoryIndex">Message memory index.</param>
        /// <param name="messageIndex">Message index.</param>
        public PDUDeliver(string rawPDUData, int messageMemoryIndex, int messageIndex)
        {
            this.rawPDUData         = rawPDUData;
            this.messageMemoryIndex = messageMemoryIndex;
            this.messageIndex       = messageIndex;

            SetData(this.rawPDUData);
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="Evletia.SerialComm.Framework.SMS.PDUDeliver"/> class.
        /// </summary>
        /// <param name="rawPDUData">Raw data of the PDU.</param>
        public PDUDeliver(string rawPDUData)
        {
            this.rawPDUData = rawPDUData;
            SetData(this.rawPDUData);
        }

        /// <summary>
        /// Raw data of the PDU.
        /// </summary>
        public string RawPDUData
        {
            get { return /*read-only*/ rawPDUData; }
        }
    
        /// <summary>
        /// Message memory index.
        /// </summary>
        public int MessageMemoryIndex
        {
            get { return /*read-only*/ messageMemoryIndex; }
        }

        /// <summary>
        /// Message index.
        /// </summary>
        public int MessageIndex
        {
            get { return /*read-only*/ messageIndex; }
        }

        /// <summary>
        /// SCA.
        /// </summary>
        public byte[] SCA
        {
            get { return /* read-only */ sca; }
        }
     
        /// <summary>
        /// PDU Type.
        /// </summary>
        public PDUTypeDeliver PDUType
        {
            get { return /* read-only */ pduTypeDeliver; }
        }

        /// <summary>
        /// OA.
        /// </summary>
        public byte[] OA
        {
            get { return /* read-only */ oa; }
        }

        /// <summary>
        /// PID
        /// </summary>
        public ProtocolIdentifier PID
        {
            get { return /* read-only */ pid; }
        }
       
        /// <summary>
        /// Data Coding Scheme.
        /// </summary>
        public DataCodingScheme DCS
        {
            get { return /* read-only */ dcs; }
        }
      
        /// <summary>
        /// Service Center Timestamp.
        /// </summary>
        public byte[] SCTS
        {
            get { return /* read-only */ scts; }
        }
   
        /// <summary>
        /// User Data Length.
        /// </summary>
        public byte UDL
        {
            get { return /* read-only */ udl; }
        }

        /// <summary>
        /// User Data.
        /// </summary>
        public byte[] UD
        {
            get { return /* read-only */ ud; }
        }
        
        /// <summary>
        /// Fields are read in order, and each offset depends on the one before it, so a wrong
        /// length here shifts every later field.
        /// </summary>
        private void SetData(string pduFormat)
        {
            // the string must be in hex format
            if (!SMSUtil.IsHexString(pduFormat)) {
                throw new ArgumentException("String must be Hex format", "pduFormat");
            }

            int currentLocation = 0;
            pduBytes = BitwiseOps.HexStringToBytes(pduFormat);

            // The first byte is the SCA length in octets. Zero means no service centre address
            // follows, so only the length byte is kept.
            if (pduBytes[0] > 0) {
                sca = new byte[pduBytes[0]+1];   // lenght of the address + 1 for the first length byte
                BitwiseOps.MergeByteArrays(sca, 0, pduBytes, 0, sca.Length);
            } else {
                sca = new byte[1];
            }

            currentLocation = sca.Length;

            // The type byte always sits right after the SCA. Its MTI bits must say Deliver, or
            // this PDU is rejected.
            pduTypeDeliver = new PDUTypeDeliver(pduBytes[currentLocation++]);
     
            if (pduTypeDeliver.MTI != MessageTypeIndicator.Deliver) {
                throw new ArgumentException("hex string is NOT SMS Type: DELIVER", "string pduFormat");
            }

            if (pduBytes[currentLocation] > 0) {
                // The OA length counts digits, not octets. An odd count rounds up to a whole
                // octet, then 2 more bytes are added for the length and type bytes. For example,
                // 11 digits gives 5 + 1 + 2 = 8 bytes.
                oa = new byte[(pduBytes[currentLocation] / 2) + (pduBytes[currentLocation] % 2) + 2];
                BitwiseOps.MergeByteArrays(oa, 0, pduBytes, currentLocation, oa.Length);
            } else {
                // With a zero-digit address, the length byte and type byte are still present.
                oa = new byte[2];
            }

            currentLocation += oa.Length;
 
            pid = (ProtocolIdentifier)pduBytes[currentLocation++];
            dcs = (DataCodingScheme)pduBytes[currentLocation++];

            // The service centre timestamp is always 7 bytes; a DELIVER has no VPF bits.
            scts = new byte[7];
            BitwiseOps.MergeByteArrays(scts, 0, pduBytes, currentLocation, scts.Length);
            currentLocation += scts.Length;
      
            // The UDL byte is stored as read. UD below takes every remaining byte, not UDL bytes.
            udl = pduBytes[currentLocation++];

            // the length of the user data is the length of the PDU minus the current location
            ud = new byte[pduBytes.Length - currentLocation];
            BitwiseOps.MergeByteArrays(ud, 0, pduBytes, currentLocation, ud.Length);
        }
    }
}
