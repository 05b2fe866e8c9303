using System;
using System.Windows.Forms;

namespace Bribelia.StarterPack.Updater
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Without its two versions the window has closed itself after its warning.
            var window = new MainWindow(args);
            if (!window.IsDisposed)
                Application.Run(window);
        }
    }
}
