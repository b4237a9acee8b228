/*
 * Tests the device-service manager by hosting it in process and calling it over a named-pipe
 * channel at its fixed address. Each test gets a fresh temp folder, published through the
 * environment variable STANDIN_SERVICES_DIR before the manager starts, and installed-service
 * records go there. Dispose stops the manager and deletes the folder. One test installs the device
 * service through its own executable and drives it to Running and then Stopped. The others check
 * quiet failure when nothing is installed, and how a second host on a taken address behaves.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceProcess;
using DalmeTec;
using SyveVan;
using Xunit;

namespace DalmeTec.Tests
{
    /// <summary>
    /// DalmeTec's manager hosted as its Start hosts it, called by an IDeviceServiceManager client.
    /// The device service is installed in a temporary record folder (STANDIN_SERVICES_DIR, read by
    /// the Topshelf and System.ServiceProcess stand-ins).
    /// </summary>
    public class DeviceServiceManagerTests : IDisposable
    {
        private const string ServiceUri = "net.pipe://localhost/IxtadorDeviceManagerService/DeviceManagerService";
        /// <summary>
        /// Upper bound for each ServiceController status wait. WaitForStatus throws once it passes.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private readonly string records = Path.Combine(Path.GetTempPath(), "DalmeTec.Tests." + Guid.NewGuid().ToString("N"));
        private readonly DeviceServiceManager manager;
        private readonly IDeviceServiceManager client;

        public DeviceServiceManagerTests()
        {
            Directory.CreateDirectory(records);
            // Set before the manager is built and started, so the manager and the service
            // controllers use this test's folder.
            Environment.SetEnvironmentVariable("STANDIN_SERVICES_DIR", records);
            manager = new DeviceServiceManager();
            manager.Start();
            // Calls go through the named pipe rather than straight to the manager object, so the
            // hosted endpoint is what gets tested.
            client = new ChannelFactory<IDeviceServiceManager>(new NetNamedPipeBinding(), ServiceUri).CreateChannel();
        }

        public void Dispose()
        {
            // Runs even when a test has already stopped the manager itself.
            manager.Stop();
            Directory.Delete(records, true);
        }

        [Fact]
        public void StartAndStopDeviceService_StartAndStopTheInstalledDeviceService()
        {
            // The device service installs itself as Program does, with "CylaRo.exe install".
            var install = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CylaRo.exe") + "\" install") { UseShellExecute = false });
            Assert.True(install.WaitForExit(60000));
            Assert.Equal(0, install.ExitCode);
            // The controller looks the service up by the name it installs under.
            var deviceService = new ServiceController("CylaRo");

            client.StartDeviceService();
            deviceService.WaitForStatus(ServiceControllerStatus.Running, Timeout);

            // Stopped only once the program has stopped its service on the SIGINT it is sent.
            client.StopDeviceService();
            // Polls until the status is Stopped, or throws once the timeout passes.
            deviceService.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
        }

        [Fact]
        public void StartAndStopDeviceService_EndQuietly_AndLogTheFailure_WhenNoDeviceServiceIsInstalled()
        {
            // Only Error and Fatal messages are captured, and the global NLog configuration is
            // replaced, so the list holds exactly the two failure messages.
            var errors = new NLog.Targets.MemoryTarget { Layout = "${message}" };
            var configuration = new NLog.Config.LoggingConfiguration();
            configuration.AddRule(NLog.LogLevel.Error, NLog.LogLevel.Fatal, errors);
            NLog.LogManager.Configuration = configuration;

            // The manager is called directly rather than through the channel, to show that both
            // calls swallow their failures.
            Assert.Null(Record.Exception(() => manager.StartDeviceService()));
            Assert.Null(Record.Exception(() => manager.StopDeviceService()));

            Assert.Equal(new[] { "The device service failed to start", "The device service failed to stop" }, errors.Logs);
        }

        [Fact]
        public void Start_KeepsTheServingHost_WhenTheAddressIsTaken_AndStopClosesTheEndpoint()
        {
            // A second manager on the same address. Its Start must not disturb the first host, and
            // its Stop must not close the first endpoint.
            var second = new DeviceServiceManager();
            second.Start();
            second.Stop();
            // The channel still reaches the first manager.
            Assert.Null(Record.Exception(() => client.StopDeviceService()));

            manager.Stop();
            // After the first manager stops, the pipe has no listener, so the call throws
            // EndpointNotFoundException.
            Assert.Throws<EndpointNotFoundException>(() => client.StopDeviceService());
        }
    }
}
