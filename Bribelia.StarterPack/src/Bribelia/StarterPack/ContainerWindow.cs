/*
 * Hosts the app as a maximized MDI container whose title shows the assembly version and the
 * detected Windows release. On load it makes sure an OS version is known, asking through a
 * selector dialog if it is not, and then opens the main window as its child. Closing goes through
 * that child's abort prompt unless Windows or the application itself is ending the session.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Bribelia.StarterPack
{
    public partial class ContainerWindow : Form
    {
        private MainWindow mainWindow;

        public ContainerWindow()
        {
            InitializeComponent();

            Icon = Pixmaps.Icon;

            // Appends the version read from the assembly's own metadata.
            Text += String.Format(" - v{0}", Assembly.GetAssembly(typeof(ContainerWindow)).GetName().Version);

            if (OSInformation.Version == OSVersion.Windows10)
                Text += " - Windows 10";
            else if (OSInformation.Version == OSVersion.Windows11)
                Text += " - Windows 11";
        }

        private void ContainerWindow_Load(object sender, EventArgs e)
        {
            if (OSInformation.Version == OSVersion.Other)
            {
                var dialog = new OSSelector();
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OSInformation.Version = dialog.Version;
                else
                {
                    // Deferred, as closing inside Load ends Application.Run with an exception.
                    BeginInvoke(new MethodInvoker(Close));
                    return;
                }
            }

            // Reached only once an OS version is known; if the selector was cancelled, mainWindow
            // stays null.
            mainWindow = new MainWindow {
                MdiParent = this
            };

            mainWindow.Show();
        }

        private void ContainerWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close started by the user asks mainWindow.AskAbort and is cancelled if it returns
            // false; an Application.Exit or system close, or a close before mainWindow exists,
            // goes ahead without asking.
            if (
                e.CloseReason != CloseReason.ApplicationExitCall &&
                e.CloseReason != CloseReason.WindowsShutDown &&
                e.CloseReason != CloseReason.TaskManagerClosing &&
                mainWindow != null
               )
            {
                e.Cancel = !mainWindow.AskAbort();
            }
        }
    }
}
