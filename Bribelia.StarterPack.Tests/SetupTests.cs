/*
 * End-to-end tests of the setup. They cover the welcome page's update and connectivity check
 * against a local TestServer, component choice backed by the sandboxed registry, the installation
 * page working through its component queue, and the wizard's abort question. Further tests cover
 * the OS selector, a start-up crash run as another user, the built-in component actions, OS
 * detection and the connectivity probe. Tests swap the static component table through
 * ComponentsReplaced and point the setup at local servers through environment variables. Both
 * kinds of shared state need the tests to run one after another.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static Bribelia.StarterPack.Components;

namespace Bribelia.StarterPack.Tests
{
    public class SetupTests : Sandboxed
    {
        private const string StarterPackKey = @"SOFTWARE\Bribelia GmbH\Bribelia.StarterPack";
        /// <summary>
        /// Used for every read and cleanup in these tests: an elevated test process uses
        /// LocalMachine, any other uses CurrentUser.
        /// </summary>
        private static RegistryKey Hive => UACHelper.IsElevated ? Registry.LocalMachine : Registry.CurrentUser;

        /// <summary>
        /// Puts the given components in place of the setup's own until disposed.
        /// </summary>
        private sealed class ComponentsReplaced : IDisposable
        {
            /// <summary>
            /// The field initializer runs before the constructor body, so this copy of the setup's
            /// table is taken before Clear empties it.
            /// </summary>
            private readonly Dictionary<string, ComponentInfo> saved = new Dictionary<string, ComponentInfo>(ComponentInfos);

            /// <summary>
            /// Entries are added in the order the arguments are given; each tuple becomes one
            /// ComponentInfo.
            /// </summary>
            public ComponentsReplaced(params (string name, ComponentType type, bool selected, Action<Func<long, long, bool>> action)[] components)
            {
                ComponentInfos.Clear();
                foreach (var c in components)
                    ComponentInfos.Add(c.name, new ComponentInfo { ComponentType = c.type, Selected = c.selected, Action = c.action });
            }

            /// <summary>
            /// Must be reached through using, otherwise later tests see the replaced table.
            /// </summary>
            public void Dispose()
            {
                ComponentInfos.Clear();
                foreach (var entry in saved)
                    ComponentInfos.Add(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Serves the connectivity file and a version file that answers with the given version. The
        /// environment variables make the setup use this server, and they stay set after the server
        /// is disposed.
        /// </summary>
        private static TestServer UpdateServer(string version)
        {
            var server = new TestServer()
                .Route("/ncsi.txt", "Microsoft NCSI")
                .Route("/bribelia.apps/Bribelia.StarterPack/version.php", version);
            Environment.SetEnvironmentVariable("BRIBELIA_STARTERPACK_SERVER", server.Url);
            Environment.SetEnvironmentVariable("BRIBELIA_STARTERPACK_NCSI", server.Url + "/ncsi.txt");
            return server;
        }

        /// <summary>
        /// Runs an installation page in a form until it raises Finished or Aborted.
        /// </summary>
        private static string RunInstallation(Action<InstallationPage> started, out InstallationPage page, out Dictionary<string, object> shown)
        {
            // Captured by the lambdas that run on the form thread, and read here only after
            // RunForm has joined that thread.
            string ended = null;
            InstallationPage installation = null;
            var seen = new Dictionary<string, object>();
            RunForm(() =>
            {
                var form = new Form();
                installation = new InstallationPage { Dock = DockStyle.Fill };
                form.Controls.Add(installation);
                // Builds one handler per outcome. Each handler records which event fired, then
                // copies the Details lines and the bug-report button's visibility while the page
                // still exists, and then closes the form.
                EventHandler end(string name) => (s, e) =>
                {
                    ended = name;
                    seen["Details"] = Find<ListBox>(installation, "Details").Items.Cast<object>().Select(i => i.ToString()).ToArray();
                    seen["SendBugReport"] = Find<Button>(installation, "SendBugReport").Visible;
                    form.Close();
                };
                installation.Finished += end("Finished");
                installation.Aborted += end("Aborted");
                return form;
            }, form =>
            {
                // started runs before Start, so a test can keep the page, for example to call
                // Abort from inside a running component.
                started?.Invoke(installation);
                installation.Start();
            });
            page = installation;
            shown = seen;
            return ended;
        }

        [Fact]
        public void UpdateCheck_SameVersionOnServer_ReportsConnectionAndFinishes()
        {
            using (var server = UpdateServer("1.6.0.0"))
            {
                string status = null;
                RunForm(() =>
                {
                    var form = new Form();
                    var page = new WelcomePage();
                    form.Controls.Add(page);
                    page.Finished += (s, e) =>
                    {
                        // Read inside the handler, on the form's thread, before the form closes.
                        status = Find<Label>(page, "InternetStatus").Text;
                        form.Close();
                    };
                    return form;
                }, form => ((WelcomePage)form.Controls[0]).Start());

                Assert.Equal("Internetverbindung OK.", status);
                // Proves the version check reached the local server; Item2 is the raw URL.
                Assert.Contains(server.Requests, r => r.Item2 == "/bribelia.apps/Bribelia.StarterPack/version.php");
            }
        }

        [Fact]
        public void ComponentChoice_DefaultsOrPreselection_InstalledUnchecked_MandatoryNotListed()
        {
            // false makes the delete silent when the key is absent.
            Hive.DeleteSubKeyTree(StarterPackKey + @"\InstalledComponents", false);
            // Each call builds a new WelcomePage, so the list reflects the registry and
            // RuntimeOptions at the moment of the call.
            string[] Checked() => Find<CheckedListBox>(new WelcomePage(), "ComponentsList").CheckedItems.Cast<string>().ToArray();
            string[] Listed() => Find<CheckedListBox>(new WelcomePage(), "ComponentsList").Items.Cast<string>().ToArray();
            try
            {
                RuntimeOptions.SelectedComponents.Clear();
                // With no preselection, exactly the components of type Default are checked, in
                // table order.
                Assert.Equal(ComponentInfos.Where(c => c.Value.ComponentType == ComponentType.Default).Select(c => c.Key), Checked());
                // Mandatory components are hidden from the list; all others are shown.
                Assert.Equal(ComponentInfos.Where(c => c.Value.ComponentType != ComponentType.Mandatory).Select(c => c.Key), Listed());
                Assert.DoesNotContain("Vorbereiten der Installation", Listed());

                // A preselection in RuntimeOptions replaces the defaults.
                RuntimeOptions.SelectedComponents.AddRange(new[] { "Bloatware entfernen", "Explorer neu starten" });
                Assert.Equal(new[] { "Bloatware entfernen", "Explorer neu starten" }, Checked());

                // A DWORD under InstalledComponents marks the component as installed, and an
                // installed component stays unchecked even when preselected.
                Hive.CreateSubKey(StarterPackKey + @"\InstalledComponents").SetValue("Bloatware entfernen", 1, RegistryValueKind.DWord);
                Assert.Equal(new[] { "Explorer neu starten" }, Checked());
            }
            finally
            {
                // Resets the static preselection and the registry so later tests start from
                // defaults.
                RuntimeOptions.SelectedComponents.Clear();
                Hive.DeleteSubKeyTree(StarterPackKey + @"\InstalledComponents", false);
            }
        }

        [Fact]
        public void Installation_RunsInOrder_RecordsEach_WritesTimestampWhenElevated_Finishes()
        {
            var ran = new List<string>();
            // Removes the whole key, so the InstalledComponents and timestamp checks below start
            // from nothing.
            Hive.DeleteSubKeyTree(StarterPackKey, false);
            // Expected run: Erste because it is Mandatory, Zweite because it is selected. Dritte
            // is Default but not selected, so it must not run.
            using (new ComponentsReplaced(
                ("Erste", ComponentType.Mandatory, false, p => ran.Add("Erste")),
                ("Zweite", ComponentType.Optional, true, p => ran.Add("Zweite")),
                ("Dritte", ComponentType.Default, false, p => ran.Add("Dritte"))))
            {
                Assert.Equal("Finished", RunInstallation(null, out _, out var shown));
                Assert.Equal(new[] { "Erste", "Zweite" }, ran);
                // The last Details line, "Fertig", marks a completed run.
                Assert.Equal("Fertig", ((string[])shown["Details"]).Last());
            }

            var recorded = Hive.OpenSubKey(StarterPackKey + @"\InstalledComponents").GetValueNames();
            Assert.Equal(new[] { "Erste", "Zweite" }, recorded.OrderBy(n => n));
            // InstallTimestamp is read under LocalMachine directly: it must exist exactly when the
            // test process is elevated.
            Assert.Equal(UACHelper.IsElevated, Registry.LocalMachine.OpenSubKey(StarterPackKey)?.GetValue("InstallTimestamp") != null);
        }

        [Fact]
        public void Installation_FailingComponentIsReported_AbortBetweenComponentsStopsQueue()
        {
            Hive.DeleteSubKeyTree(StarterPackKey, false);
            // The action throws at once. The page must end with Aborted, show the exception
            // message in Details and show the bug-report button.
            using (new ComponentsReplaced(("Kaputt", ComponentType.Mandatory, false, p => throw new InvalidOperationException("Testfehler"))))
            {
                Assert.Equal("Aborted", RunInstallation(null, out _, out var shown));
                Assert.Contains((string[])shown["Details"], line => line.Contains("Testfehler"));
                Assert.True((bool)shown["SendBugReport"]);
            }
            // A failing component is not recorded as installed.
            Assert.Null(Hive.OpenSubKey(StarterPackKey + @"\InstalledComponents")?.GetValue("Kaputt"));

            var ran = new List<string>();
            InstallationPage page = null;
            using (new ComponentsReplaced(
                ("Erste", ComponentType.Mandatory, false, p => { ran.Add("Erste"); Assert.True(p(0, -1)); page.Abort(); Assert.False(p(1, 1)); }),
                ("Zweite", ComponentType.Mandatory, false, p => ran.Add("Zweite"))))
            {
                Assert.Equal("Aborted", RunInstallation(started => page = started, out _, out var shown));
                Assert.Equal(new[] { "Erste" }, ran);
                Assert.False((bool)shown["SendBugReport"]);
            }
        }

        [Fact]
        public void Wizard_NextOnlyAfterWelcomeFinished_AskAbortAsksWhileRunningNotAfterEnd()
        {
            using (var server = UpdateServer("1.6.0.0"))
            using (new ComponentsReplaced(("Erste", ComponentType.Mandatory, false, p => { })))
            {
                RunForm(() => new ContainerWindow(), form =>
                {
                    // ContainerWindow hosts the wizard as its only MDI child.
                    var wizard = (MainWindow)form.MdiChildren.Single();
                    var next = Find<Button>(wizard, "NextPage");
                    // Next stays disabled until the welcome page has finished its checks against
                    // the local server.
                    Assert.False(next.Enabled);
                    WaitFor(() => next.Enabled);

                    // The question is answered "No" by closing it; the wizard stays.
                    string asked = null;
                    // AskAbort shows a modal box and blocks until it closes. The timer still ticks
                    // inside the box's message loop: it takes the first open form other than the
                    // two windows, records its title and closes it, which counts as "No".
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f != wizard);
                        if (box == null)
                            return;
                        asked = box.Text;
                        timer.Stop();
                        box.Close();
                    };
                    timer.Start();
                    Assert.False(wizard.AskAbort());
                    Assert.Equal("Einrichtung abbrechen", asked);

                    next.PerformClick();
                    var close = Find<Button>(wizard, "CloseSetup");
                    // Next starts the installation, and the close button shows once it ends. From
                    // then on AskAbort returns true without asking.
                    WaitFor(() => close.Visible);
                    Assert.True(wizard.AskAbort());
                    form.Close();
                });
            }
        }

        [Fact]
        public void OSSelector_CancelledForUnknownOS_EndsTheSetupWindow()
        {
            // An unknown OS makes the container window show the OS selector.
            OSInformation.Version = OSVersion.Other;
            try
            {
                RunForm(() =>
                {
                    // The timer is created on the form thread before the window exists, so its
                    // ticks run inside the selector's loop. It polls until the selector is open,
                    // then clicks cancel once.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        var selector = Application.OpenForms.OfType<OSSelector>().FirstOrDefault();
                        if (selector == null)
                            return;
                        timer.Stop();
                        Find<Button>(selector, "CancelSelection").PerformClick();
                    };
                    timer.Start();
                    // The test passes when RunForm returns in time, which means cancelling the
                    // selection closed the container window.
                    return new ContainerWindow();
                }, form => { });
            }
            finally
            {
                // Restores the value set by the Sandboxed constructor for the tests that follow.
                OSInformation.Version = OSVersion.Windows10;
            }
        }

        [Fact]
        public void StartFailure_AsUser_CancelledReportEndsWithExitCode1()
        {
            // A list file that the user (nobody) may not read fails the start; the crash dialog is
            // cancelled with a click on its "Cancel" button, at its lower left.
            string Run(string file, string args)
            {
                // Returns the program's standard output; ReadToEnd waits until the program closes
                // that stream.
                using (var process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
                    return process.StandardOutput.ReadToEnd();
            }
            var dir = Path.Combine(Root, "crash");
            Directory.CreateDirectory(dir);
            var setup = Path.Combine(dir, "Bribelia.StarterPack.exe");
            // Copies the setup assembly into a folder that the other user can reach.
            File.Copy(typeof(WelcomePage).Assembly.Location, setup);
            File.WriteAllText(Path.Combine(dir, "secret.lst"), "Bloatware entfernen");
            // Opens the folder to everyone first; the mode 600 below then limits the list file to
            // its owner, so the setup running as the other user cannot read it.
            Run("chmod", $"-R a+rwX \"{dir}\"");
            Run("chmod", $"600 \"{Path.Combine(dir, "secret.lst")}\"");
            // Runs the copied setup under Mono with user and group id 65534, no supplementary
            // groups, and the list file as its argument.
            var start = new ProcessStartInfo("setpriv", $"--reuid=65534 --regid=65534 --clear-groups mono \"{setup}\" \"{Path.Combine(dir, "secret.lst")}\"") { UseShellExecute = false };
            // The child gets the shared folder as its home, not the sandbox's home.
            start.EnvironmentVariables["HOME"] = dir;
            var xauthority = Environment.GetEnvironmentVariable("XAUTHORITY");
            if (!string.IsNullOrEmpty(xauthority))
            {
                // Without a readable copy of the X authority file, the other user could not open
                // the display to show the crash dialog.
                File.Copy(xauthority, Path.Combine(dir, "Xauthority"));
                Run("chmod", $"644 \"{Path.Combine(dir, "Xauthority")}\"");
                start.EnvironmentVariables["XAUTHORITY"] = Path.Combine(dir, "Xauthority");
            }
            using (var child = Process.Start(start))
            {
                // timeout limits the search to 30 s. xdotool waits for a window named exactly
                // "Crash Report", pauses 1 s, then prints its geometry as shell assignments such
                // as WINDOW= and HEIGHT=.
                var geometry = Run("timeout", "30 xdotool search --sync --name \"^Crash Report$\" sleep 1 getwindowgeometry --shell %1");
                string Value(string name) => System.Text.RegularExpressions.Regex.Match(geometry, name + "=([0-9]+)").Groups[1].Value;
                // Clicks at x=42 and 17 pixels above the bottom edge, relative to the window; for
                // HEIGHT=300 that is y=283.
                Run("xdotool", $"mousemove --window {Value("WINDOW")} 42 {int.Parse(Value("HEIGHT")) - 17} click 1");
                // Killing only stops a hung child; the exit code must still come out as 1.
                if (!child.WaitForExit(30000))
                    child.Kill();
                Assert.True(child.HasExited);
                Assert.Equal(1, child.ExitCode);
            }
        }

        [Fact]
        public void Components_PrepareUnpacksData_RegistryImportAndDebloatRunStandIns_CleanupDeletesData()
        {
            // Walks up from the test binaries to the first folder that contains "stubs". Parent
            // becomes null past the root, which would make the loop throw.
            var stubs = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(stubs.FullName, "stubs")))
                stubs = stubs.Parent;
            var log = Path.Combine(Root, "stubs.log");
            // Putting stubs/windows first on PATH makes reg.exe and powershell.exe resolve there.
            // The checks below expect each such call as one line in the log named by
            // BRIBELIA_STUB_LOG.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(stubs.FullName, "stubs", "windows") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("BRIBELIA_STUB_LOG", log);
            // A progress callback that never asks to stop.
            Func<long, long, bool> progress = (done, total) => true;

            // An elevated run ends Prepare at the volume label of drive C, which this host lacks,
            // after the data is unpacked.
            try { ComponentInfos["Vorbereiten der Installation"].Action(progress); }
            catch (ArgumentException) when (!Directory.Exists("C:\\")) { }
            // The list of apps comes from the data that Prepare unpacked beside the stubs folder.
            var apps = File.ReadAllLines(Path.Combine(stubs.FullName, "Bribelia.StarterPack", "Data", "debloat-appx.lst"));

            ComponentInfos["Powershell-Skripte aktivieren"].Action(progress);
            // So far the log must hold exactly one line: the reg.exe import of the unpacked .reg
            // file with /reg:32 or /reg:64. Group 1 captures the file's path.
            var import = System.Text.RegularExpressions.Regex.Match(File.ReadAllLines(log).Single(), "^reg.exe import (.+/Powershell-ExecutionPolicy.reg) /reg:(32|64)$");
            Assert.Contains("Windows Registry Editor Version 5.00", File.ReadAllText(import.Groups[1].Value));

            ComponentInfos["Bloatware entfernen"].Action(progress);
            var lines = File.ReadAllLines(log);
            // Every app in the list must appear as its own Remove-AppxPackage call.
            foreach (var app in apps)
                Assert.Contains($"powershell.exe -Command Get-AppxPackage -Name {app} | Remove-AppxPackage", lines);

            // Cancelled after the first step, no Windows feature is removed any more.
            File.Delete(log);
            // The callback returns true only while done is 0, so the component stops after its
            // first progress report.
            ComponentInfos["Bloatware entfernen"].Action((done, total) => done == 0);
            Assert.DoesNotContain(File.ReadAllLines(log), line => line.Contains("Disable-WindowsOptionalFeature"));

            ComponentInfos["Bereinigen"].Action(progress);
            // Bereinigen deletes the unpacked data, including the .reg file found above.
            Assert.False(File.Exists(import.Groups[1].Value));
        }

        [Fact]
        public void OSDetection_ClientAndServerGenerations_MissingKeyIsOther()
        {
            // This key lives in the sandboxed registry, so writing it leaves the machine's own
            // registry untouched.
            const string path = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            OSVersion Detect(string type, string build)
            {
                // The values are overwritten on each call, so each Detect sees only the pair it
                // was given.
                var key = Registry.LocalMachine.CreateSubKey(path);
                key.SetValue("InstallationType", type);
                key.SetValue("CurrentBuildNumber", build);
                return OSInformation.Detect();
            }
            try
            {
                Assert.Equal(OSVersion.Windows10, Detect("Client", "19045"));
                Assert.Equal(OSVersion.Windows11, Detect("Client", "22631"));
                Assert.Equal(OSVersion.WindowsServer, Detect("Server", "17763"));
                // Server builds are split into generations the same way client builds are.
                Assert.Equal(OSVersion.WindowsServer11, Detect("Server", "26100"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
            }
            // With the key deleted, Detect falls back to Other.
            Assert.Equal(OSVersion.Other, OSInformation.Detect());
        }

        [Fact]
        public void ConnectivityProbe_Connected_LoginRequired_NotConnected()
        {
            // The setup reports Connected only when the page holds the expected text; a page with
            // any other text counts as a login portal.
            using (var server = new TestServer().Route("/ncsi.txt", "Microsoft NCSI").Route("/portal", "<html>Anmeldung</html>"))
            {
                Environment.SetEnvironmentVariable("BRIBELIA_STARTERPACK_NCSI", server.Url + "/ncsi.txt");
                Assert.Equal(NetworkStatus.Connected, NCSI.GetStatus());
                Environment.SetEnvironmentVariable("BRIBELIA_STARTERPACK_NCSI", server.Url + "/portal");
                Assert.Equal(NetworkStatus.LoginRequired, NCSI.GetStatus());
            }
            // Nothing listens on a port from FreePort, so the request fails and the status is
            // NotConnected.
            Environment.SetEnvironmentVariable("BRIBELIA_STARTERPACK_NCSI", $"http://127.0.0.1:{FreePort()}/ncsi.txt");
            Assert.Equal(NetworkStatus.NotConnected, NCSI.GetStatus());
        }
    }
}
