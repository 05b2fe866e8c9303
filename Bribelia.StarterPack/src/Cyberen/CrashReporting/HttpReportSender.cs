using System;
using System.Net;
using System.Text;

namespace Cyberen.CrashReporting
{
	/// <summary>
	/// The HttpReportSender sends an HTTP request to a server with a crash report.
	/// </summary>
	public class HttpReportSender : IReportSender
	{
		/// <summary>
		/// The HTTP URI of the server that handles crash reports.
		/// </summary>
		private Uri HandlerUri;

		/// <summary>
		/// The HTTP method to use (currently supported is GET or POST).
		/// </summary>
		private string Method;
		
		/// <summary>
		/// Construct a new HTTP report sender object with a specific URI and method (defaults to POST for the method).
		/// This class will send the report specified in the method SendReport
		/// in the same format as Crash Report ToString method to the server. This class 
		/// can automatically format a string for the POST or GET methods in the URI, replacing:
		/// @REPORT_ID@ with the report id,
		/// @REPORT_CONTENT@ with the entire report escaped for URL
		/// @REPORT_TIME@ current time of the report
		/// 
		/// An implementation of the archiver will need to be provided on the server.
		/// </summary>
		/// <param name="handlerUri">The URL of the crash report handler.</param>
		/// <param name="method">The method to use, either GET or POST (defaults to POST)</param>
		public HttpReportSender(Uri handlerUri, string method = "POST")
		{
			//Copy the variables
			HandlerUri = handlerUri;
			Method = method;
		}

		/// <summary>
		/// Actually send the report.
		/// </summary>
		/// <param name="report">The CrashReport object that represents the report to send</param>
		/// <returns>true if it's sent true, returns false if it failed or the HTTP response was not 200 OK</returns>
		public bool SendReport(CrashReport report)
		{
			//Construct the request url based on the parameters specified
			Uri requestUri = new Uri(HandlerUri.ToString()
					.Replace("@REPORT_ID@", UrlEncode(report.ReportId.ToString()))
					.Replace("@REPORT_CONTENT@", UrlEncode(report.ToString()))
					.Replace("@REPORT_TIME@",
						UrlEncode(
							String.Format(
								"{0:yyyy}-{0:MM}-{0:dd}T{0:HH}-{0:mm}-{0:ss}",
								report.Timestamp
							)
						)
					)
				);

			HttpWebRequest req = WebRequest.CreateHttp(requestUri);
			byte[] requestData = null;
			
			// ToUpper allows any case in the comparison, but the original spelling is passed to
			// req.Method.
			switch (Method.ToUpper()) {
				case "POST":
					// For POST the full report is sent twice, once in the body and once if the URI
					// contains @REPORT_CONTENT@.
					req.Method = Method;
					req.ContentType = "text/xml";
					// The body is UTF-8 bytes. ContentLength must be the byte count, not the
					// character count.
					requestData = Encoding.UTF8.GetBytes(report.ToString());
					req.ContentLength = requestData.Length;
					break;
				case "GET":
					// For GET the report reaches the server only through the placeholders in the
					// URI.
					req.Method = Method;
					break;
				default:
					//Unknown method
					return false;
			}
			// Stays false for any exception, including the WebException thrown for a refused
			// connection or for non-2xx replies. Only an exact 200 counts as success.
			var sent = false;
			//Now sent our report to the server
			try
			{
				// write the report XML that will be submitted to the server
				if (requestData != null)
					req.GetRequestStream().Write(requestData, 0, requestData.Length);
				using (WebResponse resp = req.GetResponse())
				{
					// Other success codes such as 201 or 204 are reported as false.
					sent = ((HttpWebResponse)resp).StatusCode == HttpStatusCode.OK;
				}
			}
			catch
			{

			}
			return sent;
		}
		
		/// <summary>
		/// URL encode a string (simple implementation that only supports
		///  the latin character set)
		/// </summary>
		/// <param name="str"></param>
		/// <returns>An URL encoded string</returns>
		private static string UrlEncode(string str) {
			// Create a string builder for a new, url encoded string
			StringBuilder b = new StringBuilder();
			// Loop through all characters
			foreach (char chr in str) {
				// Find out what the current character is..
				if (chr == ' ') {
					// A space becomes '+', which is form encoding rather than %20.
					b.Append('+');
				} else if (
					(chr >= 'A' && chr <= 'Z') ||
					(chr >= 'a' && chr <= 'z') ||
					(chr >= '0' && chr <= '9')
				) {
					// These don't need escaping..
					b.Append(chr);
				} else {
					// Use the standard escaping for these..
					b.AppendFormat(
						"%{0:x2}",
						(int)chr
					);
				}
			}
			// Return the escaped string
			return b.ToString();
		}
	}
}
