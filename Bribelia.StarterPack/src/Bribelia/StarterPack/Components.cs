/*
 * Builds a catalogue of Windows setup steps and supplies the code for each step. Each entry maps a
 * display label to an action that takes a progress callback, and which entries exist depends on
 * the detected OS edition and on whether the process runs elevated. Every action first asks the
 * callback (done, total) whether to go on. It then works from the temporary folder held in
 * DataDir, importing .reg files, running bundled scripts and tools, or downloading and silently
 * running installers. Prepare must run before any other action because it unpacks the embedded
 * archive and sets DataDir, and Cleanup deletes that folder again.
 */
using IWshRuntimeLibrary;
using Cyberen.ShellTools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Bribelia.StarterPack {
	internal static class Components {
		/// <summary>
		/// Desktop and AppData are captured once, when the type initializes. The CommonDesktop,
		/// SystemDir and CommonStartMenu properties build a new DirectoryInfo on each access
		/// instead.
		/// </summary>
		private static readonly DirectoryInfo Desktop = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
		private static DirectoryInfo CommonDesktop => new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory));
		private static DirectoryInfo SystemDir => new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.System));
		private static DirectoryInfo CommonStartMenu => new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu));
		private static readonly DirectoryInfo AppData = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
		/// <summary>
		/// Stays null until UnpackData assigns it. Every helper and action that combines a path
		/// with DataDir.FullName would throw a NullReferenceException if it ran before Prepare had
		/// unpacked the data.
		/// </summary>
		private static DirectoryInfo DataDir = null;

		/// <summary>
		/// Only tags each catalogue entry. Nothing in this class reads the tag or the Selected
		/// flag; they are set here and kept alongside the action.
		/// </summary>
		public enum ComponentType {
			Default,
			Mandatory,
			Optional
		}

		public class ComponentInfo {
			public ComponentType ComponentType { get; set; }
			/// <summary>
			/// Receives the progress callback. By the convention every step here follows, the
			/// callback gets (done, total) and returns false when the step should stop early.
			/// </summary>
			public Action<Func<long, long, bool>> Action { get; set; }
			public bool Selected { get; set; }
		}

		/// <summary>
		/// Set only by the static constructor, with display labels as keys. Dictionary.Add throws
		/// on a repeated key, so each label can be added once. The OS-specific variants that share
		/// a label therefore sit in mutually exclusive branches.
		/// </summary>
		public static Dictionary<string, ComponentInfo> ComponentInfos { get; private set; }

		/// <summary>
		/// The SysWOW64 folder exists under the Windows directory only on 64-bit Windows. Many
		/// steps pass !Is64BitOS to ImportRegistry, which gives /reg:64 on 64-bit and /reg:32 on
		/// 32-bit systems. Several steps also use this flag to choose between 64-bit and 32-bit
		/// download names.
		/// </summary>
		private static readonly bool Is64BitOS = Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "SysWOW64"));

		static Components() {
			// Prepare is added first and marked Mandatory, because it unpacks the data folder that
			// every later action reads.
			ComponentInfos = new Dictionary<string, ComponentInfo> {
				{
					"Vorbereiten der Installation", new ComponentInfo {
						Action = Prepare,
						ComponentType = ComponentType.Mandatory
					}
				}
			};

			// At most one registry-fix variant is added, chosen by the detected edition. For any
			// other edition value the label is simply absent.
			if (OSInformation.Version == OSVersion.Windows10) {
				ComponentInfos.Add(
					"Registry-Fixes anwenden", new ComponentInfo {
						Action = ApplyRegistryFixes_W10,
						ComponentType = ComponentType.Default
					}
				);
			} else if (OSInformation.Version == OSVersion.Windows11) {
				ComponentInfos.Add(
					"Registry-Fixes anwenden", new ComponentInfo {
						Action = ApplyRegistryFixes_W11,
						ComponentType = ComponentType.Default
					}
				);
			} else if (OSInformation.Version == OSVersion.WindowsServer) {
				ComponentInfos.Add(
					"Registry-Fixes anwenden", new ComponentInfo {
						Action = ApplyRegistryFixes_Srv10,
						ComponentType = ComponentType.Default
					}
				);
			} else if (OSInformation.Version == OSVersion.WindowsServer11) {
				ComponentInfos.Add(
					"Registry-Fixes anwenden", new ComponentInfo {
						Action = ApplyRegistryFixes_Srv11,
						ComponentType = ComponentType.Default
					}
				);
			}

			// Desktop shortcut cleanup is offered on every edition except WindowsServer;
			// WindowsServer11 still gets it.
			if (OSInformation.Version != OSVersion.WindowsServer) {
				ComponentInfos.Add(
					"Desktopverknüpfungen bereinigen", new ComponentInfo {
						Action = CleanupShortcuts,
						ComponentType = ComponentType.Default
					}
				);
			}

			// Entries in this block are added only for an elevated process. Most of them install
			// software or change machine-wide settings, services or HKLM values.
			if (UACHelper.IsElevated) {
				if (OSInformation.Version == OSVersion.Windows10) {
					ComponentInfos.Add(
						"Startmenü bereinigen", new ComponentInfo {
							Action = CleanupStartmenu_W10,
							ComponentType = ComponentType.Default
						}
					);
				} else if (OSInformation.Version == OSVersion.Windows11) {
					ComponentInfos.Add(
						"Startmenü bereinigen", new ComponentInfo {
							Action = CleanupStartmenu_W11,
							ComponentType = ComponentType.Default
						}
					);
				}

				ComponentInfos.Add(
					"Bribelia-Sysinfo festlegen", new ComponentInfo {
						Action = SetSysinfo,
						ComponentType = ComponentType.Default
					}
				);

				ComponentInfos.Add(
					"Bribelia-Fernwartung (AnyDesk) installieren", new ComponentInfo {
						Action = InstallAnyDesk,
						ComponentType = ComponentType.Default
					}
				);

				ComponentInfos.Add(
					"Firefox installieren", new ComponentInfo {
						Action = InstallFirefox,
						ComponentType = ComponentType.Default
					}
				);

				// Server tuning and page-file steps are offered on both server editions. The
				// page-file variants are Optional, so each can be chosen separately.
				if (OSInformation.Version == OSVersion.WindowsServer || OSInformation.Version == OSVersion.WindowsServer11) {
					ComponentInfos.Add(
						"Unnötige Dienste deaktivieren", new ComponentInfo {
							Action = DisableServerServices,
							ComponentType = ComponentType.Default
						}
					);

					ComponentInfos.Add(
						"Deaktivieren der verstärkten Sicherheitskonfiguration für IE", new ComponentInfo {
							Action = IEHardenAdmin,
							ComponentType = ComponentType.Default
						}
					);

					ComponentInfos.Add(
						"Visuelle Effekte für optimale Leistung anpassen", new ComponentInfo {
							Action = VisualFXPerformance,
							ComponentType = ComponentType.Default
						}
					);

					ComponentInfos.Add(
						"ServerManager nicht automatisch starten", new ComponentInfo {
							Action = DisableServerManagerStartup,
							ComponentType = ComponentType.Default
						}
					);

					ComponentInfos.Add(
						"Auslagerungsdatei für Hyper-V anpassen", new ComponentInfo {
							Action = SetupPagefileHyperV,
							ComponentType = ComponentType.Optional
						}
					);

					ComponentInfos.Add(
						"Auslagerungsdatei für Exchange anpassen", new ComponentInfo {
							Action = SetupPagefileExchange,
							ComponentType = ComponentType.Optional
						}
					);

					ComponentInfos.Add(
						"Auslagerungsdatei für sonstige Server anpassen", new ComponentInfo {
							Action = SetupPagefileDefault,
							ComponentType = ComponentType.Optional
						}
					);

					ComponentInfos.Add(
						"Defender Ausschlüsse für Hyper-V einrichten", new ComponentInfo {
							Action = DefenderExclusionsHyperV,
							ComponentType = ComponentType.Optional
						}
					);
				}

				ComponentInfos.Add(
					"Google Chrome installieren", new ComponentInfo {
						Action = InstallChrome,
						ComponentType = ComponentType.Optional
					}
				);

				// WinRAR and Acrobat Reader are Optional only on WindowsServer and Default
				// everywhere else, including WindowsServer11. VLC below is Optional on both server
				// editions.
				ComponentInfos.Add(
					"WinRAR installieren", new ComponentInfo {
						Action = InstallWinRAR,
						ComponentType = OSInformation.Version == OSVersion.WindowsServer ? ComponentType.Optional : ComponentType.Default
					}
				);

				ComponentInfos.Add(
					"VLC installieren", new ComponentInfo {
						Action = InstallVLC,
						ComponentType = OSInformation.Version == OSVersion.WindowsServer || OSInformation.Version == OSVersion.WindowsServer11 ? ComponentType.Optional : ComponentType.Default
					}
				);

				ComponentInfos.Add(
					"TinyPic installieren", new ComponentInfo {
						Action = InstallTinyPic,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"CoreTemp installieren", new ComponentInfo {
						Action = InstallCoreTemp,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"Arobat Reader DC installieren", new ComponentInfo {
						Action = InstallAcrobatReader,
						ComponentType = OSInformation.Version == OSVersion.WindowsServer ? ComponentType.Optional : ComponentType.Default
					}
				);

				ComponentInfos.Add(
					"Java installieren", new ComponentInfo {
						Action = InstallJava,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"OneDrive entfernen", new ComponentInfo {
						Action = RemoveOneDrive,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"IPv6 deaktivieren", new ComponentInfo {
						Action = DisableIPv6,
						ComponentType = OSInformation.Version == OSVersion.WindowsServer ? ComponentType.Optional : ComponentType.Default
					}
				);

				// EnableNetCache and DisableNetCache write the same policy value. If both are
				// selected, whichever runs later decides the final setting.
				ComponentInfos.Add(
					"Offlinedateien aktivieren", new ComponentInfo {
						Action = EnableNetCache,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"Offlinedateien deaktivieren", new ComponentInfo {
						Action = DisableNetCache,
						ComponentType = ComponentType.Default
					}
				);

				ComponentInfos.Add(
					"BitLocker deaktivieren", new ComponentInfo {
						Action = DisableBitLocker,
						ComponentType = ComponentType.Default
					}
				);

				// This is the reverse of most entries: RDP is Default on the server editions and
				// Optional on client editions.
				ComponentInfos.Add(
					"RDP aktivieren", new ComponentInfo {
						Action = EnableRDP,
						ComponentType = OSInformation.Version == OSVersion.WindowsServer || OSInformation.Version == OSVersion.WindowsServer11 ? ComponentType.Default : ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"Zeitsynchronisation per NTP aktivieren", new ComponentInfo {
						Action = EnableNTP,
						ComponentType = ComponentType.Default
					}
				);

				ComponentInfos.Add(
					"WireGuard installieren", new ComponentInfo {
						Action = InstallWireGuard,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"LANCOM LANtools installieren", new ComponentInfo {
						Action = InstallLANconfig,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"Notepad++ installieren", new ComponentInfo {
						Action = InstallNotepadPlusPlus,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"7Zip installieren", new ComponentInfo {
						Action = Install7Zip,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"Powershell-Skripte aktivieren", new ComponentInfo {
						Action = PowershellEP,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"LibreOffice installieren", new ComponentInfo {
						Action = InstallLibreOffice,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"OnlyOffice installieren", new ComponentInfo {
						Action = InstallOnlyOffice,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"Thunderbird installieren", new ComponentInfo {
						Action = InstallThunderbird,
						ComponentType = ComponentType.Optional
					}
				);
			}

			// These two entries are added without regard to elevation. InstallRetroBar adapts to a
			// non-elevated run and throws only when the runtime is missing and cannot be
			// installed.
			ComponentInfos.Add(
				"Microsoft.NETCore.App 6.x installieren", new ComponentInfo {
					Action = InstallNETCoreApp6,
					ComponentType = ComponentType.Optional
				}
			);

			ComponentInfos.Add(
				"RetroBar installieren", new ComponentInfo {
					Action = InstallRetroBar,
					ComponentType = ComponentType.Optional
				}
			);

			// The label depends on elevation because OpenShell_W10 and OpenShell_W11 install only
			// when elevated. Otherwise they apply just the per-user settings.
			if (OSInformation.Version == OSVersion.Windows10) {
				ComponentInfos.Add(
					UACHelper.IsElevated ? "OpenShell installieren" : "OpenShell konfigurieren", new ComponentInfo {
						Action = OpenShell_W10,
						ComponentType = ComponentType.Optional
					}
				);
			} else if (OSInformation.Version == OSVersion.Windows11 || OSInformation.Version == OSVersion.WindowsServer11) {
				ComponentInfos.Add(
					UACHelper.IsElevated ? "OpenShell installieren" : "OpenShell konfigurieren", new ComponentInfo {
						Action = OpenShell_W11,
						ComponentType = ComponentType.Optional
					}
				);

				ComponentInfos.Add(
					"Klassisches Kontextmenü aktivieren", new ComponentInfo {
						Action = EnableClassicContextMenu,
						ComponentType = ComponentType.Default
					}
				);
			}

			ComponentInfos.Add(
				"\"Outlook (new)\" entfernen", new ComponentInfo {
					Action = RemoveOutlookNew,
					ComponentType = ComponentType.Optional
				}
			);

			ComponentInfos.Add(
				"Bloatware entfernen", new ComponentInfo {
					Action = Debloat,
					ComponentType = ComponentType.Default
				}
			);

			// Drive cleanup writes values under HKLM, so it is only offered when elevated.
			if (UACHelper.IsElevated) {
				ComponentInfos.Add(
					"Datenträgerbereinigung", new ComponentInfo {
						Action = CleanupDrives,
						ComponentType = ComponentType.Optional
					}
				);
			}

			// Cleanup is Mandatory and is added after all steps that read files from DataDir.
			// RestartExplorer follows it and needs nothing from that folder.
			ComponentInfos.Add(
				"Bereinigen", new ComponentInfo {
					Action = Cleanup,
					ComponentType = ComponentType.Mandatory
				}
			);

			ComponentInfos.Add(
				"Explorer neu starten", new ComponentInfo {
					Action = RestartExplorer,
					ComponentType = ComponentType.Default
				}
			);
		}

		/// <summary>
		/// Holds one browser record parsed from the output of SetDefaultBrowser.exe. Hive and Id
		/// are passed back to the same tool by SetDefaultBrowser.
		/// </summary>
		struct Browser {
			public string Hive { get; set; }
			public string Id { get; set; }
			public string Name { get; set; }
			public string Path { get; set; }
		}

		/// <summary>
		/// Runs the bundled syspin.exe with the quoted file path and a verb code, then waits for it
		/// to exit. UnpinFromTaskbar differs only in that code. The exit code is returned, but no
		/// caller here checks it.
		/// </summary>
		private static int PinToTaskbar(FileInfo file) {
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					UseShellExecute = false,
					CreateNoWindow = true,
					FileName = Path.Combine(DataDir.FullName, "syspin.exe"),
					Arguments = $"\"{file.FullName}\" 5386",
				}
			}) {
				proc.Start();
				proc.WaitForExit();
				return proc.ExitCode;
			}
		}

		private static int UnpinFromTaskbar(FileInfo file) {
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					UseShellExecute = false,
					CreateNoWindow = true,
					FileName = Path.Combine(DataDir.FullName, "syspin.exe"),
					Arguments = $"\"{file.FullName}\" 5387",
				}
			}) {
				proc.Start();
				proc.WaitForExit();
				return proc.ExitCode;
			}
		}

		/// <summary>
		/// Writes a .lnk through the Windows Script Host COM shell. The working directory is set to
		/// the target's own folder, so the program starts where it lives.
		/// </summary>
		private static void CreateShortcut(FileInfo target, FileInfo shortcut) {
			var shell = new WshShell();
			WshShortcut shell_shortcut = (WshShortcut)(shell.CreateShortcut(shortcut.FullName));
			shell_shortcut.TargetPath = target.FullName;
			shell_shortcut.WorkingDirectory = target.DirectoryName;
			shell_shortcut.Save();
		}

		/// <summary>
		/// Collects the files in root whose name equals filename under the given comparison, and
		/// descends into subfolders when recursive is true. Any exception, such as access denied on
		/// a folder, ends the search at that level. What was found so far is still returned.
		/// </summary>
		private static FileInfo[] Search(DirectoryInfo root, string filename, bool recursive = false, StringComparison stringComparison = StringComparison.CurrentCulture) {
			var fileinfos = new List<FileInfo>();

			try {
				foreach (FileInfo fileinfo in root.GetFiles()) {
					if (fileinfo.Name.Equals(filename, stringComparison)) {
						fileinfos.Add(fileinfo);
					}
				}


				if (recursive) {
					foreach (DirectoryInfo subdir in root.GetDirectories()) {
						fileinfos.AddRange(Search(subdir, filename, recursive, StringComparison.CurrentCulture));
					}
				}
			} catch (Exception) { }

			return fileinfos.ToArray();
		}

		/// <summary>
		/// Runs reg.exe import, where /reg:32 or /reg:64 selects the registry view that receives
		/// the data. With trustedinstaller set, reg.exe is started through the bundled gsudo.exe
		/// with --ti. For example, ImportRegistry("x.reg", true) runs: import "x.reg" /reg:32. It
		/// returns reg.exe's exit code, which the callers here ignore.
		/// </summary>
		private static int ImportRegistry(string filename, bool wow64 = false, bool trustedinstaller = false) {
			using (var proc = new Process {
				StartInfo = new ProcessStartInfo {
					WorkingDirectory = DataDir.FullName,
					CreateNoWindow = true,
					RedirectStandardError = true,
					RedirectStandardOutput = true,
					UseShellExecute = false,
					FileName = trustedinstaller ? Path.Combine(DataDir.FullName, "gsudo.exe") : "reg.exe",
					Arguments = trustedinstaller ? $"--ti reg.exe import \"{filename}\" /reg:{(wow64 ? 32 : 64)}" : $"import \"{filename}\" /reg:{(wow64 ? 32 : 64)}"
				}
			}) {
				proc.Start();
				proc.WaitForExit();
				return proc.ExitCode;
			}
		}

		/// <summary>
		/// Sets the execution policy to Bypass for this PowerShell process only, then runs the
		/// script in the same command, so the machine and user policies neither block it nor
		/// change. The working directory is the script's folder, so relative paths inside the
		/// script resolve against DataDir. The method blocks until the script exits.
		/// </summary>
		private static int RunPowershellScript(FileInfo scriptfile) {
			using (var proc = new Process {
				StartInfo = new ProcessStartInfo {
					UseShellExecute = false,
					FileName = "powershell.exe",
					WorkingDirectory = scriptfile.DirectoryName,
					Arguments = $"-command \"Set-ExecutionPolicy -Scope Process -ExecutionPolicy Bypass -Force ; {scriptfile.FullName}\"",
				}
			}) {
				proc.Start();
				proc.WaitForExit();
				return proc.ExitCode;
			}
		}

		/// <summary>
		/// Starts PowerShell the same way but returns at once, with all three streams redirected.
		/// The caller reads the output and owns the process, including disposing it.
		/// </summary>
		private static Process RunPowershellScriptInteractive(FileInfo scriptfile) {
			var proc = new Process {
				StartInfo = new ProcessStartInfo {
					UseShellExecute = false,
					FileName = "powershell.exe",
					WorkingDirectory = scriptfile.DirectoryName,
					Arguments = $"-command \"Set-ExecutionPolicy -Scope Process -ExecutionPolicy Bypass -Force ; {scriptfile.FullName}\"",
					RedirectStandardOutput = true,
					RedirectStandardInput = true,
					RedirectStandardError = true
				}
			};
			proc.Start();
			return proc;
		}

		/// <summary>
		/// //nologo suppresses the cscript banner, so the first line the caller reads from standard
		/// output is the script's own. InstallAcrobatReader relies on this for its "+OK" check.
		/// </summary>
		private static Process RunVBScriptInteractive(FileInfo scriptfile) {
			var proc = new Process {
				StartInfo = new ProcessStartInfo {
					UseShellExecute = false,
					FileName = "cscript.exe",
					WorkingDirectory = scriptfile.DirectoryName,
					Arguments = $"//nologo \"{scriptfile.FullName}\"",
					RedirectStandardOutput = true,
					RedirectStandardInput = true,
					RedirectStandardError = true
				}
			};
			proc.Start();
			return proc;
		}

		/// <summary>
		/// Runs the bundled SetUserFTA.exe with an extension and a ProgID as two quoted arguments,
		/// for example ".pdf" and "Acrobat.Document.DC". It returns the tool's exit code.
		/// </summary>
		private static int SetFileAssoc(string ext, string type) {
			using (var proc = new Process {
				StartInfo = new ProcessStartInfo {
					CreateNoWindow = true,
					FileName = Path.Combine(DataDir.FullName, "SetUserFTA.exe"),
					UseShellExecute = false,
					Arguments = $"\"{ext}\" \"{type}\""
				}
			}) {
				proc.Start();
				proc.WaitForExit();
				return proc.ExitCode;
			}
		}

		/// <summary>
		/// Runs SetDefaultBrowser.exe without arguments and parses the listing it prints. Standard
		/// output is read only after the process has exited.
		/// </summary>
		private static Browser[] GetBrowsers() {
			var browsers = new List<Browser>();

			using (var proc = new Process {
				StartInfo = new ProcessStartInfo {
					CreateNoWindow = true,
					FileName = Path.Combine(DataDir.FullName, "SetDefaultBrowser.exe"),
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					RedirectStandardInput = true
				}
			}) {
				proc.Start();
				proc.WaitForExit();

				using (TextReader reader = proc.StandardOutput) {
					String line = null;
					while ((line = reader.ReadLine()) != null) {
						// Everything up to the "Installed browsers:" header is skipped. The two
						// lines after the header are discarded before the records start.
						if (line.Trim().Equals("Installed browsers:")) {
							reader.ReadLine();
							reader.ReadLine();
							break;
						}
					}
					while ((line = reader.ReadLine()) != null) {
						// A record is three lines. The first is a hive line such as "HKCU SomeId":
						// the hive is its first four characters, and the id is the trimmed text
						// from the sixth character on. The next two lines are "name: …" and "path:
						// …". If the second or third line has another prefix, that record is
						// dropped and parsing continues with the following line. If the output
						// ends in the middle of a record, parsing stops.
						if (line.StartsWith("HKLM") || line.StartsWith("HKCU")) {
							string hive = line.Substring(0, 4);
							string id = line.Substring(5).Trim();
							string temp = reader.ReadLine();
							if (temp == null) break;
                            temp = temp.Trim();
							if (temp.StartsWith("name: ")) {
								string name = temp.Substring(6).Trim();
								temp = reader.ReadLine();
								if (temp == null) break;
                                temp = temp.Trim();
								if (temp.StartsWith("path: ")) {
									string path = temp.Substring(6).Trim();
									browsers.Add(
										new Browser {
											Hive = hive,
											Name = name,
											Id = id,
											Path = path
										}
									);
								}
							}
						}
					}
				}
			}

			return browsers.ToArray();
		}

		/// <summary>
		/// Hands the hive and id from GetBrowsers back to SetDefaultBrowser.exe as two quoted
		/// arguments, and returns the tool's exit code.
		/// </summary>
		private static int SetDefaultBrowser(Browser browser) {
			using (var proc = new Process {
				StartInfo = new ProcessStartInfo {
					CreateNoWindow = true,
					FileName = Path.Combine(DataDir.FullName, "SetDefaultBrowser.exe"),
					UseShellExecute = false,
					Arguments = $"\"{browser.Hive}\" \"{browser.Id}\""
				}
			}) {
				proc.Start();
				proc.WaitForExit();
				return proc.ExitCode;
			}
		}

		/// <summary>
		/// Polls every 100 ms until the process exits, passing a rising tick count with total 0 to
		/// the callback. If the callback returns false, the process is killed and the method
		/// returns false. A value of 0 or less for milliseconds means no limit. With milliseconds =
		/// 1000, the loop runs while total is 0 through 1000, which is 11 polls, and then returns
		/// true even if the process is still running. Callers here use the static call form and
		/// ignore the result.
		/// </summary>
		private static bool WaitForExit(this Process process, Func<long, long, bool> progressCallback, int milliseconds = 0) {
			long trigger = 0, total = 0;
			while (!process.HasExited && (milliseconds <= 0 || total <= milliseconds)) {
				if ((trigger % 5 == 0 && !progressCallback(trigger, 0)) || !progressCallback(trigger++, 0)) {
					process.Kill();
					return false;
				}

				Thread.Sleep(100);
				total += 100;
			}

			return true;
		}

		/// <summary>
		/// Extracts the embedded archive resource into a new, randomly named folder under the temp
		/// path and stores that folder in DataDir. If the resource name is not found,
		/// GetManifestResourceStream returns null and the ZipArchive constructor throws.
		/// </summary>
		private static void UnpackData() {
			using (Stream source = Assembly.GetAssembly(typeof(Components)).GetManifestResourceStream("Bribelia.StarterPack.Data.Zip")) { 
				var tempPath = Path.GetTempPath();
				string id = "";
                var random = new Random();
                var data = new byte[10];
                const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                // id starts empty, and Path.Combine(tempPath, "") is the temp folder itself, which
                // exists. The loop therefore always draws at least one name. Each of the 10 random
                // bytes maps to one of the 62 characters by b % 62; for example, byte 200 gives
                // index 14, which is 'o'. A new name is drawn only while a folder with the current
                // name exists.
                while ((DataDir = new DirectoryInfo(Path.Combine(tempPath, id))).Exists) {
                    random.NextBytes(data);
                    id = new string(data.Select(b => chars[b % chars.Length]).ToArray());
                }

                DataDir.Create();
                using (var zip = new ZipArchive(source)) {
                    byte[] buffer = new byte[65535];
                    foreach (var file in zip.Entries) {
                        // Leading slashes are trimmed because Path.Combine returns a rooted second
                        // part on its own, which would drop DataDir. Names ending in a slash are
                        // folder entries. For file entries the parent folder is created first,
                        // since an archive need not list its folders explicitly.
                        var name = file.FullName.TrimStart('/', '\\');
						DirectoryInfo directory = null;
						FileInfo fileinfo = null;
						if (name.EndsWith(@"\") || name.EndsWith("/")) {
							directory = new DirectoryInfo(Path.Combine(DataDir.FullName, name));
						} else {
							fileinfo = new FileInfo(Path.Combine(DataDir.FullName, name));
							directory = fileinfo.Directory;
						}

						if (!directory.Exists) directory.Create();
						if (fileinfo != null) {
							using (var entr = file.Open()) {
								// OpenWrite does not truncate an existing file. Here the target
								// folder is new, so no older, longer file can leave trailing
								// bytes.
								using (var dest = fileinfo.OpenWrite()) {
									int cbRead;
									while ((cbRead = entr.Read(buffer, 0, buffer.Length)) > 0) {
										dest.Write(buffer, 0, cbRead);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The callback is asked before unpacking, so a cancel at this point leaves DataDir unset.
		/// When elevated, the method also creates C:\Software, which later steps use as a target
		/// for copies and downloads. It also relabels drive C as "Windows" if the label differs.
		/// </summary>
		private static void Prepare(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			UnpackData();

			if (UACHelper.IsElevated) {
				if (!Directory.Exists(@"C:\Software")) {
					Directory.CreateDirectory(@"C:\Software");
				}

				if (new DriveInfo("C").VolumeLabel != "Windows") {
					new DriveInfo("C").VolumeLabel = "Windows";
				}
			}

			progressCallback(1, 1);
		}

		/// <summary>
		/// The copied bitmap in C:\Software acts as a marker. If it already exists, neither the
		/// .reg import nor the copy runs again on a later run.
		/// </summary>
		private static void SetSysinfo(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (!File.Exists(@"C:\Software\artkomlogo.bmp")) {
				ImportRegistry(Path.Combine(DataDir.FullName, "bribelia-sysinfo.reg"), !Is64BitOS);
				File.Copy(Path.Combine(DataDir.FullName, "artkomlogo.bmp"), @"C:\Software\artkomlogo.bmp", true);
			}

			progressCallback(1, 1);
		}

		/// <summary>
		/// Imports the machine-wide policy file when elevated, and the file with the -CU suffix
		/// otherwise. The choice is made once, by the current elevation.
		/// </summary>
		private static void PowershellEP(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			ImportRegistry(Path.Combine(DataDir.FullName, UACHelper.IsElevated ? "Powershell-ExecutionPolicy.reg" : "Powershell-ExecutionPolicy-CU.reg"), !Is64BitOS);
			progressCallback(1, 1);
		}

		/// <summary>
		/// Imports the elevated or the -CU variant of the OS-specific fix file. Elevated runs also
		/// execute the bundled setpwage.cmd through the shell and wait with progress polling, so a
		/// cancel kills the script. The W11 variant below follows the same steps.
		/// </summary>
		private static void ApplyRegistryFixes_W10(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			ImportRegistry(Path.Combine(DataDir.FullName, UACHelper.IsElevated ? "RegistryFixes_W10.reg" : "RegistryFixes_W10-CU.reg"), !Is64BitOS);
			if (UACHelper.IsElevated) {
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, "setpwage.cmd"),
						UseShellExecute = true,
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			}
			progressCallback(1, 1);
		}

		private static void ApplyRegistryFixes_W11(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			ImportRegistry(Path.Combine(DataDir.FullName, UACHelper.IsElevated ? "RegistryFixes_W11.reg" : "RegistryFixes_W11-CU.reg"), !Is64BitOS);
            if (UACHelper.IsElevated) {
                using (Process proc = new Process {
                    StartInfo = new ProcessStartInfo {
                        FileName = Path.Combine(DataDir.FullName, "setpwage.cmd"),
                        UseShellExecute = true,
                        CreateNoWindow = true
                    }
                }) {
                    proc.Start();
                    WaitForExit(proc, progressCallback);
                }
            }
            progressCallback(1, 1);
		}

		private static void ApplyRegistryFixes_Srv10(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			ImportRegistry(Path.Combine(DataDir.FullName, UACHelper.IsElevated ? "RegistryFixes_Srv10.reg" : "RegistryFixes_Srv10-CU.reg"), !Is64BitOS);
			if (UACHelper.IsElevated) {
				// Both server variants import WindowsUpdateSettings.reg as well, only when
				// elevated and before setpwage.cmd runs.
				ImportRegistry(Path.Combine(DataDir.FullName, "WindowsUpdateSettings.reg"), !Is64BitOS);
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, "setpwage.cmd"),
						UseShellExecute = true,
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			}
			progressCallback(1, 1);
		}

		private static void ApplyRegistryFixes_Srv11(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			ImportRegistry(Path.Combine(DataDir.FullName, UACHelper.IsElevated ? "RegistryFixes_Srv11.reg" : "RegistryFixes_Srv11-CU.reg"), !Is64BitOS);
            if (UACHelper.IsElevated) {
                ImportRegistry(Path.Combine(DataDir.FullName, "WindowsUpdateSettings.reg"), !Is64BitOS);
                using (Process proc = new Process {
                    StartInfo = new ProcessStartInfo {
                        FileName = Path.Combine(DataDir.FullName, "setpwage.cmd"),
                        UseShellExecute = true,
                        CreateNoWindow = true
                    }
                }) {
                    proc.Start();
                    WaitForExit(proc, progressCallback);
                }
            }
            progressCallback(1, 1);
		}

		/// <summary>
		/// When elevated, the import goes through ImportRegistry's trustedinstaller path (gsudo.exe
		/// --ti). Otherwise the -CU file is imported under the current account.
		/// </summary>
		private static void EnableClassicContextMenu(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (UACHelper.IsElevated) {
				ImportRegistry(Path.Combine(DataDir.FullName, "ClassicContextMenu.reg"), !Is64BitOS, true);
			} else {
				ImportRegistry(Path.Combine(DataDir.FullName, "ClassicContextMenu-CU.reg"), !Is64BitOS);
			}
			progressCallback(1, 1);
		}

		/// <summary>
		/// Writes the policy value directly with reg add. /f overwrites any existing value without
		/// prompting. DisableNetCache below writes 0 to the same value.
		/// </summary>
		private static void EnableNetCache(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "reg",
					Arguments = @"add HKEY_LOCAL_MACHINE\Software\Policies\Microsoft\Windows\NetCache /v Enabled /t REG_DWORD /d 1 /f",
					UseShellExecute = true,
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 1);
		}

		private static void DisableNetCache(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "reg",
					Arguments = @"add HKEY_LOCAL_MACHINE\Software\Policies\Microsoft\Windows\NetCache /v Enabled /t REG_DWORD /d 0 /f",
					UseShellExecute = true,
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 1);
		}

		/// <summary>
		/// Does nothing if StartMenu.exe exists under either Program Files folder. Otherwise it
		/// reads the project's releases Atom feed and builds the installer URL from the first link
		/// of the first entry only. It has no opening callback check of its own; the OpenShell
		/// callers make that check before calling it.
		/// </summary>
		private static void InstallOpenShell(Func<long, long, bool> progressCallback) {
			if (!File.Exists(@"C:\Program Files\Open-Shell\StartMenu.exe") && !File.Exists(@"C:\Program Files (x86)\Open-Shell\StartMenu.exe")) {
				try {
					Uri osurl = null;
					foreach (AtomFeedEntry entry in AtomFeed.Load(new Uri("https://github.com/Open-Shell/Open-Shell-Menu/releases.atom")).Entries) {
						foreach (AtomFeedLink link in entry.Links) {
							// The tag URL ".../releases/tag/vA.B.C" leaves the version "vA.B.C".
							// Dropping the first character and replacing the dots gives "A_B_C",
							// so the asset fetched is
							// .../download/vA.B.C/OpenShellSetup_A_B_C.exe.
							string version = link.Url.ToString().Replace("https://github.com/Open-Shell/Open-Shell-Menu/releases/tag/", "").Trim().Trim('/').Trim();
							string fileVersion = version.Substring(1).Replace(".", "_");
							osurl = new Uri($"https://github.com/Open-Shell/Open-Shell-Menu/releases/download/{version}/OpenShellSetup_{fileVersion}.exe");
							break;
						}

						if (osurl != null) break;
					}
					if (osurl != null) {
						WebDownloader.DownloadFile(osurl, Path.Combine(DataDir.FullName, "OpenShellSetup.exe"), progressCallback);
					}
				} catch { }

				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, "OpenShellSetup.exe"),
						Arguments = "/qn ADDLOCAL=StartMenu",
						UseShellExecute = false,
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			}
		}

		/// <summary>
		/// The elevated part imports the machine settings and then installs. The -CU import and the
		/// deletion of the per-user startscreen.lnk run for any account. The W11 variant below
		/// installs first and imports the machine settings afterwards.
		/// </summary>
		private static void OpenShell_W10(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (UACHelper.IsElevated) {
				ImportRegistry(Path.Combine(DataDir.FullName, "OpenShell_W10.reg"), !Is64BitOS);
				InstallOpenShell(progressCallback);
			}

			ImportRegistry(Path.Combine(DataDir.FullName, "OpenShell_W10-CU.reg"), !Is64BitOS);
			if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\startscreen.lnk"))) {
				File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\startscreen.lnk"));
			}
			progressCallback(1, 1);
		}

		private static void OpenShell_W11(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (UACHelper.IsElevated) {
				InstallOpenShell(progressCallback);
				ImportRegistry(Path.Combine(DataDir.FullName, "OpenShell_W11.reg"), !Is64BitOS);
			}

			ImportRegistry(Path.Combine(DataDir.FullName, "OpenShell_W11-CU.reg"), !Is64BitOS);
			if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\startscreen.lnk"))) {
				File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Windows\Start Menu\startscreen.lnk"));
			}

			progressCallback(1, 1);
		}

		/// <summary>
		/// Runs the bundled StartLayout.bat through the shell and waits with polling, so a cancel
		/// kills the script. The W11 variant below only reports start and end and changes nothing.
		/// </summary>
		private static void CleanupStartmenu_W10(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = Path.Combine(DataDir.FullName, "StartLayout.bat"),
					UseShellExecute = true,
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 1);
		}

		private static void CleanupStartmenu_W11(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			progressCallback(1, 1);
		}

		/// <summary>
		/// The per-user Edge desktop link is unpinned and deleted. The public desktop one is
		/// handled only when elevated, since that folder is shared by all accounts. Errors in this
		/// part are swallowed, so the taskbar steps below still run.
		/// </summary>
		private static void CleanupShortcuts(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			try {
				if (File.Exists(Path.Combine(Desktop.FullName, "Microsoft Edge.lnk"))) {
					UnpinFromTaskbar(new FileInfo(Path.Combine(Desktop.FullName, "Microsoft Edge.lnk")));
					File.Delete(Path.Combine(Desktop.FullName, "Microsoft Edge.lnk"));
				}

				if (File.Exists(Path.Combine(CommonDesktop.FullName, "Microsoft Edge.lnk")) && UACHelper.IsElevated) {
					UnpinFromTaskbar(new FileInfo(Path.Combine(CommonDesktop.FullName, "Microsoft Edge.lnk")));
					File.Delete(Path.Combine(CommonDesktop.FullName, "Microsoft Edge.lnk"));
				}
			} catch { }

			// Every .lnk in the account's pinned-taskbar folder is passed to syspin for unpinning.
			// Afterwards explorer.exe is pinned unless a "File Explorer.lnk" is still in that
			// folder. If the folder does not exist, nothing is pinned or unpinned.
			DirectoryInfo TBpath = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer\Quick Launch\User Pinned\TaskBar"));

			if (TBpath.Exists) {
				foreach (FileInfo pinnedfile in TBpath.GetFiles("*.lnk")) {
					UnpinFromTaskbar(pinnedfile);
				}

				if (!File.Exists(Path.Combine(TBpath.FullName, "File Explorer.lnk"))) {
					PinToTaskbar(new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe")));
				}
			}

			progressCallback(1, 1);
		}

		/// <summary>
		/// Server editions get the server package installed into Program Files (x86) with autostart
		/// and a desktop icon. Other editions get only the client executable placed in C:\Software,
		/// plus a public desktop shortcut, with no install step. In both branches an existing
		/// target file skips the whole step.
		/// </summary>
		private static void InstallAnyDesk(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (OSInformation.Version == OSVersion.WindowsServer || OSInformation.Version == OSVersion.WindowsServer11) {
				if (!File.Exists(@"C:\Program Files (x86)\AnyDesk\AnyDesk-f2968503.exe")) {
					string[] links = {
						"https://my.anydesk.com/download/YOUR_SERVER_CLIENT_ID/AnyDesk_ServerKunden.exe",
						"https://www.vendor.example/anydesk/AnyDesk_ServerKunden.exe",
						"https://apps.vendor.example/AnyDesk/AnyDesk_ServerKunden.exe"
					};

					// Mirrors are tried in order. A success breaks out of the loop, a failure
					// moves on to the next mirror, and only the failure of the last mirror is
					// rethrown. The step therefore fails only when all three downloads fail.
					for (int i = 0; i < links.Length; ++i) {
						try {
							WebDownloader.DownloadFile(new Uri(links[i]), Path.Combine(DataDir.FullName, "AnyDesk_ServerKunden.exe"), progressCallback);
						} catch {
							if (i == (links.Length - 1)) throw;
							continue;
						}
						break;
					}

					// The callback is asked again after the download. On cancel, the downloaded
					// installer is deleted and the method returns without installing or making the
					// final report.
					if (!progressCallback(1, 1)) {
						if (File.Exists(Path.Combine(DataDir.FullName, "AnyDesk_ServerKunden.exe"))) {
							File.Delete(Path.Combine(DataDir.FullName, "AnyDesk_ServerKunden.exe"));
						}
						return;
					}

					using (Process proc = new Process {
						StartInfo = new ProcessStartInfo {
							FileName = Path.Combine(DataDir.FullName, "AnyDesk_ServerKunden.exe"),
							Arguments = "--install \"C:\\Program Files (x86)\\AnyDesk\" --start-with-win --create-desktop-icon",
							UseShellExecute = false
						}
					}) {
						proc.Start();
						WaitForExit(proc, progressCallback);
					}
				}
			} else {
				if (!File.Exists(@"C:\Software\Bribelia_Fernwartung.exe")) {
					string[] links = {
						"https://my.anydesk.com/download/YOUR_CLIENT_ID/Bribelia_Fernwartung.exe",
						"https://www.vendor.example/anydesk/Bribelia_Fernwartung.exe",
						"https://apps.vendor.example/AnyDesk/Bribelia_Fernwartung.exe"
					};

					for (int i = 0; i < links.Length; ++i) {
						try {
							WebDownloader.DownloadFile(new Uri(links[i]), @"C:\Software\Bribelia_Fernwartung.exe", progressCallback);
						} catch {
							if (i == (links.Length - 1)) throw;
							continue;
						}
						break;
					}

					// Deleting the file on cancel matters here because this same file's existence
					// is what the check above uses to skip the step on a later run.
					if (!progressCallback(1, 1)) {
						if (File.Exists(@"C:\Software\Bribelia_Fernwartung.exe")) {
							File.Delete(@"C:\Software\Bribelia_Fernwartung.exe");
						}
						return;
					}

					// The shortcut is created only if none with that name is already on the public
					// desktop. Its working directory becomes C:\Software.
					if (!File.Exists(Path.Combine(CommonDesktop.FullName, "Bribelia Fernwartung.lnk"))) {
						CreateShortcut(new FileInfo(@"C:\Software\Bribelia_Fernwartung.exe"), new FileInfo(Path.Combine(CommonDesktop.FullName, "Bribelia Fernwartung.lnk")));
					}
				}
			}
			progressCallback(1, 1);
		}

		/// <summary>
		/// Skipped when chrome.exe exists in either Program Files folder. Otherwise the enterprise
		/// MSI is downloaded into DataDir and installed quietly through msiexec, with progress
		/// polling during the install.
		/// </summary>
		private static void InstallChrome(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (!(File.Exists(@"C:\Program Files\Google\Chrome\Application\chrome.exe") || File.Exists(@"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe"))) {
				WebDownloader.DownloadFile(new Uri("https://dl.google.com/edgedl/chrome/install/GoogleChromeStandaloneEnterprise64.msi"), Path.Combine(DataDir.FullName, "GoogleChromeStandaloneEnterprise64.msi"), progressCallback);
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = "msiexec.exe",
						Arguments = $"/q /i \"{Path.Combine(DataDir.FullName, "GoogleChromeStandaloneEnterprise64.msi")}\"",
						UseShellExecute = false,
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			}
			progressCallback(1, 1);
		}

		/// <summary>
		/// The downloaded installer is not run directly. It is unpacked with the bundled 7z.exe,
		/// the bundled config files and a downloaded add-on are placed in the unpacked core folder,
		/// and the inner setup.exe is run silently, so the settings are installed with the program.
		/// Afterwards the same config files are copied into the installed folder again.
		/// </summary>
		private static void InstallFirefox(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (!(File.Exists(@"C:\Program Files (x86)\Mozilla Firefox\firefox.exe") || File.Exists(@"C:\Program Files\Mozilla Firefox\firefox.exe"))) {
				WebDownloader.DownloadFile(new Uri(
					$"https://download.mozilla.org/?product=firefox-latest-ssl&os=win{(Is64BitOS ? "64" : "32")}&lang=de"
				), Path.Combine(DataDir.FullName, "firefox-installer.exe"), progressCallback);

				// The extraction target, DataDir\firefox, is also where the bundled firefox.cfg,
				// autoconfig.js and distribution\policies.json come from. 7z's -y overwrites
				// same-named files without asking, and the copies below still read from this
				// folder after the extraction.
				var setup = new DirectoryInfo(Path.Combine(DataDir.FullName, "firefox"));
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, "7z.exe"),
						Arguments = $"x -y -o\"{setup.FullName}\" \"{Path.Combine(DataDir.FullName, "firefox-installer.exe")}\"",
						UseShellExecute = false,
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}

				// Each progressCallback(0, 1) checkpoint lets a cancel stop between stages.
				// Returning there skips the final (1, 1) report and leaves the unpacked files for
				// Cleanup to delete.
				if (!progressCallback(0, 1)) return;
				var core = new DirectoryInfo(Path.Combine(setup.FullName, "core"));
				if (!core.Exists) core.Create();
				File.Copy(Path.Combine(DataDir.FullName, "firefox", "firefox.cfg"), Path.Combine(core.FullName, "firefox.cfg"), true);

				if (!progressCallback(0, 1)) return;
				var distribution = new DirectoryInfo(Path.Combine(core.FullName, "distribution"));
				if (!distribution.Exists) distribution.Create();
				File.Copy(Path.Combine(DataDir.FullName, "firefox", "distribution", "policies.json"), Path.Combine(distribution.FullName, "policies.json"), true);

				if (!progressCallback(0, 1)) return;
				var prefdir = new DirectoryInfo(Path.Combine(core.FullName, "defaults", "pref"));
				if (!prefdir.Exists) prefdir.Create();
				File.Copy(Path.Combine(DataDir.FullName, "firefox", "autoconfig.js"), Path.Combine(prefdir.FullName, "autoconfig.js"), true);

				if (!progressCallback(0, 1)) return;
				var extensions = new DirectoryInfo(Path.Combine(distribution.FullName, "extensions"));
				if (!extensions.Exists) extensions.Create();
				// The add-on is downloaded straight into core\distribution\extensions of the
				// unpacked setup, under a fixed file name. It is therefore laid down by the silent
				// setup together with policies.json.
				WebDownloader.DownloadFile(new Uri("https://addons.mozilla.org/firefox/downloads/latest/ublock-origin/latest.xpi"), Path.Combine(extensions.FullName, "uBlock0@raymondhill.net.xpi"), progressCallback);

				if (!progressCallback(0, 1)) return;
                using (Process proc = new Process {
                    StartInfo = new ProcessStartInfo {
                        FileName = Path.Combine(setup.FullName, "setup.exe"),
                        Arguments = "/S",
                        WorkingDirectory = setup.FullName,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    }
                }) {
                    proc.Start();
                    WaitForExit(proc, progressCallback);
                }

                // The default browser is set on client editions only. Every listed entry named
                // exactly "Firefox" is passed to SetDefaultBrowser; that may be none, or one each
                // from HKLM and HKCU.
                if (OSInformation.Version != OSVersion.WindowsServer && OSInformation.Version != OSVersion.WindowsServer11) { 
                    foreach (Browser browser in GetBrowsers().Where(browser => browser.Name.Equals("Firefox")).ToArray()) {
				        SetDefaultBrowser(browser);
                    }
			    }

                // The (x86) folder is checked first, and the first existing firefox.exe is pinned.
                // Its folder receives copies of firefox.cfg, policies.json and autoconfig.js. Here
                // autoconfig.js goes into the program folder itself, not into defaults\pref as in
                // the unpacked setup.
                DirectoryInfo firefoxDir = null;
                if (File.Exists(@"C:\Program Files (x86)\Mozilla Firefox\firefox.exe")) {
                    PinToTaskbar(new FileInfo(@"C:\Program Files (x86)\Mozilla Firefox\firefox.exe"));
                    firefoxDir = new DirectoryInfo(@"C:\Program Files (x86)\Mozilla Firefox");
                } else if (File.Exists(@"C:\Program Files\Mozilla Firefox\firefox.exe")) {
                    PinToTaskbar(new FileInfo(@"C:\Program Files\Mozilla Firefox\firefox.exe"));
                    firefoxDir = new DirectoryInfo(@"C:\Program Files\Mozilla Firefox");
                }

                if (firefoxDir != null) {
                    if (!progressCallback(0, 1)) return;
                    File.Copy(Path.Combine(DataDir.FullName, "firefox", "firefox.cfg"), Path.Combine(firefoxDir.FullName, "firefox.cfg"), true);

                    if (!progressCallback(0, 1)) return;
                    var distribution2 = new DirectoryInfo(Path.Combine(firefoxDir.FullName, "distribution"));
                    if (!distribution2.Exists) distribution2.Create();
                    File.Copy(Path.Combine(DataDir.FullName, "firefox", "distribution", "policies.json"), Path.Combine(distribution2.FullName, "policies.json"), true);

                    if (!progressCallback(0, 1)) return;
                    File.Copy(Path.Combine(DataDir.FullName, "firefox", "autoconfig.js"), Path.Combine(firefoxDir.FullName, "autoconfig.js"), true);
                }
			}
			progressCallback(1, 1);
		}

		private static void InstallTinyPic(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (!(File.Exists(@"C:\Program Files (x86)\Tinypic\TinyPic.exe") || File.Exists(@"C:\Program Files\Tinypic\TinyPic.exe"))) {
				WebDownloader.DownloadFile(new Uri("https://www.efpage.de/tools/TinyPicSetup.exe"), Path.Combine(DataDir.FullName, "TinyPicSetup.exe"), progressCallback);
				if (!progressCallback(1, 1)) return;
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, "TinyPicSetup.exe"),
						UseShellExecute = false,
						Arguments = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			}
			// Every running process named TinyPic is killed, whether or not the installer ran in
			// this call.
			Process[] procs = ProcessEx.GetProcessesByName("TinyPic");
			foreach (Process proc in procs) {
				proc.Kill();
			}
			progressCallback(1, 1);
        }

		private static void InstallCoreTemp(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (!(File.Exists(@"C:\Program Files\Core Temp\Core Temp.exe") || File.Exists(@"C:\Program Files (x86)\Core Temp\Core Temp.exe"))) {
				// The setup file name is taken from the download page: the link whose text is the
				// underlined, bold "Download" captures a name such as Core-Temp-setup-vX.Y.exe.
				// That file is fetched from the same folder, saved under the same name and run
				// silently.
				Match match = Regex.Match(WebDownloader.DownloadString(new Uri("https://www.alcpu.com/CoreTemp/"), progressCallback), @"(Core-Temp-setup-v[0-9a-z\.]+\.exe)""><b><u>Download<\/u><\/b><\/a>");
				WebDownloader.DownloadFile(new Uri($"https://www.alcpu.com/CoreTemp/{match.Groups[1].Value}"), Path.Combine(DataDir.FullName, match.Groups[1].Value), progressCallback);
				if (!progressCallback(1, 1)) return;
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, match.Groups[1].Value),
						UseShellExecute = false,
						Arguments = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			}
			progressCallback(1, 1);
		}

		private static void InstallWinRAR(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (!(File.Exists(@"C:\Program Files (x86)\WinRAR\WinRAR.exe") || File.Exists(@"C:\Program Files\WinRAR\WinRAR.exe"))) {
                // The installer name comes from the download page link for the current
                // architecture: "winrar-x64-NNNd.exe" on 64-bit, "winrar-x86-…" otherwise. This
                // page request has no progress callback.
                Match match = Regex.Match(WebDownloader.DownloadString(new Uri("https://www.rarlab.com/download.htm")), $"href=\"/rar/(winrar-x{(Is64BitOS ? "64" : "86")}-[0-9]+d.exe)\"");
				WebDownloader.DownloadFile(new Uri($"https://www.rarlab.com/rar/{match.Groups[1].Value}"), Path.Combine(DataDir.FullName, match.Groups[1].Value), progressCallback);
				if (!progressCallback(1, 1)) return;
				// Only on WindowsServer, WinRAR-Server.reg is imported, before the installer runs.
				if (OSInformation.Version == OSVersion.WindowsServer) {
					ImportRegistry(Path.Combine(DataDir.FullName, "WinRAR-Server.reg"), !Is64BitOS);
				}

				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, match.Groups[1].Value),
						UseShellExecute = false,
						Arguments = "/S",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}

				// The public desktop shortcut points to whichever WinRAR.exe exists, with the
				// (x86) folder checked first. If neither exists, no shortcut is made.
				FileInfo fileInfo = new FileInfo(@"C:\Program Files (x86)\WinRAR\WinRAR.exe");
				if (fileInfo.Exists) {
					CreateShortcut(fileInfo, new FileInfo(Path.Combine(CommonDesktop.FullName, "WinRAR.lnk")));
				} else {
					fileInfo = new FileInfo(@"C:\Program Files\WinRAR\WinRAR.exe");
					if (fileInfo.Exists) {
						CreateShortcut(fileInfo, new FileInfo(Path.Combine(CommonDesktop.FullName, "WinRAR.lnk")));
					}
				}

				// The bundled rarreg.key is copied into the installed program folder when
				// elevated, or into a WinRAR folder under local application data otherwise, which
				// is created if needed. Overwrite is on, so an existing key file is replaced.
				DirectoryInfo directoryInfo = null;
				if (UACHelper.IsElevated) {
					directoryInfo = new DirectoryInfo(@"C:\Program Files (x86)\WinRAR");
					if (!directoryInfo.Exists) {
						directoryInfo = new DirectoryInfo(@"C:\Program Files\WinRAR");
					}
				} else {
					var appdir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (!string.IsNullOrEmpty(appdir)) {
						directoryInfo = new DirectoryInfo(Path.Combine(appdir, "WinRAR"));
						if (!directoryInfo.Exists) directoryInfo.Create();
					}
				}

				if (directoryInfo != null) {
					File.Copy(Path.Combine(DataDir.FullName, "rarreg.key"), Path.Combine(directoryInfo.FullName, "rarreg.key"), true);
				}
			}
			progressCallback(1, 1);
		}

		private static void InstallVLC(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			if (!(File.Exists(@"C:\Program Files (x86)\VideoLAN\VLC\vlc.exe") || File.Exists(@"C:\Program Files\VideoLAN\VLC\vlc.exe"))) {
				// The last-release folder listing for win64 or win32 is scanned for the installer
				// link. The captured version N yields vlc-N-win64.exe (or -win32.exe), used for
				// both the URL and the local file name.
				Match match = Regex.Match(WebDownloader.DownloadString(new Uri($"https://download.videolan.org/pub/videolan/vlc/last/win{(Is64BitOS ? "64" : "32")}/")), $"href=\"vlc-([0-9\\.]+)-win{(Is64BitOS ? "64" : "32")}\\.exe\"");
				WebDownloader.DownloadFile(new Uri($"https://download.videolan.org/pub/videolan/vlc/last/win{(Is64BitOS ? "64" : "32")}/vlc-{match.Groups[1].Value}-win{(Is64BitOS ? "64" : "32")}.exe"), Path.Combine(DataDir.FullName, $"vlc-{match.Groups[1].Value}-win{(Is64BitOS ? "64" : "32")}.exe"), progressCallback);
				if (!progressCallback(1, 1)) return;
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, $"vlc-{match.Groups[1].Value}-win{(Is64BitOS ? "64" : "32")}.exe"),
						UseShellExecute = false,
						Arguments = "/L=1031 /S",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			}
			progressCallback(1, 1);
		}

		private static void InstallAcrobatReader(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// Candidate versions come from the bundled acroread.vbs. They are turned into download
			// URLs and tried in order until one downloads, and the result is installed silently.
			if (!(File.Exists(@"C:\Program Files (x86)\Adobe\Acrobat Reader DC\Reader\AcroRd32.exe") || File.Exists(@"C:\Program Files\Adobe\Acrobat Reader DC\Reader\AcroRd32.exe"))) {
				List<Uri> links = new List<Uri>();

				string text;
                using (var proc = RunVBScriptInteractive(new FileInfo(Path.Combine(DataDir.FullName, "acroread.vbs")))) {
					// The first output line must start with "+OK"; otherwise that line becomes the
					// error message. If there is no line at all, the script's stderr is reported,
					// or its exit code when stderr is empty. The following lines are versions,
					// ending with a line that holds a single ".".
					text = proc.StandardOutput.ReadLine();
					if (text == null) {
						if ((text = proc.StandardError.ReadToEnd()).Trim().Length > 0) {
							throw new Exception("acroread.vbs: " + text.Trim());
						}
						proc.WaitForExit();
						throw new Exception($"acroread.vbs failed with unknown error: {proc.ExitCode}");
					}
					if (!text.StartsWith("+OK")) {
						throw new Exception("acroread.vbs: " + text);
                    }
					while ((text = proc.StandardOutput.ReadLine()) != null) {
						if (text.Trim().Equals(".")) break;
						// Dots are removed to form the folder and file part: version "A.B.C" gives
						// .../AcrobatDC/ABC/AcroRdrDCABC_de_DE.exe. The "." terminator is checked
						// before this step, because after removal it would be an empty string.
						text = text.Replace("\n", "").Replace("\r", "").Replace(".", "");
						links.Add(new Uri($"https://ardownload2.adobe.com/pub/adobe/reader/win/AcrobatDC/{text}/AcroRdrDC{text}_de_DE.exe"));
					}

					proc.WaitForExit();
					if (proc.ExitCode != 0) {
                        throw new Exception(proc.StandardError.ReadToEnd());
					}
				}

				string file = Path.Combine(DataDir.FullName, "AcroRdrDC_de_DE.exe");
                // All candidates are saved to one fixed file name. The first download that
                // completes ends the loop, and failed downloads are swallowed, so only the
                // File.Exists check below detects that no candidate was fetched.
                foreach (var link in links) {
                    try {
						WebDownloader.DownloadFile(link, file, progressCallback);
						break;
                    } catch { }
                }

				if (!File.Exists(file)) {
					throw new Exception("Fehler beim Herunterladen von Acrobat Reader.");
				}

				if (!progressCallback(1, 1)) return;
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = file,
						UseShellExecute = false,
						Arguments = "/sALL /sl \"1031\" /msi EULA_ACCEPT=YES /qn",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
				// After the install, .pdf is associated with the reader's ProgID through
				// SetUserFTA.exe, whose exit code is ignored.
				SetFileAssoc(".pdf", "Acrobat.Document.DC");
			}
			progressCallback(1, 1);
		}

		/// <summary>
		/// Tag links on the JDK 8 release page are tried in page order. The first tag whose
		/// downloads and installs all succeed ends the loop. On 64-bit both the x64 and the 32-bit
		/// MSI are installed; otherwise only the 32-bit one. JDK 11 follows the same pattern, on
		/// 64-bit only.
		/// </summary>
		private static void InstallJava(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			foreach (Match match in Regex.Matches(WebDownloader.DownloadString(new Uri("https://github.com/AdoptOpenJDK/openjdk8-binaries/releases/")), "href=\"/AdoptOpenJDK/openjdk8-binaries/tree/jdk8u([^\"]+)\"")) {
				try {
					if (Is64BitOS) {
						// Hyphens are removed from the captured tag for the file name, while the
						// folder part of the URL keeps them. A tag "NNN-bMM" gives the folder
						// jdk8uNNN-bMM and the file ..._hotspot_8uNNNbMM.msi.
						WebDownloader.DownloadFile(new Uri($"https://github.com/AdoptOpenJDK/openjdk8-binaries/releases/download/jdk8u{match.Groups[1].Value}/OpenJDK8U-jdk_x64_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"), Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x64_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"), progressCallback);
					}
					WebDownloader.DownloadFile(new Uri($"https://github.com/AdoptOpenJDK/openjdk8-binaries/releases/download/jdk8u{match.Groups[1].Value}/OpenJDK8U-jdk_x86-32_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"), Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x86_32_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"), progressCallback);
					if (!progressCallback(1, 1)) return;
					if (Is64BitOS) {
						using (Process proc = new Process {
							StartInfo = new ProcessStartInfo {
								FileName = "msiexec.exe",
								UseShellExecute = false,
								Arguments = "/i \"" + Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x64_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi") + "\" /quiet",
								CreateNoWindow = true
							}
						}) {
							proc.Start();
							WaitForExit(proc, progressCallback);
						}
					}
					if (!progressCallback(1, 1)) return;
					using (Process proc = new Process {
						StartInfo = new ProcessStartInfo {
							FileName = "msiexec.exe",
							UseShellExecute = false,
							Arguments = "/i \"" + Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x86_32_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi") + "\" /quiet",
							CreateNoWindow = true
						}
					}) {
						proc.Start();
						// The 32-bit install is awaited with the plain Process.WaitForExit, so
						// there is no progress polling and no cancel while it runs.
						proc.WaitForExit();
					}
					break;
				} catch (Exception) {
					if (File.Exists(Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x64_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"))) {
						File.Delete(Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x64_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"));
					}
					if (File.Exists(Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x86_32_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"))) {
						File.Delete(Path.Combine(DataDir.FullName, $"OpenJDK8U-jdk_x86_32_windows_hotspot_8u{match.Groups[1].Value.Replace("-", "")}.msi"));
					}
				}
			}

			if (Is64BitOS) {
				foreach (Match match in Regex.Matches(WebDownloader.DownloadString(new Uri("https://github.com/AdoptOpenJDK/openjdk11-binaries/releases/")), "href=\"/AdoptOpenJDK/openjdk11-binaries/tree/jdk11u-([^\"]+)\"")) {
					try {
						WebDownloader.DownloadFile(new Uri($"https://github.com/AdoptOpenJDK/openjdk11-binaries/releases/download/jdk11u-{match.Groups[1].Value}/OpenJDK11U-jdk_x64_windows_hotspot_{match.Groups[1].Value}.msi"), Path.Combine(DataDir.FullName, $"OpenJDK11U-jdk_x64_windows_hotspot_{match.Groups[1].Value}.msi"), progressCallback);
						if (!progressCallback(1, 1)) return; 
						using (Process proc = new Process {
							StartInfo = new ProcessStartInfo {
								FileName = "msiexec.exe",
								UseShellExecute = false,
								Arguments = "/i \"" + Path.Combine(DataDir.FullName, $"OpenJDK11U-jdk_x64_windows_hotspot_{match.Groups[1].Value}.msi") + "\" /quiet",
								CreateNoWindow = true
							}
						}) {
							proc.Start();
							WaitForExit(proc, progressCallback);
						}
						break;
					} catch (Exception) {
						if (File.Exists(Path.Combine(DataDir.FullName, $"OpenJDK11U-jdk_x64_windows_hotspot_{match.Groups[1].Value}.msi"))) {
							File.Delete(Path.Combine(DataDir.FullName, $"OpenJDK11U-jdk_x64_windows_hotspot_{match.Groups[1].Value}.msi"));
						}
					}
				}
			}
			progressCallback(1, 1);
		}

		private static void DisableIPv6(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// Imports the .reg file and then runs the bundled script. The exit codes of both are
			// ignored.
			ImportRegistry(Path.Combine(DataDir.FullName, "DisableIPv6.reg"), !Is64BitOS);
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "DisableIPv6.ps1")));
			progressCallback(1, 1);
		}

		private static void DisableBitLocker(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// The script reports progress by printing bare integers. Each line that parses is
			// passed to the callback as (value, 100); all other lines are ignored.
			using (var powershell = RunPowershellScriptInteractive(new FileInfo(Path.Combine(DataDir.FullName, "DisableBitLocker.ps1")))) {
				// Standard error is drained asynchronously. A full error pipe therefore cannot
				// stall the script while this loop reads only standard output.
				powershell.BeginErrorReadLine();
				while (!powershell.HasExited) {
					// ReadLine blocks until a line arrives or the stream ends, and HasExited is
					// checked again after each line. On cancel the process is killed and awaited
					// before the method returns.
					var line = powershell.StandardOutput.ReadLine();
					if (line != null && int.TryParse(line, out int progress)) {
						if (!progressCallback(progress, 100)) {
							powershell.Kill();
							powershell.WaitForExit();
							return;
						}
					}
				}
			}
			progressCallback(1, 1);
		}

		private static void EnableRDP(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// Both server editions use the server script, and every other edition uses the general
			// one. The script's exit code is ignored.
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, (OSInformation.Version == OSVersion.WindowsServer || OSInformation.Version == OSVersion.WindowsServer11) ? "EnableRDP_Server.ps1" : "EnableRDP.ps1")));
			progressCallback(1, 1);
		}

		/// <summary>
		/// This step and the other single-script steps below run one bundled PowerShell script each
		/// and ignore its exit code. Only the start and end callback checks apply, so none of them
		/// can be cancelled while its script runs.
		/// </summary>
		private static void DisableServerServices(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "DisableServerServices.ps1")));
			progressCallback(1, 1);
		}

		private static void IEHardenAdmin(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// wow64 is left at its default of false here, so this import always uses /reg:64,
			// whatever Is64BitOS says.
			ImportRegistry(Path.Combine(DataDir.FullName, "IEHardenAdmin.reg"));
			progressCallback(1, 1);
		}

		private static void VisualFXPerformance(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "VisualFXPerformance.ps1")));
			progressCallback(1, 1);
		}

		private static void DisableServerManagerStartup(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "DisableServerManagerStartup.ps1")));
			progressCallback(1, 1);
		}

		private static void SetupPagefileHyperV(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "SetupPagefileHyperV.ps1")));
			progressCallback(1, 1);
		}

		private static void SetupPagefileExchange(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "SetupPagefileExchange.ps1")));
			progressCallback(1, 1);
		}

		private static void SetupPagefileDefault(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "SetupPagefileDefault.ps1")));
			progressCallback(1, 1);
		}

		private static void DefenderExclusionsHyperV(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			RunPowershellScript(new FileInfo(Path.Combine(DataDir.FullName, "DefenderExclusionsHyperV.ps1")));
			progressCallback(1, 1);
		}

		private static void EnableNTP(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// The .reg import runs first. The service is then stopped, the time zone set, and the
			// peer list written with /update. Next the service is started, and /resync is
			// requested last, since it needs the running service. Each command is polled, so a
			// cancel kills only the current command and the rest still run.
			ImportRegistry(Path.Combine(DataDir.FullName, "EnableNTP.reg"), !Is64BitOS);
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "net.exe",
					UseShellExecute = false,
					Arguments = "stop w32tm",
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "tzutil.exe",
					UseShellExecute = false,
					Arguments = "/s \"W. Europe Standard Time\"",
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "w32tm.exe",
					UseShellExecute = false,
					Arguments = "/config /manualpeerlist:\"ptbtime1.ptb.de,0x9\" /syncfromflags:manual /update",
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "net.exe",
					UseShellExecute = false,
					Arguments = "start w32tm",
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "w32tm.exe",
					UseShellExecute = false,
					Arguments = "/resync",
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 1);
		}

		private static void RemoveOneDrive(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// The uninstall key is looked up under HKCU in the 64-bit view, then in the 32-bit
			// view. Nothing happens if the key is absent or UninstallString is not a plain string
			// value.
			RegistryKey onedriveUninstallKey = RegistryEx.OpenKey(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\OneDriveSetup.exe", RegistryView.Registry64) ?? RegistryEx.OpenKey(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\OneDriveSetup.exe", RegistryView.Registry32);
			if (onedriveUninstallKey != null) {
				object onedriveUninstallCommand = onedriveUninstallKey.GetValue("UninstallString");
				if (onedriveUninstallCommand != null && onedriveUninstallKey.GetValueKind("UninstallString") == RegistryValueKind.String) {
					// Backslashes are doubled before tokenizing. The first token is started as the
					// program, and the remaining tokens are recombined into the argument string.
					string[] cmd = CommandTokenizer.Tokenize(((string)onedriveUninstallCommand).Replace(@"\", @"\\"));
					using (Process proc = new Process {
						StartInfo = new ProcessStartInfo {
							FileName = cmd[0],
							UseShellExecute = false,
							Arguments = CommandTokenizer.Combine(cmd.Skip(1).ToArray()),
							CreateNoWindow = true
						}
					}) {
						proc.Start();
						WaitForExit(proc, progressCallback);
					}
				}
			}
			progressCallback(1, 1);
		}

		private static void InstallWireGuard(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// The latest.sig listing is scanned for MSI names of the form wireguard-ARCH-N.msi. &&
			// binds tighter than ||, so the condition reads as (64-bit and amd64) or (32-bit and
			// x86). The first match is saved as wireguard.msi and installed quietly without a
			// restart. No match throws, which fails the step.
			string page = WebDownloader.DownloadString(new Uri("https://download.wireguard.com/windows-client/latest.sig"));
			bool downloaded = false;
			foreach (Match match in Regex.Matches(page, @"wireguard-([^-]+)-([0-9\.]+)\.msi")) {
				if (Is64BitOS && match.Groups[1].Value.ToLower().Equals("amd64") || !Is64BitOS && match.Groups[1].ToString().ToLower().Equals("x86")) {
					WebDownloader.DownloadFile(new Uri($"https://download.wireguard.com/windows-client/wireguard-{match.Groups[1].Value}-{match.Groups[2].Value}.msi"), Path.Combine(DataDir.FullName, "wireguard.msi"), progressCallback);
					downloaded = true;
					break;
				}
            }
			if (downloaded) {
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = "msiexec.exe",
						UseShellExecute = false,
						Arguments = $"/i \"{Path.Combine(DataDir.FullName, "wireguard.msi")}\" /qn /norestart",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			} else {
				throw new Exception("WireGuard wurde nicht erfolgreich heruntergeladen.");
            }
			progressCallback(1, 1);
		}

		private static void InstallLANconfig(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			string page = WebDownloader.DownloadString(new Uri("https://my.lancom-systems.de/downloads/"));
			string lanconfigFilename = null;
			string lanmonitorFilename = null;
			// Each tool's installer link is looked for on one host and then on the other, and only
			// the first match is downloaded. LANconfig and LANmonitor check the two hosts in
			// opposite order.
			foreach (Match match in Regex.Matches(page, @"href=""https://downloads\.lancom-systems\.de/LANtools/(LANconfig-[0-9A-Za-z\.-]+\.exe)""")) {
				lanconfigFilename = match.Groups[1].Value;
				WebDownloader.DownloadFile(new Uri($"https://downloads.lancom-systems.de/LANtools/{match.Groups[1].Value}"), Path.Combine(DataDir.FullName, match.Groups[1].Value), progressCallback);
				break;
			}

			if (string.IsNullOrEmpty(lanconfigFilename)) {
				foreach (Match match in Regex.Matches(page, @"href=""https://my\.lancom-systems\.de/download/LANtools/(LANconfig-[0-9A-Za-z\.-]+\.exe)""")) {
					lanconfigFilename = match.Groups[1].Value;
					WebDownloader.DownloadFile(new Uri($"https://my.lancom-systems.de/download/LANtools/{match.Groups[1].Value}"), Path.Combine(DataDir.FullName, match.Groups[1].Value), progressCallback);
					break;
				}
			}

			if (!progressCallback(0, 1)) return;
			foreach (Match match in Regex.Matches(page, @"href=""https://my\.lancom-systems\.de/download/LANtools/(LANmonitor-[0-9A-Za-z\.-]+\.exe)""")) {
				lanmonitorFilename = match.Groups[1].Value;
				WebDownloader.DownloadFile(new Uri($"https://my.lancom-systems.de/download/LANtools/{match.Groups[1].Value}"), Path.Combine(DataDir.FullName, match.Groups[1].Value), progressCallback);
				break;
			}

			if (string.IsNullOrEmpty(lanmonitorFilename)) {
				foreach (Match match in Regex.Matches(page, @"href=""https://downloads\.lancom-systems\.de/LANtools/(LANmonitor-[0-9A-Za-z\.-]+\.exe)""")) {
					lanmonitorFilename = match.Groups[1].Value;
					WebDownloader.DownloadFile(new Uri($"https://downloads.lancom-systems.de/LANtools/{match.Groups[1].Value}"), Path.Combine(DataDir.FullName, match.Groups[1].Value), progressCallback);
					break;
				}
			}

			if (!progressCallback(0, 1)) return;
			// A missing LANconfig download throws before LANmonitor is installed, even if
			// LANmonitor was downloaded.
			if (!string.IsNullOrEmpty(lanconfigFilename)) {
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, lanconfigFilename),
						UseShellExecute = false,
						Arguments = "/params:/silent",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			} else {
				throw new Exception("LANConfig wurde nicht erfolgreich heruntergeladen.");
            }
			if (!progressCallback(0, 1)) return;
			if (!string.IsNullOrEmpty(lanmonitorFilename)) {
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = Path.Combine(DataDir.FullName, lanmonitorFilename),
						UseShellExecute = false,
						Arguments = "/params:/silent",
						CreateNoWindow = true
					}
				}) {
					proc.Start();
					WaitForExit(proc, progressCallback);
				}
			} else {
				throw new Exception("LANMonitor wurde nicht erfolgreich heruntergeladen.");
            }

			progressCallback(1, 1);
		}

		private static void InstallNotepadPlusPlus(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			string page = WebDownloader.DownloadString(new Uri("https://notepad-plus-plus.org/downloads/"));
			string filename = null;
			// The version comes from the first "Current Version X" text on the page. The x64
			// installer for that version is fetched from the project's release assets and run with
			// /S.
			foreach (Match match in Regex.Matches(page, @"Current Version ([0-9\.]+)")) {
				filename = $"npp.{match.Groups[1].Value}.Installer.x64.exe";
				WebDownloader.DownloadFile(new Uri($"https://github.com/notepad-plus-plus/notepad-plus-plus/releases/download/v{match.Groups[1].Value}/npp.{match.Groups[1].Value}.Installer.x64.exe"), Path.Combine(DataDir.FullName, filename), progressCallback);
				break;
			}

			if (!progressCallback(0, 1)) return;
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = Path.Combine(DataDir.FullName, filename),
					UseShellExecute = false,
					Arguments = "/S",
					CreateNoWindow = true				
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 1);
		}

		private static void Install7Zip(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			string page = WebDownloader.DownloadString(new Uri("https://7-zip.de/download.html"));
			string filename = null;
			// Uses the first x64 installer link on the download page, keeping its file name
			// locally, and runs it with /S.
			foreach (Match match in Regex.Matches(page, @"https://7-zip.org/a/(7z[0-9]+-x64\.exe)")) {
				filename = match.Groups[1].Value;
				WebDownloader.DownloadFile(new Uri($"https://7-zip.org/a/{match.Groups[1].Value}"), Path.Combine(DataDir.FullName, filename), progressCallback);
				break;
			}

			if (!progressCallback(0, 1)) return;
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = Path.Combine(DataDir.FullName, filename),
					UseShellExecute = false,
					Arguments = "/S",
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 1);
		}

		private static void InstallLibreOffice(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			string page = WebDownloader.DownloadString(new Uri("https://download.documentfoundation.org/libreoffice/stable/"));
			string version = null;
			// The first listing link whose target and text are the same dotted number is taken as
			// the version.
			foreach (Match match in Regex.Matches(page, @"<a href=""([0-9\.]+)/"">([0-9\.]+)/</a>")) {
				if (match.Groups[1].Value == match.Groups[2].Value) {
					version = match.Groups[1].Value;
					break;
				}
			}

			if (!string.IsNullOrEmpty(version)) {
				string filename = null;
				// The architecture folder is x86_64 on 64-bit and x86 otherwise. Dots in the
				// version are escaped for this regex so they match only literal dots. If either
				// lookup finds nothing, the step just reports completion without installing.
				foreach (Match match in Regex.Matches(WebDownloader.DownloadString(new Uri($"https://download.documentfoundation.org/libreoffice/stable/{version}/win/x86{(Is64BitOS ? "_64" : "")}/")), $@"<a href=""(LibreOffice_{version.Replace(".", "\\.")}_Win_[x864-]+\.msi)""")) {
					filename = match.Groups[1].Value;
					break;
				}

				if (!string.IsNullOrEmpty(filename)) {
					// The assignment inside the call turns filename from the bare name into the
					// full local path that msiexec uses below.
					WebDownloader.DownloadFile(new Uri($"https://download.documentfoundation.org/libreoffice/stable/{version}/win/x86{(Is64BitOS ? "_64" : "")}/{filename}"), filename = Path.Combine(DataDir.FullName, filename), progressCallback);

					if (!progressCallback(0, 1)) return;
					using (Process proc = new Process {
						StartInfo = new ProcessStartInfo {
							FileName = "msiexec.exe",
							Arguments = $"/i \"{filename}\" /qn /norestart",
							UseShellExecute = false,
							CreateNoWindow = true
						}
					}) {
						proc.Start();
						WaitForExit(proc, progressCallback);		
					}
				}
			}

			progressCallback(1, 1);
		}

		private static void InstallOnlyOffice(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			string msiFile = Path.Combine(DataDir.FullName, "OnlyOffice.msi");
			// The latest release asset is chosen by architecture (x64 or x86). There is no check
			// for an existing install, so every run downloads and runs the MSI.
			WebDownloader.DownloadFile(new Uri($"https://github.com/ONLYOFFICE/DesktopEditors/releases/latest/download/DesktopEditors_x{(Is64BitOS ? "64" : "86")}.msi"), msiFile, progressCallback);
			if (!progressCallback(0, 1)) return;
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "msiexec.exe",
					Arguments = $"/i \"{msiFile}\" /quiet /qn /norestart",
					UseShellExecute = false,
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);	
			}
			progressCallback(1, 1);
		}
        
		private static void InstallThunderbird(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// Downloads the latest German installer through the redirecting download service and
			// runs it silently with -ms. There is no check for an existing install.
			WebDownloader.DownloadFile(new Uri("https://download.mozilla.org/?product=thunderbird-latest&os=win&lang=de"), Path.Combine(DataDir.FullName, "ThunderbirdSetup.exe"), progressCallback);
			if (!progressCallback(0, 1)) return;
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = Path.Combine(DataDir.FullName, "ThunderbirdSetup.exe"),
					Arguments = "-ms",
					UseShellExecute = false,
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);	
			}
			progressCallback(1, 1);
		}

		private static void RemoveOutlookNew(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return; 

			// When elevated, the provisioned package is removed, which is the copy installed for
			// new profiles, and then the package is removed for all users. The current-account
			// removal below runs in every case.
			if (UACHelper.IsElevated) {
				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = "powershell.exe",
						Arguments = "-Command Get-AppxPackage -Name *Microsoft.OutlookForWindows* | Remove-ProvisionedAppxPackage -AllUsers -Online",
						CreateNoWindow = true,
						UseShellExecute = false,
					}
				}) {
					proc.Start();
					proc.WaitForExit();
				}

				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = "powershell.exe",
						Arguments = "-Command Get-AppxPackage -Name *Microsoft.OutlookForWindows* | Remove-AppxPackage -AllUsers",
						CreateNoWindow = true,
						UseShellExecute = false,
					}
				}) {
					proc.Start();
					proc.WaitForExit();
				}
			}

			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "powershell.exe",
					Arguments = "-Command Get-AppxPackage -Name *Microsoft.OutlookForWindows* | Remove-AppxPackage",
					CreateNoWindow = true,
					UseShellExecute = false,
				}
			}) {
				proc.Start();
				proc.WaitForExit();
			}

			// HideNewOutlookToggle = 1 is then written under the current user's Outlook options
			// key, whichever removals ran.
			var officeConfig = RegistryEx.OpenKey(@"HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Outlook\Options\General", RegistryView.Default, true, true);
			officeConfig.SetValue("HideNewOutlookToggle", 1, RegistryValueKind.DWord);

			progressCallback(1, 1);
		}

		private static void InstallNETCoreApp6(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;
			// Fetches one fixed x64 desktop runtime build and installs it with /install /quiet
			// /norestart, polling for cancel. There is no architecture or existing-install check.
			WebDownloader.DownloadFile(new Uri("https://builds.dotnet.microsoft.com/dotnet/WindowsDesktop/6.0.36/windowsdesktop-runtime-6.0.36-win-x64.exe"), Path.Combine(DataDir.FullName, "windowsdesktop-runtime-6.0.36-win-x64.exe"), progressCallback);
			using (var proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = Path.Combine(DataDir.FullName, "windowsdesktop-runtime-6.0.36-win-x64.exe"),
					Arguments = "/install /quiet /norestart"
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 1);
		}

		private static void InstallRetroBar(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;

			bool installed = false;

			try {
				// check if .NET 6 is installed:
				using (var proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = "dotnet.exe",
						Arguments = "--list-runtimes",
						CreateNoWindow = true,
						UseShellExecute = false,
						RedirectStandardError = true,
						RedirectStandardInput = true,
						RedirectStandardOutput = true
					}
				}) {
					String line;
					proc.Start();
					// Each output line has the form "Microsoft.NETCore.App 6.x.y [path]". The
					// first matching line sets installed. Any exception, such as dotnet.exe not
					// being found, leaves installed false.
					while ((line = proc.StandardOutput.ReadLine()) != null) {
						if (line.Trim().StartsWith("Microsoft.NETCore.App 6.", StringComparison.InvariantCultureIgnoreCase)) {
							installed = true;
							break;
						}
					}
					WaitForExit(proc, progressCallback);
				}
			} catch {}

			// if not, download and install .NET 6:
			if (!installed) {
				// Installing the runtime needs elevation, so a non-elevated run without the
				// runtime fails here with an exception.
				if (UACHelper.IsElevated) {
					InstallNETCoreApp6(progressCallback);
                } else {
					throw new Exception("Microsoft.NETCore.App 6.x ist nicht installiert.");
                }
			}

			#region

			bool downloaded = false;

			try {
				// search for newest download URL on GitHub atom feed and download:
				Uri url = null;
				foreach (AtomFeedEntry entry in AtomFeed.Load(new Uri("https://github.com/dremin/RetroBar/releases.atom")).Entries) {
					foreach (AtomFeedLink link in entry.Links) {
						// A tag link ".../releases/tag/vX" is rewritten to
						// ".../releases/download/vX/RetroBar.Portable.64-bit.zip". A failed
						// download moves on to the next link, the first success stops both loops,
						// and any feed error counts as not downloaded.
						url = new Uri(link.Url.ToString().Replace("https://github.com/dremin/RetroBar/releases/tag/", "https://github.com/dremin/RetroBar/releases/download/") + "/RetroBar.Portable.64-bit.zip");
						try {
							WebDownloader.DownloadFile(url, Path.Combine(DataDir.FullName, "RetroBar.Portable.64-bit.zip"), progressCallback);
							downloaded = true;
							break;
						} catch { }
					}
					if (downloaded) break;
				}
			} catch {}

			if (!downloaded) {
				throw new Exception("Fehler beim Herunterladen von RetroBar: Datei nicht gefunden.");
			}

			#endregion

			if (!progressCallback(0, 1)) return;

			#region

			// Elevated runs install under C:\Software, which Prepare created. Other runs install
			// into the user's local application data.
			string installdir = UACHelper.IsElevated ? @"C:\Software\RetroBar" : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RetroBar");
			if (!Directory.Exists(installdir)) Directory.CreateDirectory(installdir);

			// extract RetroBar.exe from zip file and write it to the install directory:
			using (Stream inputStream = new FileStream(Path.Combine(DataDir.FullName, "RetroBar.Portable.64-bit.zip"), FileMode.Open, FileAccess.Read, FileShare.None))
			using (ZipArchive archive = new ZipArchive(inputStream, ZipArchiveMode.Read)) {
				// Only RetroBar.exe is taken from the archive. GetEntry returns null if that entry
				// is absent, and entry.Open would then throw.
				var entry = archive.GetEntry("RetroBar.exe");
				using (Stream reader = entry.Open())
				using (Stream writer = new FileStream(Path.Combine(installdir, "RetroBar.exe"), FileMode.Create, FileAccess.Write, FileShare.None)) {
					long total = entry.Length, done = 0;
					byte[] buffer = new byte[5 << 20]; // 5 MB buffer

					if (!progressCallback(0, 1)) return;
					int read;
					// Progress is reported as (bytes written, entry.Length). Each read returns at
					// most 5 MB, so a 12 MB entry needs at least three reports. A cancel returns
					// with a partial executable left in the install folder.
					while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
						writer.Write(buffer, 0, read);

						if (!progressCallback(done += read, total)) return;
					}
					if (!progressCallback(1, 1)) return;
				}
			}

			// The autostart value goes under HKLM's Run key when elevated and under HKCU's
			// otherwise, pointing at the extracted executable.
			RegistryEx.OpenKey((UACHelper.IsElevated ? "HKEY_LOCAL_MACHINE" : "HKEY_CURRENT_USER") + @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", RegistryView.Default, true, true)
				.SetValue("RetroBar", Path.Combine(installdir, "RetroBar.exe"), RegistryValueKind.String);

			// When elevated, an HKCU Run value with the same name is removed. The machine-wide
			// entry is then the only one that starts it at logon for this account.
			if (UACHelper.IsElevated) {
				RegistryKey key = RegistryEx.OpenKey(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", RegistryView.Default, true, true);
                if (key.GetValueNames().Contains("RetroBar")) {
					key.DeleteValue("RetroBar");
                }
			}

			var startinfo = new ProcessStartInfo {
				FileName = Path.Combine(installdir, "RetroBar.exe"),
				UseShellExecute = false,
			};

			// The executable is started and not waited on.
			Process.Start(startinfo);
			progressCallback(1, 1);

			#endregion
		}

		private static void Debloat(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;

			#region

			// Blank lines are dropped from both lists. A line holding only spaces is kept and
			// passed to PowerShell as is.
			string[] appx = File.ReadAllLines(Path.Combine(DataDir.FullName, "debloat-appx.lst")).Where(line => line.Length > 0).ToArray();
			string[] dism = File.ReadAllLines(Path.Combine(DataDir.FullName, "debloat-dism.lst")).Where(line => line.Length > 0).ToArray();
			// pos counts finished commands. Elevated runs make three reports per app name plus one
			// per feature: with 10 app names and 4 features the total is 34. Non-elevated runs
			// make one report per app name, so the total is 10.
			long pos = 0;

			// remove apps for existing user
			foreach (string name in appx) {
				if (UACHelper.IsElevated) {
					using (Process proc = new Process {
							StartInfo = new ProcessStartInfo {
							FileName = "powershell.exe",
							Arguments = $"-Command Get-AppxPackage -Name {name} | Remove-ProvisionedAppxPackage -AllUsers -Online",
							CreateNoWindow = true,
							UseShellExecute = false,
						}
					}) {
						proc.Start();
						proc.WaitForExit();
					}
					if (!progressCallback(++pos, appx.Length * 3 + dism.Length)) return;

					using (Process proc = new Process {
						StartInfo = new ProcessStartInfo {
							FileName = "powershell.exe",
							Arguments = $"-Command Get-AppxPackage -Name {name} | Remove-AppxPackage -AllUsers",
							CreateNoWindow = true,
							UseShellExecute = false,
						}
					}) {
						proc.Start();
						proc.WaitForExit();
					}
					if (!progressCallback(++pos, appx.Length * 3 + dism.Length)) return;
				}

				using (Process proc = new Process {
					StartInfo = new ProcessStartInfo {
						FileName = "powershell.exe",
						Arguments = $"-Command Get-AppxPackage -Name {name} | Remove-AppxPackage",
						CreateNoWindow = true,
						UseShellExecute = false,
					}
				}) {
					proc.Start();
					proc.WaitForExit();
				}
				// The total here covers both cases; the first two reports in each iteration happen
				// only when elevated and use the elevated total.
				if (!progressCallback(++pos, appx.Length * (UACHelper.IsElevated ? 3 : 1) + (UACHelper.IsElevated ? dism.Length : 0))) return;
			}

			// remove windows features/ system components
			if (UACHelper.IsElevated) {
				foreach (string name in dism) {
					using (Process proc = new Process {
						StartInfo = new ProcessStartInfo {
							FileName = "powershell.exe",
							Arguments = $"-Command Disable-WindowsOptionalFeature -Online -FeatureName \"{name}\" -Remove -NoRestart",
							CreateNoWindow = true,
							UseShellExecute = false,
						}
					}) {
						proc.Start();
						proc.WaitForExit();
					}
					// This is break, not return, so a cancel during feature removal still ends
					// with the final (1, 1) report.
					if (!progressCallback(++pos, appx.Length * 3 + dism.Length)) break;
				}
			}

			#endregion

			progressCallback(1, 1);
		}

		private static void CleanupDrives(Func<long, long, bool> progressCallback) {
			#region

			// Every cleanup handler under VolumeCaches is marked with StateFlags4711 = 2. cleanmgr
			// /sagerun:4711 then runs the handlers flagged under that same number, so the number
			// in the value name and in the argument must match. This step has no opening callback
			// check.
			RegistryKey cleanmgr = RegistryEx.OpenKey(@"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches", Is64BitOS ? RegistryView.Registry64 : RegistryView.Registry32, true, true);
			foreach (string sub in cleanmgr.GetSubKeyNames()) {
				using (RegistryKey subregistry = cleanmgr.OpenSubKey(sub, true)) {
					subregistry.SetValue("StateFlags4711", 2, RegistryValueKind.DWord);
				}
			}

			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "cleanmgr.exe",
					UseShellExecute = true,
					Arguments = "/sagerun:4711",
				}
			}) {
				proc.Start();
				// A cancel kills cleanmgr. The flags are still removed afterwards, and no final
				// (1, 1) report is made.
				WaitForExit(proc, progressCallback);
			}

			// The marker values are deleted again so the flag set does not stay in the registry
			// after the run.
			foreach (string sub in cleanmgr.GetSubKeyNames()) {
				using (RegistryKey subregistry = cleanmgr.OpenSubKey(sub, true)) {
					subregistry.DeleteValue("StateFlags4711");
				}
			}

			#endregion
		}

		private static void Cleanup(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 1)) return;

			// Exists was cached by UnpackData before the folder was created.
			DataDir.Refresh();
            // The folder is deleted recursively, including every downloaded installer and unpacked
            // file.
            if (DataDir.Exists) {
                DataDir.Delete(true);
            }

			progressCallback(1, 1);
		}

		private static void RestartExplorer(Func<long, long, bool> progressCallback) {
			if (!progressCallback(0, 2)) return;
			// taskkill /f /im ends every explorer.exe process this account can end. A new one is
			// then started through the shell, and progress is reported in two steps out of a total
			// of 2.
			using (Process proc = new Process {
				StartInfo = new ProcessStartInfo {
					FileName = "taskkill.exe",
					UseShellExecute = false,
					Arguments = "/f /im explorer.exe",
					CreateNoWindow = true
				}
			}) {
				proc.Start();
				WaitForExit(proc, progressCallback);
			}
			progressCallback(1, 2);

			// Process.Start can return null when no new process is created. A using block accepts
			// null, so that case does not throw.
			using (Process.Start(
				new ProcessStartInfo {
					FileName = "explorer.exe",
					UseShellExecute = true
				}
			)) {
				progressCallback(2, 2);
			}
		}
	}
}
