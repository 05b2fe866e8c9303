/*
 * Opens a registry key from a single path string such as HKLM\SOFTWARE\Example. The first segment
 * picks the hive, and each later segment is opened beneath the previous key, one level at a time.
 * Intermediate keys are closed as the walk moves on, so the caller owns only the returned key and
 * must close it. The result is null when the hive is unknown, or when a segment is missing and
 * creating it was not requested.
 */
using Microsoft.Win32;
using System;

namespace Bribelia.StarterPack
{
    static class RegistryEx
    {
        public static RegistryKey OpenKey(string path, RegistryView view = RegistryView.Default, bool writeable = false, bool create = false)
        {
            string[] pathParts = path.Split('\\');

            if (pathParts.Length < 1)
                return null;

            RegistryKey rk;

            string hive = pathParts[0];
            // Hive names are compared case-sensitively and must be written in capitals, in short
            // or long form; hklm gives null.
            switch (hive)
            {
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    rk = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, view);
                    break;

                case "HKCC":
                case "HKEY_CURRENT_CONFIG":
                    rk = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, view);
                    break;

                case "HKCU":
                case "HKEY_CURRENT_USER":
                    rk = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, view);
                    break;

                case "HKDD":
                case "HKEY_DYN_DATA":
                    rk = RegistryKey.OpenBaseKey(RegistryHive.DynData, view);
                    break;

                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
                    break;

                case "HKPD":
                case "HKEY_PERFORMANCE_DATA":
                    rk = RegistryKey.OpenBaseKey(RegistryHive.PerformanceData, view);
                    break;

                case "HKU":
                case "HKEY_USERS":
                    rk = RegistryKey.OpenBaseKey(RegistryHive.Users, view);
                    break;

                default:
                    return null;
            }

            // Empty segments from doubled or trailing backslashes are skipped. For example,
            // HKCU\Software\\X\ splits into HKCU, Software, "", X and "", and only Software and
            // then X are walked.
            for (int i = 1; i < pathParts.Length; i++)
            {
                if (pathParts[i] == "")
                    continue;

                bool skExists = false;

                foreach (string skName in rk.GetSubKeyNames())
                {
                    // Segments match subkey names case-insensitively, and the subkey's stored
                    // spelling is the one that gets opened.
                    if (skName.ToLower() == pathParts[i].ToLower())
                    {
                        // Each key passed on the way is closed, so only the final key is handed
                        // back to the caller.
                        using (RegistryKey parent = rk)
                            rk = parent.OpenSubKey(skName, writeable);
                        skExists = true;
                        break;
                    }
                }

                if (!skExists)
                {
                    // A missing segment is created only when both writeable and create are true.
                    // Once one level is created, every following segment is created as well,
                    // because a new key has no subkeys to match.
                    if (writeable && create)
                    {
                        using (RegistryKey parent = rk)
                            rk = parent.CreateSubKey(pathParts[i], writeable);
                    }
                    else
                    {
                        rk.Close();
                        return null;
                    }
                }
            }

            return rk;
        }
    }
}
