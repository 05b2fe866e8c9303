/*
 * Opens a registry key from a full path such as "HKLM\SOFTWARE\X". The first segment picks the
 * hive by its short or long name, and each later segment is matched against the existing subkey
 * names without regard to case. A missing segment is created only when both writeable and create
 * are set; otherwise the result is null.
 */
using Microsoft.Win32;

namespace Bribelia.StarterPack.Updater
{
    internal static class RegistryEx
    {
        public static RegistryKey OpenKey(string path, RegistryView view = RegistryView.Default, bool writeable = false, bool create = false)
        {
            string[] components = path.Split('\\');
            if (components.Length < 1)
            {
                return null;
            }

            RegistryHive hive;
            // Hive names must match exactly, so "hklm" or an unknown first segment yields null.
            switch (components[0])
            {
                case "HKCR":
                case "HKEY_CLASSES_ROOT":
                    hive = RegistryHive.ClassesRoot;
                    break;
                case "HKCC":
                case "HKEY_CURRENT_CONFIG":
                    hive = RegistryHive.CurrentConfig;
                    break;
                case "HKCU":
                case "HKEY_CURRENT_USER":
                    hive = RegistryHive.CurrentUser;
                    break;
                case "HKDD":
                case "HKEY_DYN_DATA":
                    hive = RegistryHive.DynData;
                    break;
                case "HKLM":
                case "HKEY_LOCAL_MACHINE":
                    hive = RegistryHive.LocalMachine;
                    break;
                case "HKPD":
                case "HKEY_PERFORMANCE_DATA":
                    hive = RegistryHive.PerformanceData;
                    break;
                case "HKU":
                case "HKEY_USERS":
                    hive = RegistryHive.Users;
                    break;
                default:
                    return null;
            }

            var current = RegistryKey.OpenBaseKey(hive, view);
            for (int i = 1; i < components.Length; i++)
            {
                // Empty segments from doubled or trailing backslashes are skipped, so "HKCU\\A\"
                // opens HKCU\A.
                if (components[i] == "")
                {
                    continue;
                }

                bool found = false;
                foreach (var child in current.GetSubKeyNames())
                {
                    // Lowercasing both sides lets "software" find an existing "SOFTWARE" key,
                    // which is then opened under its stored name.
                    if (child.ToLower() == components[i].ToLower())
                    {
                        // Each key passed on the way is disposed as the next one opens, so only
                        // the final key is left for the caller to close.
                        using (var parent = current)
                        {
                            current = parent.OpenSubKey(child, writeable);
                        }
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    if (writeable && create)
                    {
                        using (var parent = current)
                        {
                            current = parent.CreateSubKey(components[i], writeable);
                        }
                    }
                    else
                    {
                        // The last key opened is closed before giving up.
                        current.Close();
                        return null;
                    }
                }
            }

            return current;
        }
    }
}
