namespace Evletia.SerialComm.Framework.SMS
{
    /// <summary>
    /// Lookup tables between characters and the GSM 7-bit default alphabet (3GPP TS 23.038).
    /// </summary>
    public class Ascii
    {
        /// <summary>
        /// The default alphabet, one character a septet from 0x00 to 0x7F; 0x1B is the escape septet.
        /// </summary>
        private const string DefaultAlphabet =
            "@\u00A3$\u00A5\u00E8\u00E9\u00F9\u00EC\u00F2\u00C7\n\u00D8\u00F8\r\u00C5\u00E5" +
            "\u0394_\u03A6\u0393\u039B\u03A9\u03A0\u03A8\u03A3\u0398\u039E\u001B\u00C6\u00E6\u00DF\u00C9" +
            " !\"#\u00A4%&'()*+,-./0123456789:;<=>?" +
            "\u00A1ABCDEFGHIJKLMNOPQRSTUVWXYZ\u00C4\u00D6\u00D1\u00DC\u00A7" +
            "\u00BFabcdefghijklmnopqrstuvwxyz\u00E4\u00F6\u00F1\u00FC\u00E0";

        /// <summary>
        /// The extension table: each character here is sent as the escape septet followed by the
        /// septet at the same place in ExtensionSeptets.
        /// </summary>
        private const string ExtensionCharacters = "\f^{}\\[~]|\u20AC";
        private static readonly int[] ExtensionSeptets = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };

        /// <summary>
        /// Character code for each septet of the default alphabet.
        /// </summary>
        public static readonly int[] lookup_ascii7to8 = new int[128];

        /// <summary>
        /// Septet for each character code; a value of 256 or more means the escape septet 27
        /// followed by value - 256. Characters outside the alphabet become '?'.
        /// </summary>
        public static readonly int[] lookup_ascii8to7 = new int[char.MaxValue + 1];

        static Ascii()
        {
            for (int i = 0; i < lookup_ascii8to7.Length; i++) {
                lookup_ascii8to7[i] = DefaultAlphabet.IndexOf('?');
            }
            for (int i = 0; i < DefaultAlphabet.Length; i++) {
                lookup_ascii7to8[i] = DefaultAlphabet[i];
                lookup_ascii8to7[DefaultAlphabet[i]] = i;
            }
            for (int i = 0; i < ExtensionCharacters.Length; i++) {
                lookup_ascii8to7[ExtensionCharacters[i]] = 256 + ExtensionSeptets[i];
            }
        }
    }
}
