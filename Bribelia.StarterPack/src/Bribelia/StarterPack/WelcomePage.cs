/*
 * Shows the first setup page. The constructor fills a checked list of optional components. Start
 * waits for an internet connection, compares this program's version with the one published on the
 * server and, when the user or unattended mode agrees, hands over to an embedded updater and
 * exits. When no update runs, Start raises Finished on the UI thread, and Abort stops the waiting
 * thread through sigabort. Checking an item copies its state into Components.ComponentInfos, which
 * is what the export writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Bribelia.StarterPack
{
    partial class WelcomePage : PageBase
    {
        /// <summary>
        /// Set by Abort and polled by the thread started in Start; once it is true, that thread
        /// returns without touching the page.
        /// </summary>
        bool sigabort;

        public WelcomePage()
        {
            InitializeComponent();
            
            RegistryKey rk;

            // Installed components are looked up machine-wide when elevated and per user
            // otherwise; both keys are opened writeable with create, so the key is made if it does
            // not exist yet.
            if (UACHelper.IsElevated)
                rk = RegistryEx.OpenKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Bribelia GmbH\Bribelia.StarterPack\InstalledComponents", RegistryView.Default, true, true);
            else
                rk = RegistryEx.OpenKey(@"HKEY_CURRENT_USER\SOFTWARE\Bribelia GmbH\Bribelia.StarterPack\InstalledComponents", RegistryView.Default, true, true);

            foreach (string cmp in Components.ComponentInfos.Keys)
            {
                // Mandatory components never appear in the list.
                if (Components.ComponentInfos[cmp].ComponentType != Components.ComponentType.Mandatory)
                {
                    bool cmpSelected = false;

                    // With no preselected names, components of type Default start checked; with a
                    // list, only the named ones do, matched case-sensitively. A component that
                    // already has a value under InstalledComponents starts unchecked either way.
                    if (RuntimeOptions.SelectedComponents.Count <= 0)
                        cmpSelected = Components.ComponentInfos[cmp].ComponentType == Components.ComponentType.Default;
                    else if (RuntimeOptions.SelectedComponents.Contains(cmp))
                        cmpSelected = true;

                    if (rk != null && rk.GetValue(cmp) != null)
                        cmpSelected = false;

                    ComponentsList.Items.Add(cmp, cmpSelected);
                }
            }

            rk.Close();
        }

        public override event EventHandler Finished;

        public override event EventHandler Aborted;

        public override void Start()
        {
            // The wait runs on a separate thread, but everything after the connection check is
            // marshalled back to the UI thread, so the version request and any dialog block the UI
            // while they run.
            new Thread(() =>
            {
                // Polls every 10 ms with no time limit; only a connection or Abort ends the loop.
                while (NCSI.GetStatus() != NetworkStatus.Connected && !sigabort)
                    Thread.Sleep(10);

                if (sigabort)
                    return;

                this.Invoke(new MethodInvoker(() =>
                {
                    InternetStatus.Text = "Internetverbindung OK.";

                    Version vLocal = Assembly.GetAssembly(typeof(WelcomePage)).GetName().Version, vRemote = vLocal;

                    using (WebClient wc = new WebClient())
                    {
                        try
                        {
                            // Any failure to fetch or parse the remote version leaves vRemote
                            // equal to vLocal, so the comparison below finds nothing newer and
                            // setup continues.
                            vRemote = new Version(wc.DownloadString((Environment.GetEnvironmentVariable("BRIBELIA_STARTERPACK_SERVER") ?? "https://updates.example") + "/bribelia.apps/Bribelia.StarterPack/version.php"));
                        }
                        catch (Exception) { }
                    }

                    if (vLocal.CompareTo(vRemote) < 0)
                    {
                        bool doUpdate = false;

                        if (RuntimeOptions.Unattended)
                        {
                            doUpdate = true;
                        }
                        else
                        {
                            doUpdate = MessageBox.Show(this, string.Format(
                            "Eine neuere Version von Bribelia.StarterPack ist verfügbar.\r\n\r\n" +
                            "Ausgeführte Version: {0}\r\n" +
                            "Verfügbare Version: {1}\r\n\r\n" +
                            "Update durchführen?",
                            vLocal, vRemote
                            ), "Neue Version verfügbar", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                        }

                        if (doUpdate)
                        {
                            string updexe = null, tmpdirname = "";
                            DirectoryInfo td;

                            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("Bribelia.StarterPack.Bribelia.StarterPack.Updater.exe"))
                            using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
                            {
                                string tmpdir = Path.GetTempPath();
                                byte[] dirnamebytes = new byte[10];
                                char[] chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();

                                // tmpdirname starts empty, and the temp path combined with an
                                // empty string is the temp path itself, which exists, so at least
                                // one random name is always drawn. Each of the 10 bytes picks a
                                // character by taking it modulo 62; for example byte 200 gives 14,
                                // the letter o. New names are drawn until one is not taken.
                                while (new DirectoryInfo(Path.Combine(tmpdir, tmpdirname)).Exists)
                                {
                                    rnd.GetBytes(dirnamebytes);
                                    tmpdirname = new string(dirnamebytes.Select(b => chars[b % chars.Length]).ToArray());
                                }

                                td = new DirectoryInfo(Path.Combine(tmpdir, tmpdirname));
                                td.Create();

                                updexe = Path.Combine(td.FullName, "Bribelia.StarterPack.Updater.exe");

                                using (Stream fs = new FileStream(updexe, FileMode.Create, FileAccess.Write))
                                {
                                    byte[] buf = new byte[16777215];

                                    int ssize;

                                    while ((ssize = s.Read(buf, 0, buf.Length)) > 0)
                                        fs.Write(buf, 0, ssize);
                                }
                            }

                            string componentsFile = null;

                            // The preselected names go into a CRLF-joined file in the same folder;
                            // with no names, no file is written and the COMPONENTS variable is
                            // left out.
                            if (RuntimeOptions.SelectedComponents.Count > 0)
                            {
                                componentsFile = Path.Combine(td.FullName, "Components.lst");

                                using (Stream fs = new FileStream(componentsFile, FileMode.Create, FileAccess.Write, FileShare.Read))
                                using (TextWriter tw = new StreamWriter(fs))
                                    tw.Write(string.Join("\r\n", RuntimeOptions.SelectedComponents));
                            }

                            // The updater receives the local version, the remote version and the
                            // quoted path of this executable as arguments.
                            Process p = new Process()
                            {
                                StartInfo = new ProcessStartInfo()
                                {
                                    FileName = updexe,
                                    WorkingDirectory = td.FullName,
                                    Arguments = string.Format("{0} {1} \"{2}\"", vLocal, vRemote, Assembly.GetAssembly(typeof(WelcomePage)).Location)
                                    , UseShellExecute = false
                                }
                            };

                            // Setting EnvironmentVariables requires UseShellExecute to be false,
                            // as set above. The updater learns the elevation and unattended states
                            // as Y or N.
                            p.StartInfo.EnvironmentVariables["BRIBELIA_STARTERPACK_ELEVATED"] = (UACHelper.IsElevated ? "Y" : "N");
                            p.StartInfo.EnvironmentVariables["BRIBELIA_STARTERPACK_UNATTENDED"] = (RuntimeOptions.Unattended ? "Y" : "N");

                            if (!string.IsNullOrEmpty(componentsFile))
                                p.StartInfo.EnvironmentVariables["BRIBELIA_STARTERPACK_COMPONENTS"] = componentsFile;

                            p.Start();

                            // The process ends right after starting the updater, with code 0 and
                            // without raising Finished.
                            Environment.Exit(0);
                        }
                    }

                    Finished?.Invoke(this, new EventArgs());
                }));
            }
            ).Start();
        }

        public override void Abort()
        {
            // The polling thread sees the flag at its next check, within about 10 ms, while
            // Aborted is raised at once on the caller's thread.
            sigabort = true;

            Aborted?.Invoke(this, new EventArgs());
        }

        private void ComponentsList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the change, so e.NewValue is the state the item is about to
            // take; names not in ComponentInfos are ignored.
            if (Components.ComponentInfos.ContainsKey(ComponentsList.Items[e.Index].ToString()))
                Components.ComponentInfos[ComponentsList.Items[e.Index].ToString()].Selected = e.NewValue == CheckState.Checked;
        }

        private void DisplayComponents_Click(object sender, EventArgs e)
        {
            DisplayComponents.Visible = false;
            LoadSelection.Visible = SaveSelection.Visible = ComponentsList.Visible = true;
        }

        private void SaveSelection_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (var dlg = new SaveFileDialog())
            {
                dlg.Filter = "Komponentenliste (*.lst)|*.lst";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    using (Stream fs = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                    using (TextWriter tw = new StreamWriter(fs))
                        tw.Write(string.Join("\r\n", Components.ComponentInfos.Where(b => b.Value.Selected).Select(b => b.Key)));
                }
            }
        }

        private void LoadSelection_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = "Komponentenliste (*.lst)|*.lst";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    using (Stream fs = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (TextReader tr = new StreamReader(fs))
                    {
                        // All items are unchecked first, so the file replaces the selection rather
                        // than adding to it; SetItemChecked raises ItemCheck, which keeps
                        // ComponentInfos in step.
                        for (int i = 0; i < ComponentsList.Items.Count; i++)
                            ComponentsList.SetItemChecked(i, false);

                        string l;

                        // Each line must equal an item name exactly and case-sensitively, with no
                        // trimming. Unknown names are ignored, and reading stops at the end of the
                        // file or at the first empty line.
                        while (!string.IsNullOrEmpty(l = tr.ReadLine()))
                            for (int i = 0; i < ComponentsList.Items.Count; i++)
                                if (ComponentsList.Items[i].ToString().Equals(l, StringComparison.InvariantCulture))
                                    ComponentsList.SetItemChecked(i, true);
                    }
                }
            }
        }
    }
}
