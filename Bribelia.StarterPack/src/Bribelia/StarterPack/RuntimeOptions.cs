/*
 * Process-wide settings written by Main and read by the pages: the unattended flag and the
 * preselected component names, starting as false and empty.
 */
using System.Collections.Generic;

namespace Bribelia.StarterPack
{
    static class RuntimeOptions
    {
        public static bool Unattended { get; set; }
        public static List<string> SelectedComponents { get; private set; }

        static RuntimeOptions()
        {
            Unattended = false;
            SelectedComponents = new List<string>();
        }
    }
}
