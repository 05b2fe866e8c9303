/*
 * Runs the install on a worker thread. It queues each mandatory or selected component, calls the
 * component's action with a progress callback, records the component in the registry and steps the
 * overall bar. Control updates go through Invoke, which blocks the worker until the UI thread has
 * applied them. Abort only sets a flag; the flag is checked before each component and handed to
 * the running action as the callback's return value. At the end, Aborted or Finished is raised on
 * the UI thread.
 */
using Cyberen.CrashReporting;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using static Bribelia.StarterPack.Components;

namespace Bribelia.StarterPack
{
    partial class InstallationPage : PageBase
    {
        /// <summary>
        /// Set only on the error path and read when the bug report is sent.
        /// </summary>
        private Exception LastException = null;
        private readonly Queue<KeyValuePair<string, Action<Func<long, long, bool>>>> Components;
        private bool abortFlag;
        /// <summary>
        /// Non-null after the first Start, so the page runs at most once.
        /// </summary>
        private Thread thread;

        public override event EventHandler Finished;

        public override event EventHandler Aborted;

        public InstallationPage()
        {
            InitializeComponent();

            Components = new Queue<KeyValuePair<string, Action<Func<long, long, bool>>>>();
        }

        /// <summary>
        /// Passed to each component action, and returns false once Abort was called so that the
        /// action can stop early. A total of zero or less switches the bar to a marquee: for
        /// example, progress 23 shows value 3 of 10.
        /// </summary>
        private bool ProgressCallback(long progress, long total)
        {
            Invoke(new MethodInvoker(() => {
                if (total <= 0)
                {
                    ProgressComponent.Style = ProgressBarStyle.Marquee;
                    ProgressComponent.Maximum = 10;
                    ProgressComponent.Value = (int)progress % ProgressComponent.Maximum;
                }
                else
                {
                    ProgressComponent.Style = ProgressBarStyle.Continuous;
                    ProgressComponent.Maximum = (int)total;
                    ProgressComponent.Value = (int)progress;
                }
            }));

            return !abortFlag;
        }

        private void ShowDetails_Click(object sender, EventArgs e)
        {
            Details.Visible = true;
            ShowDetails.Visible = false;
        }

        private void InstallationWorker()
        {
            foreach (var key in ComponentInfos.Keys)
            {
                if (ComponentInfos[key].ComponentType == ComponentType.Mandatory ||
                    ComponentInfos[key].Selected)
                {
                    Components.Enqueue(new KeyValuePair<string, Action<Func<long, long, bool>>>(
                        key,
                        ComponentInfos[key].Action
                    ));
                }
            }

            Invoke(new MethodInvoker(() => {
                // With Step set to 1, one PerformStep per component fills the bar exactly.
                ProgressTotal.Maximum = Components.Count;
            }));

            try
            {
                RegistryKey regCompInst;
                // Elevated runs record components machine-wide and others under the current user;
                // the key is created if it is missing.
                if (UACHelper.IsElevated)
                    regCompInst = RegistryEx.OpenKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bribelia GmbH\\Bribelia.StarterPack\\InstalledComponents", RegistryView.Default, true /*write*/, true /*create_on_demand*/);
                else
                    regCompInst = RegistryEx.OpenKey("HKEY_CURRENT_USER\\SOFTWARE\\Bribelia GmbH\\Bribelia.StarterPack\\InstalledComponents", RegistryView.Default, true /*write*/, true /*create_on_demand*/);

                using (regCompInst)
                {
                    // Abort is checked between components; a component that is already running
                    // sees it only through the callback.
                    while (Components.Count > 0 && !abortFlag)
                    {
                        var component = Components.Dequeue();

                        Invoke(new MethodInvoker(() =>
                        {
                            // The same text goes to the status label and to the detail list.
                            Details.Items.Add(ProgressComponentLabel.Text = component.Key + "...");
                        }));

                        // Runs synchronously on this thread; the registry value after it is
                        // written only if it returns without throwing.
                        component.Value(ProgressCallback);

                        // remember component as been installed successfully.
                        regCompInst.SetValue(component.Key, 1, RegistryValueKind.DWord);

                        Invoke(new MethodInvoker(() =>
                        {
                            ProgressTotal.PerformStep();
                        }));
                    }
                }

                Invoke(new MethodInvoker(() => {
                    Details.Items.Add(ProgressComponentLabel.Text = "Fertig");
                    ProgressComponent.Value = ProgressComponent.Maximum;
                }));

                if (UACHelper.IsElevated)
                {
                    // Write install timestamp
                    // Seconds since 1970 from local time, not UTC, cast to UInt32; e.g. 2024-01-01
                    // 00:00 local gives 1704067200.
                    using (var regStarterPack = RegistryEx.OpenKey("HKEY_LOCAL_MACHINE\\SOFTWARE\\Bribelia GmbH\\Bribelia.StarterPack", RegistryView.Default, true /*write*/, true /*create_on_demand*/))
                        regStarterPack.SetValue("InstallTimestamp", (UInt32)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex) {
                // Line endings are normalized so that each line of the exception text becomes its
                // own list item.
                string[] errmsg = String.Format("Fehler: {0}", ex.ToString()).Replace("\r\n", "\n").Replace("\r", "\n").Split(new char[] { '\n' });

                Invoke(new MethodInvoker(() =>
                {
                    ProgressTotal.ForeColor = ProgressComponent.ForeColor = System.Drawing.Color.Red;
                    foreach (var line in errmsg)
                        Details.Items.Add(line);
                }));

                // Setting the flag here makes the end of the worker raise Aborted instead of
                // Finished.
                Abort();
                // Stored before the button is enabled, so a click always has an exception to
                // report.
                LastException = ex;
                Invoke(new MethodInvoker(() => {
                    SendBugReport.Enabled = SendBugReport.Visible = true;
                }));
            }

            if (abortFlag)
                Invoke(new MethodInvoker(() => Aborted?.Invoke(this, new EventArgs())));
            else
                Invoke(new MethodInvoker(() => Finished?.Invoke(this, new EventArgs())));
        }

        /// <summary>
        /// Clears the flag before starting; a call after the thread already exists does nothing.
        /// </summary>
        public override void Start()
        {
            if (thread != null)
                return;
            abortFlag = false;
            (thread = new Thread(InstallationWorker)).Start();
        }

        public override void Abort()
        {
            abortFlag = true;
        }

        private void SendBugReport_Click(object sender, EventArgs e)
        {
            var report = new CrashReport(LastException, null, "");

            // On success the button is disabled so the report is not sent again; on failure it
            // stays enabled for another try.
            if(report.SendDirectly(Program.reportSender))
            {
                MessageBox.Show(this, "Der Fehlerbericht wurde erfolgreich übermittelt.", "Fehlerbericht übermittelt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                SendBugReport.Enabled = false;
            }
            else
            {
                MessageBox.Show(this, "Fehler beim übermitteln des Fehlerberichtes.\r\nSollte dieser Fehler weiterhin bestehen, ggf. per E-Mail an support@vendor.example wenden.", "Fehlerbericht nicht übermittelt", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
