/*
 * Starts a fixed executable as a new process and exits without waiting for it.
 */
using System.Diagnostics;

namespace StartInstrumentService
{
    internal static class Program
    {
        private static void Main()
        {
            // With shell execution off, the bare file name is looked up directly, not through file
            // associations.
            Process.Start(new ProcessStartInfo { FileName = "GalvoTor.exe", UseShellExecute = false });
        }
    }
}
