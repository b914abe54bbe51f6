/*
 * Holds the fields of an SMS SUBMIT PDU. It is either built from numbers and text, or parsed from
 * a hex PDU string by SetData. SMSConvert.EncodeTextMessageData reads these properties in PDU
 * order to write the hex string. When numbers are given as strings, their types come from a
 * leading '+'. When a PDU is parsed, they come from the address type byte.
 */
using System;

namespace Evletia.SerialComm.Framework.SMS
{
	[Serializable]
	public class PDUSubmit
	{
        private string               destNumber;
        private string               message;
        private NumberType           destNumberType;
        private string               smscNumber     = "";
        private NumberType           smscNumberType = NumberType.Unknown; 
        /// <summary>
        /// With 0x11, MTI is 0x11 &amp; 3 = 1 (Submit) and VPF is (0x11 &gt;&gt; 3) &amp; 3 = 2
        /// (Relative), so the default type expects a one-byte validity period.
        /// </summary>
        private PDUTypeSubmit        pduTypeSubmit = new PDUTypeSubmit(0x11);
        private byte                 mr             = 0x00;
        private ProtocolIdentifier   pid            = ProtocolIdentifier.Message;
        private DataCodingScheme     dcs            = DataCodingScheme.DefaultAlphabet_7bit;
        /// <summary>
        /// One byte, matching the Relative VPF in the default PDU type.
        /// </summary>
        private byte[]               vp             = { 0xAA }; // Set the maximum valid time

        public PDUSubmit(string smscNumber, string destNumber, string message)
        {
            this.smscNumber = smscNumber;
            this.destNumber = destNumber;
            this.message    = message;
            this.destNumberType = SMSUtil.GetNumberType(destNumber);
            this.smscNumberType = SMSUtil.GetNumberType(smscNumber);
        }
 
        /// <summary>
        /// The SMSC number stays "", which EncodeTextMessageData writes as a single zero length
        /// byte.
        /// </summary>
        public PDUSubmit(string destNumber, string message)
        {
            this.destNumber = destNumber;
            this.message    = message;
            this.destNumberType = SMSUtil.GetNumberType(destNumber);
        }

        /// <summary>
        /// Every field comes from SetData. It throws ArgumentException for non-hex input or a PDU
        /// that is not a SUBMIT.
        /// </summary>
        public PDUSubmit(string hexPDUString)
        {
            SetData(hexPDUString);
        }

        #region Properties

        /// <summary>
        /// SCA
        /// </summary>
        public string SmscNumber
        {
           get { return /*read only*/ smscNumber; }
        }

        /// <summary>
        /// SMSCNumberType
        /// </summary>
        public NumberType SmscNumberType
        {
           get { return smscNumberType; }
           // EncodeTextMessageData derives the written type byte from the number's '+' and does
           // not read this property.
           set { smscNumberType = value; }
        }

        /// <summary>
        /// Destination Number
        /// </summary>
        public string DestNumber
        {
           get { return /*read only*/ destNumber; }
        }

        /// <summary>
        /// Destination Number Type
        /// </summary>
        public NumberType DestNumberType
        {
           get { return destNumberType; }
           set { destNumberType = value; }
        }
           
        /// <summary>
        /// User Data
        /// </summary>
        public string Message
        {
           get { return message; }
           // Unlike SMSMessage, no length limit is checked here.
           set { message = value; }
        }
           
        /// <summary>
        /// PDU Type Submit
        /// </summary>
        public PDUTypeSubmit PduTypeSubmit
        {
           get { return /*read only*/ pduTypeSubmit; }
        }
           
        /// <summary>
        /// MR Message Reference
        /// </summary>
        public byte MR
        {
           get { return mr; }
           set { mr = value; }
        }
           
        /// <summary>
        /// PID Protocol IDentifier
        /// </summary>
        public ProtocolIdentifier PID
        {
           get { return pid; }
           set { pid = value; }
        }
           
        /// <summary>
        /// Data Coding Scheme
        /// </summary>
        public DataCodingScheme DCS
        {
           get { return dcs; }
           set { dcs = value; }
        }

        /// <summary>
        /// VP Validity Period
        /// </summary>
        public byte[] VP
        {
           get { return vp; }
           // Setting this does not change VPF in PduTypeSubmit, so the caller keeps the two
           // consistent.
           set { vp = value; }
        }
        #endregion

        private void SetData(string pduFormat)
        {
            // the string must be in hex format
            if (!SMSUtil.IsHexString(pduFormat)) {
                throw new ArgumentException("String must be Hex format", "pduFormat");
            }

            int currentLocation = 0;
            byte[] tempData = BitwiseOps.HexStringToBytes(pduFormat);
      
            // The SMSC length counts octets after itself. For example, 07 gives an 8-byte address
            // with the type byte at smsc[1].
            if (tempData[0] > 0) {
                byte[] smsc = new byte[tempData[0] + 1];   // length of the address + 1 for the first length byte
                BitwiseOps.MergeByteArrays(smsc, 0, tempData, 0, smsc.Length);
                smscNumber = SMSUtil.ConvertByteFormatToPhoneNumber(smsc);
                smscNumberType = SMSUtil.ConvertByteToNumberType(smsc[1]);
                currentLocation = smsc.Length;
            } else {
                smscNumber = "";
                smscNumberType = NumberType.Unknown;
                // An empty SMSC takes only its length byte.
                currentLocation++;
            }
 
            // This byte's VPF later decides how many validity period bytes follow.
            pduTypeSubmit = new PDUTypeSubmit(tempData[currentLocation++]);
            if (pduTypeSubmit.MTI != MessageTypeIndicator.Submit) {
                throw new ArgumentException("hex string is NOT SMS Type: SUBMIT", "pduFormat");
            }

            mr = tempData[currentLocation++];
    
            if (tempData[currentLocation] > 0) {
                // The destination length counts digits, so the byte count is ceil(digits / 2) plus
                // the length and type bytes. For example, 11 digits give 6 + 2 = 8 bytes.
                byte[] destination = new byte[(tempData[currentLocation] / 2) + (tempData[currentLocation] % 2) + 2];
                BitwiseOps.MergeByteArrays(destination, 0, tempData, currentLocation, destination.Length);
                destNumber = SMSUtil.ConvertByteFormatToPhoneNumber(destination);
                destNumberType = SMSUtil.ConvertByteToNumberType(destination[1]);
                currentLocation += destination.Length;
            } else {
                // destNumberType is not set here, so it keeps its default of Unknown.
                destNumber = "";
                currentLocation++;
            }
   
            pid = (ProtocolIdentifier)tempData[currentLocation++];
            dcs = (DataCodingScheme)tempData[currentLocation++];
      
            if (pduTypeSubmit.VPF != ValidityPeriodFormat.NotPresent)
            {
                // Relative uses one byte; Absolute and Reserved both take 7.
                vp = new byte[(pduTypeSubmit.VPF == ValidityPeriodFormat.Relative ? 1 : 7)];
                BitwiseOps.MergeByteArrays(vp, 0, tempData, currentLocation, vp.Length);
                currentLocation += vp.Length;
            } else {
                vp = new byte[0];
            }

            // UDL counts septets: only the octets that hold them are copied, and only udl
            // characters are kept. Any trailing bytes are ignored.
            int udl = tempData[currentLocation++];
            // The septets are packed 7 bits each. For example, udl 7 gives (49 + 7) / 8 = 7
            // octets, and udl 10 gives 77 / 8 = 9 octets.
            byte[] ud = new byte[(udl * 7 + 7) / 8];

            BitwiseOps.MergeByteArrays(ud, 0, tempData, currentLocation, ud.Length);
            // Seven octets decode to 8 characters. With udl 7, Substring drops the last character,
            // which is made only of padding bits.
            message = SMSUtil.PDU2TextConvert(ud).Substring(0, udl);
        }
    }
}
