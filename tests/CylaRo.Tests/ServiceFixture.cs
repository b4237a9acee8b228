/*
 * Supplies what the device-service tests share: a duplex callback recorder, an in-memory log
 * target, and a base class that gives each test a temp root folder and its own service instance.
 * The constructor publishes the root through SPIRIT_INSTRUMENTS_ROOT before any Start, so the
 * service reads instruments from it. AddInstrument creates folders there, Start opens the host,
 * and Client connects over the named pipe. Dispose stops the service unless a test already did,
 * then deletes the root. Test parallelization is disabled for the assembly because the environment
 * variable, pipe address and log configuration are process-wide.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using NLog;
using NLog.Targets;
using SyveVan;
using ValbeLia.PublicInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CylaRo.Tests
{
    /// <summary>The duplex client's callback object: records what the service pushes.</summary>
    public class Callbacks : IInstrumentPublicInterfaceCallbacks
    {
        /// <summary>
        /// A concurrent queue is used because the service invokes callbacks on its own threads
        /// while WaitFor reads the queue from the test thread.
        /// </summary>
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        /// <summary>
        /// Each event becomes one string whose first words name the event and the instrument; Has
        /// matches on that prefix.
        /// </summary>
        public void OnDeviceConnectedEx(string serial, int instrument) => Events.Enqueue($"connected {instrument} {serial}");
        public void OnDeviceDisconnectedEx(int instrument) => Events.Enqueue($"disconnected {instrument}");
        public void OnNewDataEx(string xml, int instrument) => Events.Enqueue($"data {instrument} {xml}");
        public void OnServerShuttingDown() => Events.Enqueue("shutdown");
        /// <summary>
        /// Prefix match: Has("data") is true for any session, while Has("data 4") is true only for
        /// instrument 4.
        /// </summary>
        public bool Has(string start) => Events.Any(e => e.StartsWith(start));
    }

    /// <summary>
    /// Starts DeviceService as Program does (construct, Start) with stand-in instruments in a
    /// folder of its own, and stops it afterwards.
    /// </summary>
    public abstract class ServiceFixture : IDisposable
    {
        protected const string Ns = "uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab";
        protected const string Address = "net.pipe://localhost/CylaRo/Service";
        /// <summary>
        /// Static, so every fixture shares one target. It keeps every message for the whole run, so
        /// log assertions may also see lines from earlier tests.
        /// </summary>
        protected static readonly MemoryTarget LogLines = new MemoryTarget { Layout = "${message}" };
        /// <summary>
        /// A fresh folder per fixture instance, so tests do not see each other's instruments.
        /// </summary>
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "cylaro-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Built by the field initializer, before the constructor body sets the environment
        /// variable. Start runs later.
        /// </summary>
        protected readonly DeviceService Service = new DeviceService();
        /// <summary>
        /// Set by a test that stops the service itself, so that Dispose does not stop it twice.
        /// </summary>
        protected bool Stopped;

        /// <summary>
        /// Runs once per process and replaces the global NLog configuration with one rule that
        /// sends all levels to LogLines.
        /// </summary>
        static ServiceFixture()
        {
            var config = new NLog.Config.LoggingConfiguration();
            config.AddRuleForAllLevels(LogLines);
            LogManager.Configuration = config;
        }

        protected ServiceFixture()
        {
            Directory.CreateDirectory(Root);
            // Set per instance, so the most recently constructed fixture decides which root a
            // starting service reads.
            Environment.SetEnvironmentVariable("SPIRIT_INSTRUMENTS_ROOT", Root);
        }

        protected void Start()
        {
            Service.Start();
            // Fails the test at once if the service host did not open.
            Assert.True(Service.OpenSucceeded);
        }

        /// <summary>
        /// Each call makes a new factory and channel, so every client carries its own callback
        /// object.
        /// </summary>
        protected static IDeviceService Client(Callbacks callbacks) =>
            new DuplexChannelFactory<IDeviceService>(new InstanceContext(callbacks), new NetNamedPipeBinding(), Address)
                .CreateChannel();

        /// <summary>Fills an instrument's folder and moves it into the root, which connects it.</summary>
        protected string AddInstrument(string productId, string serial, string session = null, string extra = "")
        {
            // The folder is filled under a staging name and then moved, so the service never sees
            // a half-written instrument folder.
            var staging = Path.Combine(Root, "staging-" + productId);
            Directory.CreateDirectory(staging);
            File.WriteAllText(Path.Combine(staging, "Device.txt"),
                $"SerialNumber={serial}\nFirmwareVersion=2.1.0.5\nProductName=P{productId}\n{extra}");
            if (session != null)
                File.WriteAllText(Path.Combine(staging, "Session.xml"), session);
            var folder = Path.Combine(Root, productId);
            // Moving the folder within the root is a single rename, and that rename is what
            // connects the instrument.
            Directory.Move(staging, folder);
            return folder;
        }

        /// <summary>
        /// Builds a minimal session: an empty DateOfBirth, the Created time, a wideband data set
        /// with one point, and a tympanometry set whose Peak holds the given value.
        /// </summary>
        protected static string Session(string value, string created = "2026-11-30T09:15:00") =>
            $"<Client xmlns=\"{Ns}\"><DateOfBirth></DateOfBirth><Session><Created>{created}</Created>" +
            $"<TestDataSet><WbTympDataSet><Point>7</Point></WbTympDataSet><TympDataSet><Peak>{value}</Peak></TympDataSet></TestDataSet></Session></Client>";

        /// <summary>
        /// Checks the condition before each timeout check, so a condition that is already true
        /// returns at once. Otherwise it polls every 50 ms and fails with "timed out" after 10 s by
        /// default.
        /// </summary>
        protected static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            if (!Stopped)
                Service.Stop();
            // Deletes the root, with any instruments left in it, after the service has stopped.
            Directory.Delete(Root, true);
        }
    }
}
