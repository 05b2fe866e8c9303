using System;
using System.Windows.Forms;

namespace Bribelia.StarterPack
{
    /// <summary>
    /// The setup's wizard: the welcome page with the component choice, then the installation page.
    /// </summary>
    partial class MainWindow : Form
    {
        private readonly WelcomePage welcomePage;
        private InstallationPage installationPage;
        private PageBase currentPage;

        /// <summary>
        /// Set once the user agreed to cancel, so the installation page's Aborted ends the setup.
        /// </summary>
        private bool abortRequested;

        /// <summary>
        /// Set once the installation has ended; closing then no longer asks.
        /// </summary>
        private bool ended;

        public MainWindow()
        {
            InitializeComponent();

            welcomePage = new WelcomePage { Dock = DockStyle.Fill };
            welcomePage.Finished += WelcomePage_Finished;
            welcomePage.Aborted += (sender, e) => EndSetup();
            ShowPage(welcomePage);
        }

        private void ShowPage(PageBase page)
        {
            PagePanel.Controls.Clear();
            PagePanel.Controls.Add(page);
            currentPage = page;
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
            welcomePage.Start();
        }

        private void WelcomePage_Finished(object sender, EventArgs e)
        {
            NextPage.Enabled = true;

            if (RuntimeOptions.Unattended)
                NextPage_Click(this, EventArgs.Empty);
        }

        private void NextPage_Click(object sender, EventArgs e)
        {
            NextPage.Enabled = false;

            installationPage = new InstallationPage { Dock = DockStyle.Fill };
            installationPage.Finished += InstallationPage_Ended;
            installationPage.Aborted += InstallationPage_Ended;
            ShowPage(installationPage);
            installationPage.Start();
        }

        /// <summary>
        /// The details and the bug report stay readable until the user ends the setup, unless the
        /// user cancelled or nobody is there to read them.
        /// </summary>
        private void InstallationPage_Ended(object sender, EventArgs e)
        {
            ended = true;

            if (abortRequested || RuntimeOptions.Unattended)
            {
                EndSetup();
                return;
            }

            CancelSetup.Visible = NextPage.Visible = false;
            CloseSetup.Visible = true;
        }

        /// <summary>
        /// Deferred, so that a page aborted from within the container's closing handler does not
        /// exit the application from inside that handler.
        /// </summary>
        private void EndSetup()
        {
            ended = true;
            BeginInvoke(new MethodInvoker(Application.Exit));
        }

        /// <summary>
        /// Asks whether to cancel and aborts the current page on yes; the page's Aborted then ends
        /// the setup. Once the installation has ended, closing is allowed without asking.
        /// </summary>
        public bool AskAbort()
        {
            if (ended)
                return true;

            if (MessageBox.Show(this, "Soll die Einrichtung wirklich abgebrochen werden?", "Einrichtung abbrechen", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return false;

            abortRequested = true;
            currentPage.Abort();
            return false;
        }

        private void CancelSetup_Click(object sender, EventArgs e)
        {
            MdiParent.Close();
        }

        private void CloseSetup_Click(object sender, EventArgs e)
        {
            EndSetup();
        }
    }
}
