using System;
using System.Diagnostics;
using System.Linq;

namespace Cyberen.ShellTools
{
	/// <summary>
	/// Additions to System.Diagnostics.Process.
	/// </summary>
	public static class ProcessEx {
		/// <summary>
		/// The running processes of the given name, matched without regard to case as Windows does.
		/// </summary>
		public static Process[] GetProcessesByName(string name) {
			return Process.GetProcesses().Where(p => {
				try {
					return p.ProcessName.Equals(name, StringComparison.OrdinalIgnoreCase);
				} catch (InvalidOperationException) {
					// The process has exited meanwhile.
					return false;
				}
			}).ToArray();
		}
	}
}
