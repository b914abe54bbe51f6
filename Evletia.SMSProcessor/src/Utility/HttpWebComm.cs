using System.IO;
using System.Net;

namespace Evletia.SMSProcessor.Utility
{
	/// <summary>
	/// Fetches web pages.
	/// </summary>
	public class HttpWebComm
	{
		/// <summary>
		/// Gets the body of the page at the given URL.
		/// </summary>
		/// <param name="url">The page's URL</param>
		/// <returns>The page's body as text</returns>
		public string GetUrl(string url)
		{
			WebRequest request = WebRequest.Create(url);
			using (WebResponse response = request.GetResponse())
			{
				StreamReader reader = new StreamReader(response.GetResponseStream());
				return reader.ReadToEnd();
			}
		}
	}
}
