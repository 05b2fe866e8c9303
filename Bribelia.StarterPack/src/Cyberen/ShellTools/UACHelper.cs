using System;
using System.Diagnostics;
using System.Security.Principal;

/// <summary>
/// This namespace contains various UAC helper classes with a minimalistic implementation
/// They can relaunch an existing executable with elevated (admin) privileges, check if the current
/// process is running elevated and such.
/// </summary>
namespace Cyberen.ShellTools {
	/// <summary>
	/// This class contains functions specific to UAC shell extensions.
	/// </summary>
	public static class UACHelper {
		/// <summary>
		/// Get: Is the current process running elevated?
		/// </summary>
		/// <value>true if running as administrator</value>
		public static bool IsElevated {
			// This reports whether the current token is owned by the Administrators group, not
			// whether the user belongs to it. A non-elevated process of an admin user reports
			// false.
			get {
				// The token returned by WindowsIdentity.GetCurrent is not disposed here.
				try {
					return WindowsIdentity.GetCurrent().Owner.IsWellKnown(
						WellKnownSidType.BuiltinAdministratorsSid
					);
				} catch (NotImplementedException) {
					// Runtimes without the token's owner (Mono) ask for the administrators' role.
					return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
				}
			}
		}

		/// <summary>
		/// Extension to the Process class of .NET, allows for a new process to be launched with elevated (UAC) privileges
		/// </summary>
		/// <param name="proc">Process with details about the new process. The "runas" verb will be set on its start info</param>
		/// <returns>Whether the process was started, will be false if the user said "no"</returns>
		public static bool StartElevated(this Process proc) {
			// HasExited throws InvalidOperationException when no process is associated yet. That
			// is the normal case before the first Start.
			try {
				if (proc.HasExited) {
					// A process object whose process has already run and exited is not started
					// again.
					return false;
				}
			}
			catch (InvalidOperationException) {
				// Just ignore this when the process hasn't been started (there's noooo way to check for this!)
			}
			// Sets the "runas" verb, which asks Windows for elevation. This only has an effect
			// when the start info does not use UseShellExecute=false.
			proc.StartInfo.Verb = "runas";
			// A refused UAC prompt usually surfaces as an exception from Start, not as a false
			// return value.
			return proc.Start();
		}
	}
}
