using System.Windows.Forms;

namespace Bribelia.StarterPack
{
    /// <summary>
    /// Asks the user for the Windows version when it could not be recognised.
    /// </summary>
    partial class OSSelector : Form
    {
        public OSSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The version picked, read after DialogResult.OK.
        /// </summary>
        public OSVersion Version
        {
            get
            {
                if (SelectWindows11.Checked)
                    return OSVersion.Windows11;
                if (SelectWindowsServer.Checked)
                    return OSVersion.WindowsServer;
                if (SelectWindowsServer11.Checked)
                    return OSVersion.WindowsServer11;
                return OSVersion.Windows10;
            }
        }
    }
}
