/*
 * Checks the SMS conversion code against fixed hex PDUs: a SUBMIT is encoded and parsed back, and
 * a DELIVER is decoded, then re-encoded after changes. The helpers for 7-bit text, phone numbers,
 * timestamps, TPDU length and memory-store names are tested on their own. None of these needs a
 * phone, so the class stays outside the Phone collection.
 */
using System;
using Evletia.SerialComm.Framework;
using Evletia.SerialComm.Framework.SMS;
using Xunit;

namespace Evletia.Tests.SerialComm
{
    public class PduTests
    {
        // SCA +4540000000, DELIVER, OA +4512345678, PID 0, DCS 0, 2026-12-14 17:50:20, 7 septets "abcdefg".
        private const string Deliver = "06915404000000" + "04" + "0A915421436587" + "00" + "00" + "62214171050200" + "07" + "61F1985C369F01";

        [Fact]
        public void SubmitIsEncodedAndParsedBack()
        {
            string hex = SMSConvert.EncodeTextMessageData(new PDUSubmit("+4512345678", "abcdefg"));
            Assert.Equal("0011000A9154214365870000AA0761F1985C369F01", hex);

            PDUSubmit parsed = new PDUSubmit(hex);
            Assert.Equal("+4512345678", parsed.DestNumber);
            Assert.Equal("abcdefg", parsed.Message);
        }

        [Theory]
        [InlineData("MYIP: 123456789", "0F")]
        [InlineData("hello world", "0B")]
        public void SubmitLengthCountsSeptets(string text, string udl)
        {
            string hex = SMSConvert.EncodeTextMessageData(new PDUSubmit("0123", text));
            // With the four-digit number 0123 the user data length sits at characters 20 and 21 of
            // the hex; it counts septets, so the 15 characters of MYIP: 123456789 give 0F and the
            // 11 of hello world give 0B.
            Assert.Equal(udl, hex.Substring(20, 2));
            Assert.Equal(text, new PDUSubmit(hex).Message);
        }

        [Fact]
        public void DeliverIsParsedAndDecoded()
        {
            SMSMessage sms = SMSConvert.DecodePDUData(new PDUDeliver(Deliver));
            Assert.Equal("abcdefg", sms.Message);
            Assert.Equal("+4512345678", sms.SenderNumber);
            Assert.Equal("+4540000000", sms.SmscNumber);
            Assert.Equal(new DateTime(2026, 12, 14, 17, 50, 20), sms.Timestamp);
            // UserDataLength counts septets, one for each of the seven letters.
            Assert.Equal(7, sms.UserDataLength);

            // Bit 4 of the type byte does not change the timestamp's seven octets.
            sms = SMSConvert.DecodePDUData(new PDUDeliver(Deliver.Substring(0, 14) + "14" + Deliver.Substring(16)));
            Assert.Equal("abcdefg", sms.Message);
            Assert.Equal(new DateTime(2026, 12, 14, 17, 50, 20), sms.Timestamp);
        }

        [Fact]
        public void DeliverRejectsOtherTypes()
        {
            Assert.Throws<ArgumentException>(() => new PDUDeliver("0011000A9154214365870000AA0761F1985C369F01"));
            Assert.Throws<ArgumentException>(() => new PDUDeliver("XYZ"));
            Assert.Throws<ArgumentException>(() => new PDUSubmit(Deliver));
        }

        [Fact]
        public void AlteredMessageIsReEncoded()
        {
            SMSMessage sms = SMSConvert.DecodePDUData(new PDUDeliver(Deliver));
            sms.Message = "hello world";
            // The PDU timestamp holds whole seconds, so the 678 ms are dropped on re-encoding, as
            // the decoded check below shows.
            sms.Timestamp = new DateTime(2026, 1, 2, 3, 4, 5, 678);
            // After the changes the message counts as not valid until ReEncodeSMSMessage builds a
            // new PDU for it.
            Assert.False(sms.IsValid);

            SMSMessage encoded = SMSConvert.ReEncodeSMSMessage(sms);
            Assert.True(encoded.IsValid);
            Assert.Equal(11, encoded.UserDataLength);

            SMSMessage decoded = SMSConvert.DecodePDUData(new PDUDeliver(encoded.RawPDUData));
            Assert.Equal("hello world", decoded.Message);
            Assert.Equal("+4512345678", decoded.SenderNumber);
            Assert.Equal("+4540000000", decoded.SmscNumber);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), decoded.Timestamp);
        }

        [Fact]
        public void TextIsPackedWithEscapes()
        {
            // The euro sign and [ each become the escape 27 followed by a second septet, and the
            // CJK character, in neither GSM table, becomes 0x3F, the septet of ?.
            Assert.Equal(new byte[] { 0x00, 0x02, 27, 0x65, 27, 0x3C, 0x3F, 0 }, SMSUtil.ConvertAsciiTo7bit("@$\u20AC[\u4E00"));
            Assert.Equal("61F1985C369F01", BitwiseOps.BytesToHexString(SMSUtil.Text2PDUConvert("abcdefg")));
            // With no length given, the seven octets hold 56 bits and are read as eight septets;
            // the zero padding in the last one becomes @, the character of septet 0.
            Assert.Equal("abcdefg@", SMSUtil.PDU2TextConvert("61F1985C369F01"));
            // a, {, b, } and the euro sign count 1+2+1+2+2 = 8 septets, since three of them are
            // escaped.
            Assert.Equal("08", SMSConvert.EncodeTextMessageData(new PDUSubmit("0123", "a{b}\u20AC")).Substring(20, 2));
        }

        [Fact]
        public void PhoneNumbersConvertBothWays()
        {
            Assert.Equal("0A915421436587", BitwiseOps.BytesToHexString(SMSUtil.ConvertPhoneNumberToByteFormat("+4512345678")));
            // Five digits are padded with F to fill the last octet, and a number without + gets
            // type 81 instead of 91.
            Assert.Equal("05812143F5", BitwiseOps.BytesToHexString(SMSUtil.ConvertPhoneNumberToByteFormat("12345")));
            // An empty number gives a zero length octet.
            Assert.Equal(0, SMSUtil.ConvertPhoneNumberToByteFormat("")[0]);
            Assert.Equal("12345", SMSUtil.ConvertByteFormatToPhoneNumber(SMSUtil.ConvertPhoneNumberToByteFormat("12345")));
            Assert.Equal("+4512345678", SMSUtil.ConvertByteFormatToPhoneNumber(BitwiseOps.HexStringToBytes("0A915421436587")));
            Assert.Equal(NumberType.Unknown, SMSUtil.ConvertByteToNumberType(0x80));
        }

        [Fact]
        public void TimestampsAndLengths()
        {
            byte[] stamp = SMSUtil.ConvertDateTimeToPDUTimestamp(new DateTime(2026, 12, 14, 17, 50, 20, 345));
            // The 345 ms are dropped and the time-zone octet is 00.
            Assert.Equal("62214171050200", BitwiseOps.BytesToHexString(stamp));
            Assert.Equal(new DateTime(2026, 12, 14, 17, 50, 20), SMSUtil.ConvertPDUTimestampToDateTime(stamp));
            // The seventh octet is the time zone, here UTC-5 (sign bit set), not part of the time.
            Assert.Equal(new DateTime(2026, 12, 14, 17, 50, 20), SMSUtil.ConvertPDUTimestampToDateTime(BitwiseOps.HexStringToBytes("6221417105020A")));
            // The SUBMIT hex is 21 octets, and dropping its first octet, a zero service-centre
            // length, leaves 20; the DELIVER is 32 octets, less the 6-octet service-centre address
            // and its length octet, leaving 25.
            Assert.Equal(20, SMSUtil.CalculateTPDLength("0011000A9154214365870000AA0761F1985C369F01"));
            Assert.Equal(25, SMSUtil.CalculateTPDLength(Deliver));
        }

        [Fact]
        public void MemoryStoreNames()
        {
            foreach (MemoryStore ms in Enum.GetValues(typeof(MemoryStore)))
            {
                // Every MemoryStore value must survive the trip to its string and back.
                Assert.Equal(ms, FrameworkUtil.StringToMemoryStore(FrameworkUtil.MemoryStoreToString(ms)));
            }
            Assert.Equal("SM", FrameworkUtil.SMSMemoryStoreToString(SMSMemoryStore.SimCard));
            Assert.Equal("ME", FrameworkUtil.SMSMemoryStoreToString(SMSMemoryStore.OnPhoneMemory));
            Assert.Equal(SMSMemoryStore.OnPhoneMemory, FrameworkUtil.StringToSMSMemoryStore("ME"));
            // A name that is not known falls back to Phonebook_SM.
            Assert.Equal(MemoryStore.Phonebook_SM, FrameworkUtil.StringToMemoryStore("xx"));
        }
    }
}
