namespace Evletia.SerialComm.Framework.SMS
{
	using System;
	using System.Text.RegularExpressions;

	/// <summary>
	/// SMS-related utility class to support such processes as converting to a PDU-mode, text message
	/// , etc.
	/// </summary>
	public class SMSUtil
	{
		#region Defines/Constants/Type Definitions/Structures

        // matches non-empty hex strings. I prefer not to allow empty hex strings
        private static Regex isHexStringRegex = new Regex("^[A-Fa-f0-9]+$", RegexOptions.Compiled);
        #endregion Defines/Constants/Type Definitions/Structures
		


		#region Public Methods
        /// <summary>
        /// Determines whether the given hex string is a valid hex string.
        /// </summary>
        /// <param name="inputString">Input string.</param>
        /// <returns>
        /// <c>true</c> if is hex string the specified inputString; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsHexString(string inputString)
		{
			// Empty input fails because of the +.
			return isHexStringRegex.Match(inputString).Success;
		}

        /// <summary>
        /// Gets the type of the number.
        /// </summary>
        /// <param name="number">Number.</param>
        /// <returns>Number type.</returns>
        public static NumberType GetNumberType(string number)
        {
            if (number == null || number == "") {
                return NumberType.Unknown;
            }
            // Only a leading '+' counts as International.
            return number[0] == '+' ? NumberType.International : NumberType.Local;
        }

        /// <summary>
        /// Converts integer to hex string.
        /// </summary>
        /// <param name="num">Integer</param>
        /// <returns>Hex string.</returns>
        public static string Int2HexString(int num)
        {
            // Accepts 0 to 255 and always emits two uppercase digits, for example 10 becomes "0A".
            if (num < 0 || num > 0xFF) {
                throw new ArgumentException("num must be > 0 and < 256", "num");
            }
   
            return string.Format("{0:X2}", num);
        }

        /// <summary>
        /// Converts integer type code to Framework.NumberType
        /// </summary>
        /// <param name="numberTypeCode">Number type code</param>
        /// <returns>Framework.NumberType</returns>
        public static NumberType ConvertByteToNumberType(byte numberTypeCode)
        {
            switch (numberTypeCode) {
                // Only these four type bytes are recognised. Any other byte maps to Unknown.
                case 0x81:
                case 0xA1:
                    return NumberType.Local;
                case 0x91:
                case 0xB3:
                    return NumberType.International;     
                default:
                    return NumberType.Unknown;
            }
        }


        /// <summary>
        /// Converts from PDUtype phonenumber to standard phonenumber readable by humans.
        /// </summary>
        /// <param name="byteFormat">The phonenumber in PDU format</param>
        /// <returns>A string with the converted phonenumber</returns>
        public static string ConvertByteFormatToPhoneNumber(byte[] byteFormat)
        {
            // A zero length byte means an empty address.
            if (byteFormat[0] == 0x0) {
                return "";
            }

            NumberType addresstype = ConvertByteToNumberType(byteFormat[1]);

            // Skips the length and type bytes. The rest are swapped BCD digits, and the padding
            // nibble F is dropped.
            byte[] changedNumberBytes = new byte[byteFormat.Length - 2];
            BitwiseOps.MergeByteArrays(changedNumberBytes, 0, byteFormat, 2, changedNumberBytes.Length);

            BitwiseOps.SwitchNibbles(changedNumberBytes);
            string returnString = BitwiseOps.BytesToHexString(changedNumberBytes);
            returnString = returnString.Replace("F", "");
   
            if (addresstype == NumberType.International) {
                return "+" + returnString;
            } else {
                return returnString;
            }
        }

        /// <summary>
        /// Converts a standard phonenumber to PDU format: the digit count, the type byte (0x91 for
        /// a leading '+', else 0x81) and the swapped digits, padded with F.
        /// </summary>
        /// <param name="phoneNumber">The phonenumber to convert</param>
        /// <returns>The phonenumber in PDU format; a single 0 byte for an empty number</returns>
        public static byte[] ConvertPhoneNumberToByteFormat(string phoneNumber)
        {
            if (phoneNumber == null || phoneNumber == "") {
                return new byte[1];
            }

            string digits = phoneNumber.Replace("+", "");
            byte[] numberBytes = BitwiseOps.HexStringToBytes(digits.Length % 2 == 0 ? digits : digits + "F");
            BitwiseOps.SwitchNibbles(numberBytes);

            byte[] byteFormat = new byte[numberBytes.Length + 2];
            byteFormat[0] = (byte)digits.Length;
            byteFormat[1] = (byte)GetNumberType(phoneNumber);
            BitwiseOps.MergeByteArrays(byteFormat, 2, numberBytes);
            return byteFormat;
        }

        /// <summary>
        /// Calculates the length of the PDU data
        /// </summary>
        /// <param name="pduData"></param>
        /// <returns>int</returns>
        public static int CalculateTPDLength(byte[] pduData)
        {
            // Subtracts the SCA block, its length byte plus its octets, giving the TPDU length
            // used by AT+CMGS.
            int scaLength = pduData[0] + 1;
            return pduData.Length - scaLength;
        }

        /// <summary>
        /// Calculates the length of the PDU data
        /// </summary>
        /// <param name="pduData"></param>
        /// <returns>int</returns>
        public static int CalculateTPDLength(string pduHexString)
        {
            return CalculateTPDLength(BitwiseOps.HexStringToBytes(pduHexString));
        }

        /// <summary>
        /// Converts the .NET date format to PDU timestamp format.
        /// </summary>
        /// <param name="datetime">System.DateTime</param>
        /// <returns></returns>
        public static byte[] ConvertDateTimeToPDUTimestamp(DateTime datetime)
        {
            // The digits are yyMMddHHmmss plus the time zone "00", as a DateTime holds none.
            byte[] timestampbytes = BitwiseOps.HexStringToBytes(datetime.ToString("yyMMddHHmmss") + "00");

            BitwiseOps.SwitchNibbles(timestampbytes);

            return timestampbytes;
        }

        /// <summary>
        /// Converts a PDU timestamp date format string to .NET DateTime.
        /// </summary>
        /// <param name="dateString">The PDU timestmp string</param>
        /// <returns></returns>
        public static DateTime ConvertPDUTimestampToDateTime(byte[] dateBytes)
        {
            // don't change the given array
            byte[] swapedBytes = new byte[dateBytes.Length];
            Array.Copy(dateBytes, swapedBytes, swapedBytes.Length);
			
            BitwiseOps.SwitchNibbles(swapedBytes);

            // Expects at least 12 digits. The year is taken as 2000 + YY.
            return ConvertPDUTimestampToDateTime(BitwiseOps.BytesToHexString(swapedBytes));
        }

        /// <summary>
        /// Converts a PDU timestamp date format string to .NET DateTime.
        /// </summary>
        /// <param name="dateString">The PDU timestmp string.</param>
        public static DateTime ConvertPDUTimestampToDateTime(string dateString)
        {
            // The seventh pair is the time zone, which a DateTime does not hold, so it is not read.
            return new DateTime(2000 + int.Parse(dateString.Substring(0, 2)), int.Parse(dateString.Substring(2, 2)), int.Parse(dateString.Substring(4, 2)), int.Parse(dateString.Substring(6, 2)), int.Parse(dateString.Substring(8, 2)), int.Parse(dateString.Substring(10, 2)));
        }

        /// <summary>
        /// Converts a PDU hex string to text.
        /// </summary>
        /// <param name="hexString">PDU hex string</param>
        /// <returns>Converted text</returns>
        public static string PDU2TextConvert(string hexString)
        {
            byte[] bytes = BitwiseOps.HexStringToBytes(hexString);
			return SMSUtil.PDU2TextConvert(bytes);
        }

        /// <summary>
        /// Converts a PDU byte array to text.
        /// </summary>
        /// <param name="bytes">PDU bytes</param>
        /// <returns>Converted text</returns>
        public static string PDU2TextConvert(byte[] bytes)
        {
            return PDU2TextConvert(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Converts a PDU byte array to text.
        /// </summary>
        /// <param name="bytes">PDU bytes</param>
        /// <param name="index">The offset into the array at which to begin using data</param>
        /// <param name="count">The maximum number of bytes to use</param>
        /// <returns>Converted text</returns>
        public static string PDU2TextConvert(byte[] bytes, int index, int count)
        {
            // Unpacks 7-bit septets. Every 7 octets give 8 characters, which is why octet 6 of
            // each group writes two.
            int i = 0;
            int writeIndex = 0;
            byte[] tempStore = new byte[count];
            // Sized at 2 * count + 1, which is more than the 8/7 growth needs.
            byte[] newData = new byte[tempStore.Length * 2 + 1];
            Array.Copy(bytes, index, tempStore, 0, count);
			
            for (i = 0; i < tempStore.Length; i++) {
                if (i % 7 == 0) {
                    newData[writeIndex++] = (byte)(tempStore[i] & 127);
                } else if (i % 7 == 6) {
                    newData[writeIndex++] = (byte)(((tempStore[i] << 6)
                        | ((tempStore[i - 1] >> 2))) & 127);

                    newData[writeIndex++] = (byte)((tempStore[i] >> 1) & 127);
                } else {
                    newData[writeIndex++] = (byte)((tempStore[i] << (i % 7)
                        | (tempStore[i - 1] >> (8 - (i % 7)))) & 127);
                }
            }

            string returnString = "";

            for (int j = 0; j < writeIndex; j++) {
                // Maps each GSM septet back to a character through the lookup table.
                returnString += (char)Ascii.lookup_ascii7to8[newData[j]];
            }

            return returnString;
        }

        /// <summary>
        /// Converts a 8-bit ASCII to a 7-bit hex string.
        /// </summary>
        /// <param name="str">A line of text</param>
        /// <returns>A byte array of 7-bit ASCII characters.</returns>
        public static byte[] ConvertAsciiTo7bit(string data)
        {
            int i = 0;
			int j = 0;
            int escapeCount = 0;
            foreach (char c in data) {
                // Table values of 256 or more need an escape byte, so each such character takes 2
                // septets.
                if (Ascii.lookup_ascii8to7[c] >= 256) {
                    escapeCount++;
                }
            }
            // The +1 leaves a trailing zero septet, which gives the packing loop below a next byte
            // to read at the end.
            byte[] byteStore = new byte[data.Length + escapeCount + 1];
            char[] charStore = data.ToCharArray();

            while (i < charStore.Length) {
                if (Ascii.lookup_ascii8to7[charStore[i]] < 256) {
                    byteStore[j++] = (byte)Math.Abs(Ascii.lookup_ascii8to7[charStore[i++]]);
                } else {
                    // 27 is the escape prefix. The second byte is the table value minus 256.
                    byteStore[j++] = 27;
                    byteStore[j++] = (byte)(Ascii.lookup_ascii8to7[charStore[i++]] - 256);
                }
            }

            return byteStore;
        }



        /// <summary>
        /// Converts a line of text to PDU format.
        /// </summary>
        /// <param name="str">A line of text</param>
        /// <returns>Converted hex string</returns>
        public static byte[] Text2PDUConvert(string data)
        {
            int i = 0;
            int j = 0;
            byte[] storeByte7bit = ConvertAsciiTo7bit(data);
            byte[] returnByte = new byte[storeByte7bit.Length];

            // Packs septets into octets. On every 7th output, i advances twice because that septet
            // was fully absorbed into the previous ones.
            while (i < (storeByte7bit.Length - 1)) {
                returnByte[j] = (byte)((storeByte7bit[i] >> (j % 7)
                    & 127) | (storeByte7bit[i + 1] << (7 - (j % 7))) & 255);

                if (j % 7 == 6) {
                    i++;
                }

                i++;
                j++;
            }

            byte[] b = new byte[j];
            Array.Copy(returnByte, b, j);
            return b;
        }
        #endregion
	}
}
