/*
 * Runs the device service in process, created and started by reflection from its
 * assembly-qualified type name, and exercises the tray-side InstrumentInterfaceService against it.
 * The constructor points SPIRIT_INSTRUMENTS_ROOT at an empty temp folder before starting the
 * service. Dispose stops the service and deletes the folder. One test puts a marker log file in
 * the service's log folder and checks that SaveLogs copies it into a zip. The other connects the
 * interface, adds an instrument folder, and polls the captured log for the connection callback.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using ValbeLia.GalvoTor.PublicInterface;
using Xunit;

namespace GalvoTor.Tests
{
    /// <summary>
    /// The log files dialog's Save: InstrumentInterfaceService has the device service, started as
    /// CylaRo's Program starts it, zip its logs; the call goes through the WCF stand-in.
    /// </summary>
    public class InstrumentInterfaceServiceTests : IDisposable
    {
        /// <summary>
        /// The true argument makes Type.GetType throw when the name cannot be resolved, instead of
        /// returning null.
        /// </summary>
        private static readonly Type DeviceServiceType = Type.GetType("CylaRo.DeviceService, CylaRo", true);

        private readonly string folder = Path.Combine(Path.GetTempPath(), "GalvoTor.Tests." + Guid.NewGuid().ToString("N"));
        private readonly object deviceService;

        public InstrumentInterfaceServiceTests()
        {
            // The stand-in instruments are read from this folder; it stays empty.
            Directory.CreateDirectory(folder);
            // Set before the service is created and started, so the service reads instruments from
            // this folder.
            Environment.SetEnvironmentVariable("SPIRIT_INSTRUMENTS_ROOT", folder);
            deviceService = Activator.CreateInstance(DeviceServiceType);
            DeviceServiceType.GetMethod("Start").Invoke(deviceService, null);
        }

        public void Dispose()
        {
            DeviceServiceType.GetMethod("Stop").Invoke(deviceService, null);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SaveLogs_ZipsTheDeviceServiceLogs()
        {
            // The service's log folder under common application data. It is created here in case
            // it does not exist yet.
            var logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Instrument Service", "Logs");
            Directory.CreateDirectory(logs);
            // The file carries this test's own name, so it can be found in the zip and deleted
            // afterwards.
            var log = Path.Combine(logs, "GalvoTor.Tests.log");
            File.WriteAllText(log, "logged line");
            var zip = Path.Combine(folder, "GalvoTor Logs.zip");
            try
            {
                // An instance is constructed first, with a null argument, before the static
                // SaveLogs is called.
                new InstrumentInterfaceService(null);
                InstrumentInterfaceService.SaveLogs(zip, false);

                using (var archive = ZipFile.OpenRead(zip))
                using (var reader = new StreamReader(archive.Entries.Single(e => e.Name == "GalvoTor.Tests.log").Open()))
                {
                    Assert.Equal("logged line", reader.ReadToEnd());
                }
            }
            finally
            {
                File.Delete(log);
            }
        }

        [Fact]
        public void Connect_RegistersTheTray_SoAnInstrumentThatConnectsReachesIt()
        {
            var lines = new MemoryTarget { Layout = "${message}" };
            var config = new LoggingConfiguration();
            config.AddRuleForAllLevels(lines);
            LogManager.Configuration = config;

            // Connect registers this interface with the device service before the instrument
            // exists, so the connection has to be pushed to it.
            new InstrumentInterfaceService(null).Connect();
            var staging = Path.Combine(folder, "staging");
            Directory.CreateDirectory(staging);
            File.WriteAllText(Path.Combine(staging, "Device.txt"), "SerialNumber=AS2-17\nFirmwareVersion=2.1.0.5\nProductName=P4008\n");
            // Moving the filled staging folder in under the name 4008 connects instrument 4.
            Directory.Move(staging, Path.Combine(folder, "4008"));

            var watch = Stopwatch.StartNew();
            // Waits up to 10 s for the interface to log the callback name with the instrument and
            // serial.
            while (!lines.Logs.Contains("OnDeviceConnectedEx 4 AS2-17"))
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "the tray was not told of the connection");
                Thread.Sleep(50);
            }
        }
    }
}
