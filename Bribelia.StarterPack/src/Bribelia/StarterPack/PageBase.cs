using System;
using System.Windows.Forms;

namespace Bribelia.StarterPack
{
    /// <summary>
    /// A page of the setup's wizard. MainWindow starts it, may abort it, and goes on when the page
    /// raises Finished or Aborted.
    /// </summary>
    abstract class PageBase : UserControl
    {
        public abstract event EventHandler Finished;

        public abstract event EventHandler Aborted;

        public abstract void Start();

        public abstract void Abort();
    }
}
