using System.Drawing;
using System.Resources;

namespace Cyberen.CrashReporting.Properties
{
	/// <summary>
	/// The crash reporter's art, read from the embedded Resources.
	/// </summary>
	internal static class Resources
	{
		private static readonly ResourceManager resources = new ResourceManager("Cyberen.CrashReporting.Properties.Resources", typeof(Resources).Assembly);

		internal static Bitmap error_icon => (Bitmap)resources.GetObject("error_icon");
	}
}
