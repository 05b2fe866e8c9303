/*
 * Sends each crash report as an email through a single SmtpClient. The constructors take the
 * server as a hostname, an IP address or an endpoint, add credentials only when a username is
 * given, and store both addresses. The IP address overload resolves port 0 before delegating to
 * the endpoint one. SendReport puts the report id and assembly name in the subject and turns any
 * send failure into false.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace Cyberen.CrashReporting
{
    public class SmtpReportSender : IReportSender
    {
        SmtpClient SmtpClient;
        string SenderAddress;
        string RecipientAddress;

        /// <summary>
        /// A port of 0 picks 587 with SSL (STARTTLS, the only TLS that SmtpClient speaks) or 25
        /// without, e.g. ssl=true gives 587.
        /// </summary>
        public SmtpReportSender(string senderAddress, string recipientAddress, IPAddress serverAddress, ushort port = 0, bool ssl = false, string username = null, string password = null)
            : this(senderAddress, recipientAddress, new IPEndPoint(serverAddress, port == 0 ? (ssl ? 587 : 25) : port), ssl, username, password)
        {
        }

        public SmtpReportSender(string senderAddress, string recipientAddress, string hostname, ushort port = 0, bool ssl = false, string username = null, string password = null)
        {
            // Same default port rule as the IP address overload: 0 becomes 587 with SSL, 25
            // otherwise.
            if(port == 0)
                port = (ushort)(ssl ? 587 : 25);

            SmtpClient = new SmtpClient(hostname, port);
            // A null or empty username leaves Credentials unset; a null password becomes an empty
            // one.
            if (!String.IsNullOrEmpty(username))
                SmtpClient.Credentials = new NetworkCredential(username, password ?? "");
            SmtpClient.EnableSsl = ssl;

            SenderAddress = senderAddress;
            RecipientAddress = recipientAddress;
        }

        public SmtpReportSender(string senderAddress, string recipientAddress, IPEndPoint serverEndPoint, bool ssl = false, string username = null, string password = null)
        {
            // The port is used as given here, with no default applied for 0.
            SmtpClient = new SmtpClient(serverEndPoint.Address.ToString(), serverEndPoint.Port);
            if (!String.IsNullOrEmpty(username))
                SmtpClient.Credentials = new NetworkCredential(username, password ?? "");
            SmtpClient.EnableSsl = ssl;
            
            SenderAddress = senderAddress;
            RecipientAddress = recipientAddress;
        }

        public bool SendReport(CrashReport report)
        {
            // Addresses are parsed before the try, so a malformed address throws rather than
            // returning false.
            var message = new MailMessage(SenderAddress, RecipientAddress)
            {
                Subject = String.Format("BugReport {0} for {1}", report.ReportId, report.Assembly.FullName),
                // An empty body, as Mono's SmtpClient cannot send a message without one.
                Body = ""
            };
            
            try {
                SmtpClient.Send(message);
                return true;
            } catch {
                return false;
            }
        }
    }
}
