// Stand-in for the Windows Script Host's COM library (IWshRuntimeLibrary), which has no interop
// assembly where there is no COM. Only the members that Components.CreateShortcut calls; the
// setup compiles this source in, so its exe needs no DLL beside it.
using System.IO;

namespace IWshRuntimeLibrary
{
    class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut { FullName = pathLink };
        }
    }

    class WshShortcut
    {
        public string FullName { get; set; }

        public string TargetPath { get; set; }

        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Writes a small file at the shortcut's path that names the target and the working folder.
        /// </summary>
        public void Save()
        {
            File.WriteAllText(FullName, $"[InternetShortcut]\r\nTargetPath={TargetPath}\r\nWorkingDirectory={WorkingDirectory}\r\n");
        }
    }
}
