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
}
