/*
 * Integration tests that start a DeviceService in-process, call it through a WCF duplex client on
 * a named pipe and check the zips that SaveLogs and EmailLogs produce. The constructor points the
 * instrument root at a fresh temp folder through SPIRIT_INSTRUMENTS_ROOT and configures CylaRo and
 * DalmeTec logging by reflection, with log file names made unique by a random id. AddInstrument
 * makes an instrument appear, tests poll with WaitFor until the service reports it, and Dispose
 * stops the service and removes only what the test created. Parallel runs are disabled because the
 * variable, the pipe and the Logs folder are shared.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using CylaRo;
using Ionic.Zip;
using NLog;
using NLog.Config;
using SyveVan;
using ValbeLia.PublicInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Logs.Tests
{
    /// <summary>
    /// A duplex channel needs a callback object; these tests need no notifications, so every
    /// callback is ignored.
    /// </summary>
    public class NoCallbacks : IInstrumentPublicInterfaceCallbacks
    {
        public void OnDeviceConnectedEx(string serial, int instrument) { }
        public void OnDeviceDisconnectedEx(int instrument) { }
        public void OnNewDataEx(string xml, int instrument) { }
        public void OnServerShuttingDown() { }
    }

    /// <summary>
    /// SaveLogs and EmailLogs through a client of a started DeviceService. CylaRo and DalmeTec log as their
    /// Main configures it, into the shared Logs folder, under file names of this test's own; stand-in
    /// instruments live in a temp folder of its own. What the test adds to shared folders it removes.
    /// </summary>
    public class LogsTests : IDisposable
    {
        /// <summary>
        /// Start opens a client channel on this endpoint only after the service reports
        /// OpenSucceeded.
        /// </summary>
        const string Address = "net.pipe://localhost/CylaRo/Service";
        /// <summary>
        /// EmailLogs writes its zip at this fixed path, and the email test reads it from here.
        /// </summary>
        const string MailZip = @"C:\Temp\Instrument Interface Service Logs.zip";
        static readonly string ServiceFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Instrument Service");
        static readonly string LogsFolder = Path.Combine(ServiceFolder, "Logs");
        static readonly string ConfigurationFile = Path.Combine(ServiceFolder, "Configuration.xml");

        /// <summary>
        /// This random id keeps this test's log file names apart from every other log in the shared
        /// Logs folder.
        /// </summary>
        readonly string Id = Guid.NewGuid().ToString("N");
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own Root and Id.
        /// </summary>
        readonly string Root = Path.Combine(Path.GetTempPath(), "logs-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These are captured before the service runs, so that Dispose deletes the configuration
        /// file and the empty service folders only when this test created them.
        /// </summary>
        readonly bool HadServiceFolder = Directory.Exists(ServiceFolder), HadConfiguration = File.Exists(ConfigurationFile);
        readonly LogFactory DalmeTecLog;
        readonly DeviceService Service = new DeviceService();

        string ServiceLog => "CylaRo-" + Id + ".log";
        string DalmeTecLogName => "DalmeTec-" + Id + ".log";

        public LogsTests()
        {
            Directory.CreateDirectory(Root);
            // This is set before the service starts, so the instrument folders that AddInstrument
            // moves into Root are the ones the service sees.
            Environment.SetEnvironmentVariable("SPIRIT_INSTRUMENTS_ROOT", Root);
            // CylaRo.Program is looked up in the DeviceService assembly and DalmeTec.Program by
            // its assembly-qualified name. The DalmeTec factory is kept so that the test can log
            // through it and Dispose can clear it.
            ConfigureAsMainDoes(typeof(DeviceService).Assembly.GetType("CylaRo.Program"), ServiceLog);
            DalmeTecLog = ConfigureAsMainDoes(Type.GetType("DalmeTec.Program, DalmeTec"), DalmeTecLogName);
        }

        /// <summary>Program.Main's line: LogFactory.Configuration = ConfigureLogging(LogFilePath, name, StandardLayout, Debug).</summary>
        static LogFactory ConfigureAsMainDoes(Type program, string fileName)
        {
            // Reflection reaches private statics: the LogFactory field, the LogFilePath and
            // StandardLayout fields, and ConfigureLogging, whose four arguments are passed in that
            // order. If any of them is renamed, GetField or GetMethod returns null and the test
            // fails here.
            const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
            var factory = (LogFactory)program.GetField("LogFactory", Static).GetValue(null);
            factory.Configuration = (LoggingConfiguration)program.GetMethod("ConfigureLogging", Static).Invoke(null, new[]
            {
                program.GetField("LogFilePath", Static).GetValue(null), fileName,
                program.GetField("StandardLayout", Static).GetValue(null), LogLevel.Debug
            });
            return factory;
        }

        IDeviceService Start()
        {
            Service.Start();
            Assert.True(Service.OpenSucceeded);
            // The channel is returned without an explicit Open, so WCF opens it on the first call.
            return new DuplexChannelFactory<IDeviceService>(new InstanceContext(new NoCallbacks()), new NetNamedPipeBinding(), Address)
                .CreateChannel();
        }

        /// <summary>Writes an instrument's files in a staging folder and moves it into the root, which connects it.</summary>
        void AddInstrument(string productId, params string[] files)
        {
            // The files are written in a staging folder first, so the folder appears under its
            // product id only once it is complete and the service never sees a half-written
            // instrument.
            var staging = Path.Combine(Root, "staging-" + productId);
            Directory.CreateDirectory(staging);
            // Device.txt gives serial S plus the id and product name P plus the id; for 4008 the
            // name P4008 is the inner zip name checked in the tests.
            File.WriteAllText(Path.Combine(staging, "Device.txt"), $"SerialNumber=S{productId}\nFirmwareVersion=2.1.0.5\nProductName=P{productId}");
            foreach (var file in files)
            {
                var path = Path.Combine(staging, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Files whose names start with Diagnostics get the Diagnostics XML, and every
                // other file holds its product id and path, so contents differ between
                // instruments.
                File.WriteAllText(path, file.StartsWith("Diagnostics") ? Diagnostics : productId + " " + file);
            }
            Directory.Move(staging, Path.Combine(Root, productId));
        }

        /// <summary>
        /// This diagnostics export names one directory and one file on the storage card; the 4008
        /// tests expect exactly these two to be collected.
        /// </summary>
        const string Diagnostics = "<DeviceDiagnosticsResponse><DiagnosticExports><Export><ExportDirectories><Directory>\\Storage Card\\log</Directory>" +
            "</ExportDirectories><ExportFiles><File>\\Storage Card\\info.txt</File></ExportFiles></Export></DiagnosticExports></DeviceDiagnosticsResponse>";

        static string Text(ZipEntry entry)
        {
            using (var stream = new MemoryStream())
            {
                // The entry is extracted fully into memory and decoded as UTF-8.
                entry.Extract(stream);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>The entry names of an instrument's zip inside the logs zip, with forward slashes.</summary>
        static string[] InnerEntries(ZipFile zip, string name)
        {
            using (var stream = new MemoryStream())
            {
                zip[name].Extract(stream);
                // The stream is rewound after Extract so that ZipFile.Read starts at the zip
                // header.
                stream.Position = 0;
                // Backslashes become slashes and leading slashes are removed, then the names are
                // sorted ordinally so the expected arrays compare exactly. Ordinal order puts
                // "Storage Card/User" before "Storage Card/log" because uppercase letters sort
                // before lowercase.
                using (var inner = ZipFile.Read(stream))
                    return inner.Entries.Select(e => e.FileName.Replace('\\', '/').TrimStart('/')).OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
        }

        static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The test fails once the limit passes, 10000 ms by default, and the condition is
                // checked every 50 ms.
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void SaveLogs_zips_the_service_log_and_DalmeTec_log()
        {
            AddInstrument("4008", "Diagnostics.xml", @"Files/Storage Card/log/b.log");
            var client = Start();
            // Waits until the service reports instrument id 4 connected, the id these tests check
            // for the 4008 folder.
            WaitFor(() => client.IsInstrumentConnected(4));
            // Writes a line through the DalmeTec factory so that its log file exists and holds
            // text to find in the zip.
            DalmeTecLog.GetLogger("Program").Info("The IXTADOR Device Service Manager Is Starting Up...");
            var zipFile = Path.Combine(Root, "logs.zip");

            // Passing false asks for no device files, so only log files go into the zip.
            client.SaveLogs(zipFile, false);

            using (var zip = ZipFile.Read(zipFile))
            {
                // Log files sit under the "IXTADOR Instrument Service/" folder in the zip.
                Assert.Contains("CylaRo.DeviceService", Text(zip["IXTADOR Instrument Service/" + ServiceLog]));
                Assert.Contains("Service Start().", Text(zip["IXTADOR Instrument Service/" + ServiceLog]));
                Assert.Contains("Is Starting Up...", Text(zip["IXTADOR Instrument Service/" + DalmeTecLogName]));
                Assert.DoesNotContain("P4008.zip", zip.EntryFileNames);   // no device files asked for
            }
        }

        [Fact]
        public void SaveLogs_with_device_files_adds_each_instrument_files_once()
        {
            // A Spirit I instrument gives its user, calibration, log and session list folders, without the
            // session private data; a Spirit II one what its diagnostics name.
            AddInstrument("4001", @"Files/Storage Card/User/u.xml", @"Files/Storage Card/Calibration/c.xml", @"Files/Storage Card/log/a.log",
                @"Files/Storage Card/SessionList/list.xml", @"Files/Storage Card/SessionList/SessionPrivateData.xml");
            // This instrument has a Diagnostics.xml, so only the folder and file it names are
            // expected from it; User/v.xml must stay out.
            AddInstrument("4008", "Diagnostics.xml", @"Files/Storage Card/log/b.log", @"Files/Storage Card/info.txt", @"Files/Storage Card/User/v.xml");
            var client = Start();
            // Both instruments must be connected before SaveLogs, or either could be missing from
            // the zip.
            WaitFor(() => client.GetConnectedInstrumentIds().Count == 2);
            var zipFile = Path.Combine(Root, "logs.zip");

            client.SaveLogs(zipFile, true);

            using (var zip = ZipFile.Read(zipFile))
            {
                Assert.Contains("Service Start().", Text(zip["IXTADOR Instrument Service/" + ServiceLog]));
                // The 4001 zip holds its user, calibration, log and session list files, but not
                // SessionPrivateData.xml.
                Assert.Equal(new[] { "Storage Card/Calibration/c.xml", "Storage Card/SessionList/list.xml", "Storage Card/User/u.xml", "Storage Card/log/a.log" },
                    InnerEntries(zip, "P4001.zip"));
                Assert.Equal(new[] { "Storage Card/info.txt", "Storage Card/log/b.log" }, InnerEntries(zip, "P4008.zip"));
            }
            // Neither instrument was asked for the other's files.
            Assert.DoesNotContain("Unable to retrieve file from device", File.ReadAllText(Path.Combine(LogsFolder, ServiceLog)));
        }

        [Fact]
        public void EmailLogs_writes_its_zip_before_the_mail_step()
        {
            // C:\Temp; under Mono (MONO_IOMAP) the folder C:/Temp below the current one, where DotNetZip writes first.
            var folder = Path.GetDirectoryName(MailZip);
            // Remembers what already existed so that the finally block removes only what this test
            // made.
            bool hadFolder = Directory.Exists(folder), hadZip = File.Exists(MailZip);
            // DateTime.MinValue stands for "no earlier zip", so any write time passes the check at
            // the end.
            var before = hadZip ? File.GetLastWriteTimeUtc(MailZip) : DateTime.MinValue;
            Directory.CreateDirectory(folder);
            try
            {
                var client = Start();
                // The zip may not be ready when this call returns, so the test polls for it.
                client.EmailLogs(false);

                // The mail step (Simple MAPI) cannot succeed here; the zip is there for it all the same.
                WaitFor(() =>
                {
                    // Read errors while the zip is missing or still being written count as "not
                    // yet" and lead to another poll.
                    try
                    {
                        using (var zip = ZipFile.Read(MailZip))
                            return Text(zip["IXTADOR Instrument Service/" + ServiceLog]).Contains("Service Start().");
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                });
                // Shows the zip was written by this run and is not one left from an earlier run.
                Assert.True(File.GetLastWriteTimeUtc(MailZip) > before);
            }
            finally
            {
                if (!hadZip)
                    File.Delete(MailZip);
                if (!hadFolder)
                    Directory.Delete(folder, true);
                // When this test made the folder and its parent is not a rooted path, the parent
                // is removed once it is empty; a rooted parent is never touched.
                var parent = Path.GetDirectoryName(folder);
                if (!hadFolder && !Path.IsPathRooted(parent) && !Directory.EnumerateFileSystemEntries(parent).Any())
                    Directory.Delete(parent);
            }
        }

        [Fact]
        public void SaveLogs_to_a_folder_that_does_not_exist_ends_quietly()
        {
            AddInstrument("4008", "Diagnostics.xml", @"Files/Storage Card/log/b.log");
            var client = Start();
            WaitFor(() => client.IsInstrumentConnected(4));
            // The "missing" folder is never created, so SaveLogs has nowhere to write.
            var zipFile = Path.Combine(Root, "missing", "logs.zip");

            client.SaveLogs(zipFile, true);

            // SaveLogs must neither throw nor create the folder, and the instrument must stay
            // connected afterwards.
            Assert.False(Directory.Exists(Path.GetDirectoryName(zipFile)));
            Assert.True(client.IsInstrumentConnected(4));
        }

        public void Dispose()
        {
            Service.Stop();
            // Setting each configuration to null closes its file targets, so the log files below
            // can be deleted.
            LogManager.Configuration = null;
            DalmeTecLog.Configuration = null;
            File.Delete(Path.Combine(LogsFolder, ServiceLog));
            File.Delete(Path.Combine(LogsFolder, DalmeTecLogName));
            if (!HadConfiguration)
                File.Delete(ConfigurationFile);
            // Walks up from Logs to the service folder's parent and deletes each folder only when
            // it is empty, so files that other programs put there survive.
            if (!HadServiceFolder)
                foreach (var folder in new[] { LogsFolder, ServiceFolder, Path.GetDirectoryName(ServiceFolder) })
                    if (Directory.Exists(folder) && !Directory.EnumerateFileSystemEntries(folder).Any())
                        Directory.Delete(folder);
            Directory.Delete(Root, true);
        }
    }
}
