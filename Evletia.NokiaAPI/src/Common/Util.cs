/*
 * Judges a phone reply successful when it ends with an expected token, by default "OK\r\n".
 */
using System;

namespace Evletia.NokiaAPI.Common {
	internal class Util {
		public static bool CheckResponseOK(ref string response){
			return CheckResponseOK(ref response, "OK\r\n");
		}
		public static bool CheckResponseOK(ref string response, string expectedEndToken){
			// Only the ending counts, so a reply with text after "OK\r\n" returns false.
			return response.EndsWith(expectedEndToken);
		}
	}
}
