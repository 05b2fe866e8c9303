namespace Bribelia.StarterPack
{
    /// <summary>
    /// The Windows version the setup prepares: at first the running one, read from the registry;
    /// "/selectos" or the OSSelector may set another.
    /// </summary>
    static class OSInformation
    {
        public static OSVersion Version { get; set; } = Detect();

        /// <summary>
        /// InstallationType tells a client from a server, CurrentBuildNumber the generation: from
        /// build 22000 on, Windows 11 and its server. Anything else, a missing key included, is
        /// Other.
        /// </summary>
        internal static OSVersion Detect()
        {
            var rk = RegistryEx.OpenKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion");

            if (rk == null || !int.TryParse(rk.GetValue("CurrentBuildNumber") as string, out int build))
                return OSVersion.Other;

            switch (rk.GetValue("InstallationType") as string)
            {
                case "Client":
                    return build >= 22000 ? OSVersion.Windows11 : OSVersion.Windows10;

                case "Server":
                case "Server Core":
                    return build >= 22000 ? OSVersion.WindowsServer11 : OSVersion.WindowsServer;

                default:
                    return OSVersion.Other;
            }
        }
    }
}
