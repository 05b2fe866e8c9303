using System.Drawing;
using System.Resources;

namespace Bribelia.StarterPack
{
    /// <summary>
    /// The setup's art, read from the embedded Pixmaps resources.
    /// </summary>
    static class Pixmaps
    {
        private static readonly ResourceManager resources = new ResourceManager("Bribelia.StarterPack.Pixmaps", typeof(Pixmaps).Assembly);

        public static Icon Icon => (Icon)resources.GetObject("Icon");

        public static Image background => (Image)resources.GetObject("background");
    }
}
