/*
 * Takes a local version, a server version and an optional target path from the command line and
 * shows both versions. On load it starts a worker thread that downloads a setup program into the
 * current directory, copies it to the target path if one was given, and starts it with switches
 * taken from environment variables. The worker and the UI thread share SigStop: the closing
 * handler sets it to end the download loop, and the worker sets it before closing so the handler
 * skips its question. Control updates from the worker go through Invoke. Every close that goes
 * ahead also lists the updater's own executable for deletion through PendingFileOperations.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Bribelia.StarterPack.Updater
{
    public partial class MainWindow : Form
    {
        private Version LocalVersion { get; set; }
        private Version ServerVersion { get; set; }

        /// <summary>
        /// TempFilename is the download location; TargetFilename is where the setup is copied to
        /// and started from, and it falls back to TempFilename.
        /// </summary>
        private string TempFilename { get; set; }
        private string TargetFilename { get; set; }

        private Thread Thread { get; set; }
        /// <summary>
        /// Written by both threads: true means the download loop stops and FormClosing closes
        /// without asking.
        /// </summary>
        private bool SigStop { get; set; }

        public MainWindow(string[] args)
        {
            SigStop = false;

            InitializeComponent();

            if (args.Length < 2)
            {
                MessageBox.Show(
                    this, 
                    "Fehlende Parameter: LocalVersion und/oder ServerVersion.", 
                    "Ungültiger Aufruf", 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Warning);

                // Set before Close so that a FormClosing run skips the question; Main skips
                // Application.Run when the window is already disposed.
                SigStop = true;
                Close();
                return;
            }

            LocalVersion = new Version(args[0]);
            ServerVersion = new Version(args[1]);

            // A missing or empty third argument makes the target the download file itself.
            TargetFilename = (args.Length > 2) ? args[2] : null;

            var current = new DirectoryInfo(Environment.CurrentDirectory);
            // Run in directory D, this gives D\Bribelia.StarterPack-Setup.exe.
            TempFilename = Path.Combine(current.FullName, "Bribelia.StarterPack-Setup.exe");
            if (string.IsNullOrEmpty(TargetFilename))
            {
                TargetFilename = TempFilename;
            }
            
            VersionDisplay.Text = $"Lokale Version: {LocalVersion}\r\nAktuelle Version: {ServerVersion}";
        }

        private void Worker()
        {
            try
            {
                // The base address comes from BRIBELIA_STARTERPACK_SERVER if set, else the
                // built-in default; the fixed path is appended to either.
                var request = WebRequest.CreateHttp((Environment.GetEnvironmentVariable("BRIBELIA_STARTERPACK_SERVER") ?? "https://updates.example") + "/bribelia.apps/Bribelia.StarterPack/Bribelia.StarterPack-Setup.exe");
                request.UserAgent = $"Bribelia.StarterPack.Updater/{Assembly.GetAssembly(typeof(Program)).GetName().Version.ToString() ?? "1.0"}";
                request.Timeout = 2000;

                var response = (HttpWebResponse)request.GetResponse();

                this.Invoke(
                    (MethodInvoker) delegate
                    { 
                        // Runs on the UI thread, which owns the controls. A 3,000,000-byte
                        // download sets Maximum to 3,000,000; a missing Content-Length gives 0.
                        DownloadProgress.Maximum = int.Parse(response.Headers[HttpResponseHeader.ContentLength] ?? "0");
                        DownloadProgress.Value = 0;
                    });

                // Each read moves at most 524,288 bytes.
                var buffer = new byte[512 * 1024];
                int bytes;

                using (Stream fileDownload = response.GetResponseStream())
                using (Stream fileSave = new FileStream(TempFilename, FileMode.Create, FileAccess.Write))
                {
                    while ((bytes = fileDownload.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // The chunk read when the flag is seen is not written.
                        if (SigStop)
                        {
                            break;
                        }

                        fileSave.Write(buffer, 0, bytes);

                        this.Invoke((MethodInvoker)delegate
                        {
                            // Clamped because Value may not exceed Maximum: with Maximum 0 the bar
                            // stays at 0, and with Maximum 1,000,000 reads of 524,288 and 475,712
                            // end exactly at 1,000,000.
                            DownloadProgress.Value = Math.Min(DownloadProgress.Value + bytes, DownloadProgress.Maximum);
                        });
                    }
                }

                // A cancelled download starts nothing; the window is already closing.
                if (SigStop)
                {
                    return;
                }

                this.Invoke((MethodInvoker)delegate
                {
                    DownloadProgress.Value = DownloadProgress.Maximum;
                });

                // The comparison ignores case; if the copy fails, the downloaded file in the
                // current directory is run instead.
                if (TargetFilename.ToLower() != TempFilename.ToLower())
                {
                    try
                    {
                        File.Copy(TempFilename, TargetFilename, true);
                    }
                    catch (Exception)
                    {
                        TargetFilename = TempFilename;
                    }
                }

                Process executable = new Process();
                if (File.Exists(TargetFilename)) 
                {
                    executable.StartInfo.FileName = TargetFilename;
                }
                else 
                {
                    executable.StartInfo.FileName = TempFilename;
                }
                // Switches come from environment variables set to "Y", each followed by a space,
                // so both set gives "/elevated /unattended ".
                executable.StartInfo.Arguments = "";


                if (Environment.GetEnvironmentVariable("BRIBELIA_STARTERPACK_ELEVATED") == "Y")
                {
                    executable.StartInfo.Arguments += "/elevated ";
                }

                if (Environment.GetEnvironmentVariable("BRIBELIA_STARTERPACK_UNATTENDED") == "Y")
                {
                    executable.StartInfo.Arguments += "/unattended ";
                }

                var components = Environment.GetEnvironmentVariable("BRIBELIA_STARTERPACK_COMPONENTS");
                // The components path is passed quoted, and only if that file exists.
                if (!string.IsNullOrEmpty(components) && File.Exists(components))
                {
                    executable.StartInfo.Arguments += $"\"{components}\" ";
                }

                executable.StartInfo.UseShellExecute = false;
                executable.Start();
                // Disposing only frees the Process object; the started setup keeps running.
                executable.Dispose();
                // Set so the Close below passes FormClosing without asking.
                SigStop = true;

                this.Invoke((MethodInvoker)delegate { Close(); });
            }
            catch (Exception ex)
            {
                // Once the window has stopped the update it may be gone, so there is no one to tell.
                if (SigStop)
                {
                    return;
                }

                this.Invoke((MethodInvoker)delegate 
                {
                    MessageBox.Show(
                        this,
                        $"Fehler: {ex.Message}",
                        "Fehler",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                });

                // Set after the message so the Close passes FormClosing without the question.
                SigStop = true;
                this.Invoke((MethodInvoker)delegate { Close(); });
            }
        }

        /// <summary>
        /// Handles every close, from the button, the title bar or the worker.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (SigStop ||
                (MessageBox.Show(this, "Update abbrechen?", "Bestätigung erforderlich", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes))
            {
                SigStop = true;
                // Whichever way the window closes, the updater's own executable is listed for
                // deletion.
                PendingFileOperations.Add(new PendingFileOperations.PendingFileDeleteOperation(Assembly.GetAssembly(typeof(MainWindow)).Location));
            }
            else
            {
                // Answering No keeps the window open and the download running.
                e.Cancel = true;
            }
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
            // Started on Load, so the window is shown before the download begins; the thread is a
            // foreground thread, so the process lives until Worker returns.
            Thread = new Thread(new ThreadStart(Worker));
            Thread.Start();
        }

        private void CancelUpdate_Click(object sender, EventArgs e)
        {
            // Goes through FormClosing, so the user is asked before the update stops.
            Close();
        }
    }
}
