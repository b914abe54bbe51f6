using System;

namespace Evletia.SerialComm.Framework.SMS
{
    /// <summary>
    /// Byte and hex string helpers used when building and parsing PDU data.
    /// </summary>
    public class BitwiseOps
    {
        /// <summary>
        /// Converts a hex string, two digits a byte, to its bytes.
        /// </summary>
        /// <param name="hexString">Hex string with an even number of digits</param>
        /// <returns>The bytes the string stands for</returns>
        public static byte[] HexStringToBytes(string hexString)
        {
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++) {
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Converts bytes to an upper case hex string, two digits a byte.
        /// </summary>
        /// <param name="bytes">The bytes to convert</param>
        /// <returns>Hex string</returns>
        public static string BytesToHexString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// Copies length bytes of source, from sourceIndex on, into destination at destinationIndex.
        /// </summary>
        public static void MergeByteArrays(byte[] destination, int destinationIndex, byte[] source, int sourceIndex, int length)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }

        /// <summary>
        /// Copies the whole of source into destination at destinationIndex.
        /// </summary>
        public static void MergeByteArrays(byte[] destination, int destinationIndex, byte[] source)
        {
            MergeByteArrays(destination, destinationIndex, source, 0, source.Length);
        }

        /// <summary>
        /// Puts a single byte into destination at destinationIndex.
        /// </summary>
        public static void MergeByteArrays(byte[] destination, int destinationIndex, byte value)
        {
            destination[destinationIndex] = value;
        }

        /// <summary>
        /// Swaps the high and low nibble of every byte in place, for example 0x21 becomes 0x12.
        /// </summary>
        /// <param name="bytes">The bytes to change</param>
        public static void SwitchNibbles(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++) {
                bytes[i] = (byte)((bytes[i] << 4) | (bytes[i] >> 4));
            }
        }
    }
}
