using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Authentication;

namespace Bribelia.StarterPack
{
    /// <summary>
    /// Connection states, numbered from NotConnected = 0 upward.
    /// </summary>
    enum NetworkStatus
    {
        NotConnected = 0,
        LoginRequired = 1,
        Connected = 2
    }

    /// <summary>
    /// Windows' network connectivity status indicator: fetches the probe and compares its text.
    /// </summary>
    static class NCSI
    {
        public static NetworkStatus GetStatus()
        {
            try
            {
                var request = WebRequest.CreateHttp(Environment.GetEnvironmentVariable("BRIBELIA_STARTERPACK_NCSI") ?? "http://www.msftncsi.com/ncsi.txt");
                request.Timeout = 2000;

                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    // Any other text is a network's login page standing in for the probe.
                    return reader.ReadToEnd().Trim() == "Microsoft NCSI" ? NetworkStatus.Connected : NetworkStatus.LoginRequired;
                }
            }
            catch (Exception ex) when (ex is WebException || ex is IOException)
            {
                return NetworkStatus.NotConnected;
            }
        }
    }
}
