/*
 * Runs the KillInstrumentService and StartInstrumentService launchers as separate mono processes
 * with a chosen PATH and captures their console output and exit code. The second test puts a copy
 * of KillInstrumentService named GalvoTor.exe in a temp folder at the front of PATH, so what
 * StartInstrumentService starts prints the kill program's message.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace XmlTools.Tests
{
    public class LauncherTests
    {
        private static readonly string BinFolder = AppDomain.CurrentDomain.BaseDirectory;

        private static string Run(string exe, string path, out int exitCode)
        {
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinFolder, exe) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // The child gets this PATH in place of the inherited one, so it finds programs only
            // where the test says.
            info.EnvironmentVariables["PATH"] = path;
            using (var process = Process.Start(info))
            {
                // Reads until every writer closes, the launched program included.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                // A 30-second limit makes a hung child fail the test instead of blocking it.
                Assert.True(process.WaitForExit(30000));
                exitCode = process.ExitCode;
                return output.Trim();
            }
        }

        [Fact]
        public void KillInstrumentService_EndsQuietly_WhenNoInstrumentServiceRuns()
        {
            Assert.Equal("Stopping Instrument Service", Run("KillInstrumentService.exe", Environment.GetEnvironmentVariable("PATH"), out int exitCode));
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void StartInstrumentService_StartsGalvoTorFoundOnThePath()
        {
            // Any console program of the project stands in for GalvoTor, which needs Windows.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var galvoTor = Path.Combine(folder, "GalvoTor.exe");
            File.Copy(Path.Combine(BinFolder, "KillInstrumentService.exe"), galvoTor);
            // The copy is marked executable so that it can be started from PATH.
            Process.Start("chmod", "+x \"" + galvoTor + "\"").WaitForExit();

            // The temp folder goes first, with the colon separator of a Unix PATH, so its
            // GalvoTor.exe is found before any other.
            string output = Run("StartInstrumentService.exe", folder + ":" + Environment.GetEnvironmentVariable("PATH"), out int exitCode);

            Assert.Equal(0, exitCode);
            // The only output expected is the message of the started copy.
            Assert.Equal("Stopping Instrument Service", output);
        }
    }
}
