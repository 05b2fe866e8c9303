/*
 * Checks whether the process runs with administrator rights, and starts processes through the
 * shell's runas verb to request elevation.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;

namespace Bribelia.StarterPack
{
    static class UACHelper
    {
        public static bool IsElevated
        {
            get
            {
                try
                {
                    return WindowsIdentity.GetCurrent().Owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid);
                }
                catch (NotImplementedException)
                {
                    // Runtimes without the token's owner (Mono) ask for the administrators' role.
                    return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
        }

        public static bool StartElevated(this Process proc)
        {
            try
            {
                // HasExited throws when the Process has not been started yet, and that case is
                // caught so the start goes ahead; only a process that already ran and ended gives
                // false.
                if (proc.HasExited) return false;
            }
            catch (InvalidOperationException) { };

            proc.StartInfo.Verb = "runas";
            proc.Start();

            return true;
        }
    }
}
