/*
 * Reads and edits the Session Manager's PendingFileRenameOperations multi-string value, which
 * Windows works through at the next start: entries come in pairs of a source path and a
 * destination path, and an empty destination means delete. The two structs turn an operation into
 * such a pair, and the static members read, append and remove pairs through a single key opened
 * once.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bribelia.StarterPack.Updater
{
    internal static class PendingFileOperations
    {
        public interface IPendingFileOperation
        {
            string[] ToStrings();
        }

        public struct PendingFileRenameOperation : IPendingFileOperation
        {
            public string OldName { get; set; }
            public string NewName { get; set; }

            public PendingFileRenameOperation(string oldName, string newName)
            {
                OldName = oldName;
                NewName = newName;
            }

            public string[] ToStrings()
            {
                // A relative name in directory D becomes "\??\D\name"; a name already starting
                // with "\??\" is kept as is.
                var oldname = OldName.StartsWith("\\??\\") ? OldName : $"\\??\\{Path.GetFullPath(OldName)}";
                var newname = NewName.StartsWith("\\??\\") ? NewName : $"\\??\\{Path.GetFullPath(NewName)}";
                return new string[] { oldname, newname };
            }
        }

        public struct PendingFileDeleteOperation : IPendingFileOperation
        {
            public string Name {get; set; }

            public PendingFileDeleteOperation(string name)
            {
                Name = name;
            }

            public string[] ToStrings()
            {
                var name = Name.StartsWith("\\??\\") ? Name : $"\\??\\{Path.GetFullPath(Name)}";
                // The empty second string marks the pair as a deletion.
                return new string[] { name, "" };
            }
        }

        /// <summary>
        /// Shared by every member and opened once, when the class is first used.
        /// </summary>
        private static RegistryKey key = RegistryEx.OpenKey(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager", RegistryView.Default, true, true);

        public static IEnumerable<IPendingFileOperation> Operations
        {
            get
            {
                // A missing value gives an empty array, so nothing is yielded; a value of another
                // type also yields nothing.
                var value = key.GetValue("PendingFileRenameOperations", Array.Empty<string>());
                if (value is string[] operations)
                {
                    // Walks the value two strings at a time, source at i and destination at i + 1.
                    for (int i = 0; i < operations.Length; i += 2)
                    {
                        if (string.IsNullOrEmpty(operations[i + 1]))
                        {
                            yield return new PendingFileDeleteOperation { Name = operations[i + 0] };
                        }
                        else
                        {
                            yield return new PendingFileRenameOperation { OldName = operations[i + 0], NewName = operations[i + 1] };
                        }
                    }
                }
            }
        }

        public static void Add(IPendingFileOperation operation)
        {
            List<string> list = new List<string>();

            // A value that is not a multi-string gives null, so the list starts empty and the old
            // value is replaced.
            string[] current = key.GetValue("PendingFileRenameOperations", Array.Empty<string>()) as string[];
            if (current != null)
            {
                list.AddRange(current);
            }
            // The new pair goes after all existing pairs; adding the same operation twice writes
            // it twice.
            list.AddRange(operation.ToStrings());

            key.SetValue("PendingFileRenameOperations", list.ToArray(), RegistryValueKind.MultiString);
        }

        public static void Remove(IPendingFileOperation operation)
        {
            bool found = false;
            List<string> list = new List<string>();
            // Matching uses ToStrings output, so a relative path is compared in the same "\??\"
            // full-path form that is stored.
            var strings = operation.ToStrings();

            string[] current = key.GetValue("PendingFileRenameOperations", Array.Empty<string>()) as string[];
            if (current != null)
            {
                for (int i = 0; i < current.Length; i += 2)
                {
                    // Pairs equal to the operation, ignoring case, are dropped; every such pair is
                    // removed, not just the first.
                    if ((!current[i + 0].Equals(strings[0], StringComparison.InvariantCultureIgnoreCase)) || (!current[i + 1].Equals(strings[1], StringComparison.InvariantCultureIgnoreCase)))
                    {
                        list.Add(current[i + 0]);
                        list.Add(current[i + 1]);
                    }
                    else
                    {
                        found = true;
                    }
                }
            }

            // The value is rewritten only when at least one pair was removed.
            if (found)
            {
                key.SetValue("PendingFileRenameOperations", list.ToArray(), RegistryValueKind.MultiString);
            }
        }
    }
}
