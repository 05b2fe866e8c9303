/*
 * Starts the installer. Main turns the command line into RuntimeOptions, builds the list of
 * preselected components, relaunches itself elevated when needed, and then runs the
 * ContainerWindow message loop until the window closes. The component list comes from up to three
 * sources in a fixed order: a list file named on the command line, lines appended to this
 * executable after a marker line, and a list file beside the executable that is read only when the
 * first two gave nothing. A failure caught in Main, or one that reaches either unhandled-exception
 * handler, becomes an interactive crash report through reportSender and then exit code 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

using Cyberen.ShellTools;
using Cyberen.CrashReporting;

namespace Bribelia.StarterPack
{
    internal class Program
    {
        /// <summary>
        /// Shared by the catch block in Main and both unhandled-exception handlers; the static
        /// constructor fills it before Main runs.
        /// </summary>
        internal static IReportSender reportSender = null;

        static Program()
        {
            // The server base comes from the BRIBELIA_STARTERPACK_SERVER environment variable when
            // it is set, and from the built-in default otherwise; the @REPORT_ID@ and
            // @REPORT_TIME@ tokens are left in the query unreplaced here.
            reportSender = new HttpReportSender(new Uri((Environment.GetEnvironmentVariable("BRIBELIA_STARTERPACK_SERVER") ?? "https://updates.example") + "/bugtracker/post_report.php?id=@REPORT_ID@&ts=@REPORT_TIME@"), "POST");
        }

        /// <summary>
        /// Holds the raw arguments once Main starts; before that it is empty, not null.
        /// </summary>
        internal static string[] Arguments = new string[0];

        /// <summary>
        /// Lets the catch block in Main also receive corrupted-state exceptions, such as access
        /// violations on .NET Framework, which it would otherwise not see.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        [STAThread]
        static void Main(string[] args)
        {
            Arguments = args;

            Application.ThreadException += Application_ThreadException;
            // Must run before any window is created; with CatchException, exceptions on the UI
            // thread go to Application_ThreadException.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            // Covers exceptions thrown on other threads, which the ThreadException event does not
            // see.
            AppDomain.CurrentDomain.UnhandledException += AppDomain_UnhandledException;

            try
            {
                foreach (string arg in args)
                {
                    // Options match case-insensitively, so /UNATTENDED works too. Any other
                    // argument that names an existing file is read as a component list, and
                    // anything else is ignored.
                    switch (arg.ToLower())
                    {
                        case "/unattended":
                            RuntimeOptions.Unattended = true;
                            break;

                        case "/selectos":
                            // Overrides the detected OS version before any window is created.
                            OSInformation.Version = OSVersion.Other;
                            break;

                        case "/elevated":
                            // An elevated process passes over /elevated, so the relaunched copy,
                            // which gets the same arguments, does not relaunch again.
                            if (!UACHelper.IsElevated)
                            {
                                Process uproc = new Process();
                                uproc.StartInfo.FileName = Assembly.GetAssembly(typeof(Program)).Location;
                                // All arguments are passed on unchanged, including /elevated and
                                // those already handled, and the new process parses them again
                                // from the start.
                                uproc.StartInfo.Arguments = CommandTokenizer.Combine(args);
                                uproc.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                                
                                try
                                {
                                    uproc.StartElevated();
                                }
                                catch (System.ComponentModel.Win32Exception ex)
                                {
                                    // Native error code 1223 ends this process with that same
                                    // code; any other Win32 error is rethrown to the outer catch
                                    // and reported.
                                    if (ex.NativeErrorCode == 1223)
                                    {
                                        Environment.Exit(ex.NativeErrorCode);
                                        return;
                                    }
                                    else
                                        throw;
                                }

                                // This non-elevated process stays alive until the elevated copy
                                // ends, then exits with the copy's exit code, so a caller waiting
                                // on it sees that result.
                                uproc.WaitForExit();
                                Environment.Exit(uproc.ExitCode);
                                return;
                            }
                            break;

                        default:
                            if (!File.Exists(arg))
                                break;

                            // A later list file replaces an earlier one rather than adding to it,
                            // so with two list arguments only the last one counts.
                            RuntimeOptions.SelectedComponents.Clear();

                            using (FileStream fs = new FileStream(arg, FileMode.Open, FileAccess.Read, FileShare.Read))
                            using (TextReader tr = new StreamReader(fs))
                            {
                                // Line endings are normalized so CRLF, CR and LF files split the
                                // same way, and lines are trimmed with blanks dropped. Example:
                                // "a\r\n  b \r\r\n" becomes "a\n  b \n\n", which splits into a, "
                                // b ", "" and "", leaving a and b.
                                RuntimeOptions.SelectedComponents.AddRange(
                                    tr.ReadToEnd().Replace("\r\n", "\n").Replace('\r', '\n').Split(new[] { '\n' })
                                    .Select(b => b.Trim())
                                    .Where(b => b.Length > 0)
                                    );
                            }
                            break;
                    }
                }

                // Reads this program's own executable as text to find a component list appended to
                // it; everything before the marker, including the binary image, is passed over
                // line by line.
                using (FileStream fs = new FileStream(Assembly.GetAssembly(typeof(Program)).Location, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (TextReader tr = new StreamReader(fs))
                {
                    string l;

                    while ((l = tr.ReadLine()) != null)
                    {
                        // The three checks together accept only a line that is exactly
                        // __BEGIN_LIST__, because __BEGIN_ and LIST__ already make up all 14
                        // characters. Without a marker this loop reaches the end, and the next
                        // loop adds nothing.
                        if (l.EndsWith("LIST__") && l.StartsWith("__BEGIN_") && l.Length == 14)
                            break;
                    }

                    // Lines after the marker are added as they are, without trimming or dropping
                    // blanks, and they are appended to any list already read from an argument.
                    while ((l = tr.ReadLine()) != null)
                        RuntimeOptions.SelectedComponents.Add(l);
                }

                // The list file beside the executable is read only when neither an argument nor
                // the appended list gave a single entry.
                if (RuntimeOptions.SelectedComponents.Count <= 0)
                {
                    string cpath = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(Program)).Location), "Bribelia.StarterPack.lst");

                    if (File.Exists(cpath))
                    {
                        using (FileStream fs = new FileStream(cpath, FileMode.Open, FileAccess.Read, FileShare.Read))
                        using (TextReader tr = new StreamReader(fs))
                        {
                            RuntimeOptions.SelectedComponents.AddRange(
                                tr.ReadToEnd().Replace("\r\n", "\n").Replace('\r', '\n').Split(new[] { '\n' })
                                .Select(b => b.Trim())
                                .Where(b => b.Length > 0)
                                );
                        }
                    }
                }

                // A non-elevated start relaunches elevated whenever the machine-wide key or its
                // InstallTimestamp value is missing; once that value exists, the program runs with
                // the current rights.
                if (!UACHelper.IsElevated)
                {
                    var k = RegistryEx.OpenKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Bribelia GmbH\Bribelia.StarterPack");

                    if (k == null || k.GetValue("InstallTimestamp") == null)
                    {

                        Process uproc = new Process();
                        uproc.StartInfo.FileName = Assembly.GetAssembly(typeof(Program)).Location;
                        uproc.StartInfo.Arguments = CommandTokenizer.Combine(args);
                        uproc.StartInfo.WorkingDirectory = Environment.CurrentDirectory;

                        try { uproc.StartElevated(); }
                        catch (System.ComponentModel.Win32Exception ex)
                        {
                            // As in the /elevated case, native error code 1223 ends this process
                            // with that same code.
                            if (ex.NativeErrorCode == 1223)
                            {
                                Environment.Exit(ex.NativeErrorCode);
                                return;
                            }
                        }
                        
                        uproc.WaitForExit();
                        Environment.Exit(uproc.ExitCode);
                        return;
                    }
                }

                // A #UNATTENDED entry in any of the list sources, matched ignoring case, has the
                // same effect as /unattended, and the entry itself stays in the list.
                if (RuntimeOptions.SelectedComponents.Contains("#UNATTENDED", StringComparer.InvariantCultureIgnoreCase))
                    RuntimeOptions.Unattended = true;

                {
                    // Blocks until the container window closes; the exit-code check below runs
                    // only after that.
                    Application.Run(new ContainerWindow());

                    // The exit code reports the result: 0 when the machine-wide InstallTimestamp
                    // value exists after the window closes, and 1 otherwise.
                    var k = RegistryEx.OpenKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Bribelia GmbH\Bribelia.StarterPack");

                    if (k == null || k.GetValue("InstallTimestamp") == null)
                        Environment.Exit(1);
                    else
                        Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised during startup are reported interactively, and then the
                // process exits with code 1, as a setup that did not finish does.
                CrashReport report = new CrashReport(ex, null, "");
                report.SendInteractive(reportSender);

                Environment.Exit(1);
            }
        }

        private static void AppDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // A thrown object that is not an Exception is not reported.
            var ex = e.ExceptionObject as Exception;

            if (ex != null)
            {
                CrashReport report = new CrashReport(ex, null, "");
                report.SendInteractive(reportSender);

                Environment.Exit(1);
            }
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            // Exceptions from the UI thread arrive here because of the CatchException mode set in
            // Main; the process ends right after the report.
            CrashReport report = new CrashReport(e.Exception, null, "");
            report.SendInteractive(reportSender);

            Environment.Exit(1);
        }
    }
}
