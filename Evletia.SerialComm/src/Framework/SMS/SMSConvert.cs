using System;

namespace Evletia.SerialComm.Framework.SMS
{
    /// <summary>
    /// Handles conversion of SMS PDU data.
    /// </summary>
    public class SMSConvert
	{
        #region Public Methods

        /// <summary>
		/// Returns a new copy of the given SMSMessage object with PDU data.
		/// This new copy has converted/re-encoded values from the given SMSMessage object.
		/// </summary>
		/// <param name="msg">An SMSMessage object with a decoded PDU data.</param>
		/// <returns>An SMSMessage object with converted/re-encoded PDU data.</returns>
		public static SMSMessage ReEncodeSMSMessage(SMSMessage msg)
		{
            // work with a copy of this message
            SMSMessage smsMessage = msg.Clone();

            // Rebuilds the hex from the original msg's fields and stores it on the clone, which
            // also marks the clone valid again.
            int newMsgLength = 0;
            smsMessage.SetRawPDUData(CreatePDUMessage(msg, out newMsgLength), newMsgLength);
            
            return smsMessage;
		}

        /// <summary>
        /// Creates a PDU message for the given SMSMessage object.
        /// </summary>
        /// <param name="msg">SMSMessage object</param>
        /// <param name="userDataLength">Out SMSMessage userDataLength</param>
        /// <returns>PDU hex string</returns>
        private static string CreatePDUMessage(SMSMessage msg, out int userDataLength)
        {
            // Writes the DELIVER layout in order: SCA, type, sender, PID, DCS, timestamp, UDL, UD.
            string pdu               = "";
            byte[] smscNumByteFormat = SMSUtil.ConvertPhoneNumberToByteFormat(msg.SmscNumber);
            byte[] senderNumByteFormat = SMSUtil.ConvertPhoneNumberToByteFormat(msg.SenderNumber);
            byte[] messageByteFormat = SMSUtil.Text2PDUConvert(msg.Message);
            byte[] timestamp         = SMSUtil.ConvertDateTimeToPDUTimestamp(msg.Timestamp);

            if (smscNumByteFormat[0] != 0) {
                // Rewrites the SCA length byte as an octet count that includes the type byte.
                smscNumByteFormat[0] = (byte)(smscNumByteFormat.Length - 1);
            }
      
            pdu += BitwiseOps.BytesToHexString(smscNumByteFormat);
            pdu += SMSUtil.Int2HexString(msg.PDUFlags.pduType);
            pdu += BitwiseOps.BytesToHexString(senderNumByteFormat);
            pdu += SMSUtil.Int2HexString((byte)msg.ProtocolIdentifier);
            pdu += SMSUtil.Int2HexString((byte)msg.DataCodingScheme);
            pdu += BitwiseOps.BytesToHexString(timestamp);
			// The user data length counts septets, escape septets included.
			userDataLength = SMSUtil.ConvertAsciiTo7bit(msg.Message).Length - 1;
            pdu += SMSUtil.Int2HexString(userDataLength); // User data length, including any headers
            pdu += BitwiseOps.BytesToHexString(messageByteFormat);
            
            return pdu;
        }

        /// <summary>
        /// Decodes the given raw pdu data into an SMSMessage.
        /// </summary>
        /// <param name="pduDeliver">PDUDeliver object with raw pdu data</param>
        /// <returns>SMSMessage</returns>
        public static SMSMessage DecodePDUData(PDUDeliver pduDeliver)
        {
            // userDataLength comes from the parsed UDL byte, not from the decoded text.
            SMSMessage sms = new SMSMessage(pduDeliver.RawPDUData, pduDeliver.UDL);
            sms.messageMemoryIndex = pduDeliver.MessageMemoryIndex;
            sms.messageIndex       = pduDeliver.MessageIndex;

            sms.SetSMSCNumber(SMSUtil.ConvertByteFormatToPhoneNumber(pduDeliver.SCA));
            sms.SetSenderNumber(SMSUtil.ConvertByteFormatToPhoneNumber(pduDeliver.OA));
            // Shares the PDUDeliver's flag object rather than copying it.
            sms.pduFlags          = pduDeliver.PDUType;
            sms.protocolIdentifier= pduDeliver.PID;
            sms.dataCodingScheme  = pduDeliver.DCS;
            sms.timestamp         = SMSUtil.ConvertPDUTimestampToDateTime(pduDeliver.SCTS);
            // UDL counts septets, so the padding bits of the last octet are not taken as text.
            sms.SetMessage(SMSUtil.PDU2TextConvert(pduDeliver.UD).Substring(0, pduDeliver.UDL));
            
            return sms;
        }

        /// <summary>
        /// Encodes the given SmsSubmitPdu to PDU format.
        /// </summary>
        /// <param name="pduSubmit">PDUSubmit object</param>
        /// <returns>PDU hex string</returns>
        public static string EncodeTextMessageData(PDUSubmit pduSubmit)
        {
            byte[] SMSCNumber        = SMSUtil.ConvertPhoneNumberToByteFormat(pduSubmit.SmscNumber);
            byte[] DestinationNumber = SMSUtil.ConvertPhoneNumberToByteFormat(pduSubmit.DestNumber);
            byte[] UserData          = SMSUtil.Text2PDUConvert(pduSubmit.Message);
            // The septet count; ConvertAsciiTo7bit adds one trailing zero septet.
            byte UserDataLength      = (byte)(SMSUtil.ConvertAsciiTo7bit(pduSubmit.Message).Length - 1);

            if (SMSCNumber[0] == 0) {
                // An empty SMSC becomes a single zero byte, so the modem uses its stored SMSC.
                SMSCNumber = new byte[1];
            } else {
                SMSCNumber[0] = (byte)(SMSCNumber.Length - 1);
            }

            // The 5 extra bytes are type, MR, PID, DCS and UDL, each a single byte. The order
            // below must match this sizing.
            int totallenth = SMSCNumber.Length + DestinationNumber.Length +
                             pduSubmit.VP.Length + UserData.Length + 5;

            byte[] data = new byte[totallenth];
            int currentLocation = 0;

            #region Packet Sequence

            BitwiseOps.MergeByteArrays(data, currentLocation, SMSCNumber);
            currentLocation += SMSCNumber.Length;
            BitwiseOps.MergeByteArrays(data, currentLocation, pduSubmit.PduTypeSubmit.pduType);
            currentLocation++;
            BitwiseOps.MergeByteArrays(data, currentLocation, pduSubmit.MR);
            currentLocation++;
            BitwiseOps.MergeByteArrays(data, currentLocation, DestinationNumber);
            currentLocation += DestinationNumber.Length;
            BitwiseOps.MergeByteArrays(data, currentLocation, (byte)pduSubmit.PID);
            currentLocation++;
            BitwiseOps.MergeByteArrays(data, currentLocation, (byte)pduSubmit.DCS);
            currentLocation++;
            BitwiseOps.MergeByteArrays(data, currentLocation, pduSubmit.VP);
            currentLocation += pduSubmit.VP.Length;
            BitwiseOps.MergeByteArrays(data, currentLocation, UserDataLength);
            currentLocation++;
            BitwiseOps.MergeByteArrays(data, currentLocation, UserData);
            currentLocation += UserData.Length;
            #endregion Packet Sequence

            return BitwiseOps.BytesToHexString(data);
        }

        #endregion
    }
}
