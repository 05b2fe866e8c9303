/*
 * Downloads HTTP resources synchronously, either to a file or as text, using a browser-like user
 * agent unless the caller passes one. Both methods follow 301 and 302 responses by calling
 * themselves with the Location header, keeping the method and user agent. In both, a status
 * callback can stop the transfer by returning false.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Bribelia.StarterPack
{
    static class WebDownloader
    {
        public static string DefaultUserAgent { get; set; }

        static WebDownloader()
        {
            DefaultUserAgent = "Mozilla/5.0 (Windows NT 10.0; Win64; x64; rv:140.0) Gecko/20100101 Firefox/140.0";
        }

        /// <summary>
        /// The callback receives the bytes written so far and the response Content-Length, which is
        /// -1 when the server sends none. Returning false stops at once and leaves the partial file
        /// on disk.
        /// </summary>
        public static void DownloadFile(Uri url, string filename, Func<long, long, bool> statusCallback, string method = "GET", string useragent = null)
        {
            if (useragent == null)
                useragent = DefaultUserAgent;

            var req = WebRequest.CreateHttp(url);
            req.Method = method;
            req.UserAgent = useragent;

            var res = (HttpWebResponse)req.GetResponse();

            switch (res.StatusCode)
            {
                case HttpStatusCode.Moved:
                case HttpStatusCode.Redirect:
                    DownloadFile(new Uri(res.GetResponseHeader("Location")), filename, statusCallback, method, useragent);
                    return;
            }

            long downloaded = 0;

            var buffer = new byte[1048575];

            using (var rs = res.GetResponseStream())
            using (var fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                int segmentLength;

                while ((segmentLength = rs.Read(buffer, 0, buffer.Length)) > 0)
                {
                    fs.Write(buffer, 0, segmentLength);

                    downloaded += segmentLength;

                    if (statusCallback != null)
                        if (!statusCallback.Invoke(downloaded, res.ContentLength))
                            return;
                }
            }
        }

        /// <summary>
        /// Works in two phases. First the whole body is buffered in memory while the callback gets
        /// a percentage and 100. Then the body is decoded line by line while the callback gets the
        /// number of characters collected so far and -1. Stopping in the first phase still decodes
        /// what was received; stopping in the second returns the text read up to then.
        /// </summary>
        public static string DownloadString(Uri url, Func<long, long, bool> statusCallback = null, string method = "GET", string useragent = null)
        {
            if (useragent == null)
                useragent = DefaultUserAgent;

            var req = WebRequest.CreateHttp(url);
            req.Method = method;
            req.UserAgent = useragent;

            using (var res = (HttpWebResponse)req.GetResponse())
            {
                switch (res.StatusCode)
                {
                    case HttpStatusCode.Moved:
                    case HttpStatusCode.Redirect:
                        return DownloadString(new Uri(res.GetResponseHeader("Location")), statusCallback, method, useragent);
                }

                var sb = new StringBuilder();

                using (var rs = res.GetResponseStream())
                using (var ms = new MemoryStream())
                {
                    var buffer = new byte[4095];
                    int segmentLength;

                    while ((segmentLength = rs.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, segmentLength);

                        // Percent example: 2,048 bytes of an 8,192-byte body gives 25. An unknown
                        // length of -1 gives 0.
                        if (statusCallback != null)
                            if (!statusCallback.Invoke(res.ContentLength > 0 ? ms.Length * 100 / res.ContentLength : 0, 100))
                                break;
                    }

                    // Rewinds the buffer so the reader starts at the first received byte; without
                    // this the reader would find nothing.
                    ms.Position = 0;

                    using (TextReader tr = new StreamReader(ms))
                    {
                        // Each line is appended with Environment.NewLine, so a body of a and b
                        // separated by a single LF comes back as a, CRLF, b, CRLF on Windows.
                        while (tr.ReadLine() is string l)
                        {
                            sb.AppendLine(l);

                            if (statusCallback != null)
                                if (!statusCallback.Invoke(sb.Length, -1))
                                    break;
                        }
                    }
                }

                return sb.ToString();
            }
        }
    }
}
