using System.Text.RegularExpressions;

namespace Evletia.SMSProcessor.Utility
{
	/// <summary>
	/// Checks on text.
	/// </summary>
	public class StringUtil
	{
		private static Regex ipAddressRegex = new Regex(@"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");
		private static Regex emailAddressRegex = new Regex(@"^[\w.+-]+@[\w-]+(\.[\w-]+)+$");

		/// <summary>
		/// Determines whether the whole text is an IPv4 address, such as 127.0.0.1.
		/// </summary>
		public static bool IsValidIPAddress(string text)
		{
			return ipAddressRegex.IsMatch(text);
		}

		/// <summary>
		/// Determines whether the whole text is an e-mail address, such as someone@example.com.
		/// </summary>
		public static bool IsValidEmailAddress(string text)
		{
			return emailAddressRegex.IsMatch(text);
		}
	}
}
