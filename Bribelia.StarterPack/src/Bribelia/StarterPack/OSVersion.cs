/*
 * Enumerates operating system versions, with Other as the zero default.
 */
namespace Bribelia.StarterPack
{
    enum OSVersion
    {
        Other = 0,
        Windows10 = 1,
        Windows11 = 2,
        WindowsServer = 3,
        WindowsServer11 = 4
    }
}
