/*
 * Runs CylaRo.DeviceService in this process against recording fakes: two AppPeer services stand in
 * for the Acuity apps at their SharedStrings addresses, and a tray client reaches the service
 * through a duplex IDeviceService channel whose callbacks TrayCallbacks records. The constructor
 * sets up a fresh temp root and SPIRIT_INSTRUMENTS_ROOT, hosts both peers, starts the service and
 * only then connects the tray. Tests read the fakes' recorded strings, polling with WaitFor, and
 * Dispose tears everything down for the next fixture.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using SyveVan;
using ValbeLia.PublicInterface;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Acuity.Tests
{
    /// <summary>Records calls as short lines, e.g. "complete 7f..".</summary>
    public class Recorder
    {
        /// <summary>
        /// A concurrent queue because calls can arrive on other threads, such as one-way
        /// operations, which the channel runs on the thread pool, while the test thread reads the
        /// events.
        /// </summary>
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public void Add(string e) => Events.Enqueue(e);
        /// <summary>
        /// Matches by prefix, so Has("complete ") finds "complete 7f.." whatever guid follows;
        /// Count counts every such match.
        /// </summary>
        public bool Has(string start) => Events.Any(e => e.StartsWith(start));
        public int Count(string start) => Events.Count(e => e.StartsWith(start));
    }

    /// <summary>The tray program's callback object (SetInstrumentServiceGuid).</summary>
    public class TrayCallbacks : Recorder, IInstrumentPublicInterfaceCallbacks
    {
        public void OnDeviceConnectedEx(string serial, int instrument) => Add($"connected {instrument} {serial}");
        public void OnDeviceDisconnectedEx(int instrument) => Add($"disconnected {instrument}");
        public void OnNewDataEx(string xml, int instrument) => Add($"data {instrument} {xml}");
        public void OnServerShuttingDown() => Add("shutdown");
    }

    /// <summary>
    /// The Acuity app's side of its endpoint: the callbacks PcDeviceBase makes while serving the
    /// app's requests, answering from the folders a test sets.
    /// </summary>
    public class AppCallbacks : Recorder, IIxtadorWcfDiscoveryCallbacks, IIxtadorPcRemotePrintCallbacks, IIxtadorPcDataTransferCallbacks, IIxtadorRemoteOperationCallbacks
    {
        /// <summary>
        /// Both stay null until a test sets them, and the callbacks return them as they are.
        /// </summary>
        public string PrintDirectory, TransferDirectory;
        /// <summary>
        /// Returned by PcSessionTransferResponse after it records the call; 0 unless a test sets
        /// it.
        /// </summary>
        public int TransferReply;
        public void NoOp() { }
        public void PcRemotePrintResponseStatus(int response) => Add($"status {response}");
        public int PcRemotePrintResponse(int response, string sessionGuid) { Add($"response {response} {sessionGuid}"); return 0; }
        public string GetRemotePrintDirectory() => PrintDirectory;
        public void PcRemotePrintComplete(string sessionGuid) => Add($"printed {sessionGuid}");
        public int PcRequestSessionTransfer(ref string sessionGuid) => 0;
        public int PcSessionTransferResponse(int response, string sessionGuid) { Add($"transfer {response} {sessionGuid}"); return TransferReply; }
        public string GetSessionTransferDirectory() => TransferDirectory;
        public void PcTransferComplete(string sessionGuid) => Add($"complete {sessionGuid}");
        public void SavePatientList(string patientXml) => Add($"patients {patientXml}");
    }

    /// <summary>An Acuity app's own service, hosted at its SyveVan SharedStrings address.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class AppPeer : Recorder, IAcuityAudInterface, IAcuityImpInterface
    {
        public string Session = "";
        public int SavePatientDemographics(string demographics) => 0;
        public string GetSession() { Add("get"); return Session; }
        public void ClearSession() => Add("clear");
        public void OnServerShuttingDown() => Add("shutdown");

        /// <summary>
        /// Hosts the given peer object itself, so every call on the address reaches this one
        /// instance and its recorded events; the host is already open on return.
        /// </summary>
        public static ServiceHost Host(AppPeer peer, Type contract, string endpoint)
        {
            var host = new ServiceHost(peer);
            host.AddServiceEndpoint(contract, new NetNamedPipeBinding(), SharedStrings.BaseAddress + "/" + endpoint);
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// Starts DeviceService as Program does (construct, Start), with no instruments, the two Acuity
    /// apps' peers, a tray client and its callbacks; stops them afterwards.
    /// </summary>
    public abstract class AcuityFixture : IDisposable
    {
        /// <summary>
        /// A machine-wide folder under CommonApplicationData, not under Root, so it is neither
        /// unique to the fixture nor removed by Dispose.
        /// </summary>
        protected static readonly string PatientFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Instrument Service", "PatientList");
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "acuity-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Built by the field initialiser, which runs before the constructor body, so the service
        /// object exists before SPIRIT_INSTRUMENTS_ROOT points at Root; only Start and later calls
        /// run with it set.
        /// </summary>
        protected readonly CylaRo.DeviceService Service = new CylaRo.DeviceService();
        protected readonly AppPeer AudApp = new AppPeer(), ImpApp = new AppPeer();
        protected readonly TrayCallbacks Tray = new TrayCallbacks();
        protected readonly IDeviceService TrayClient;
        private readonly ServiceHost audHost, impHost;

        protected AcuityFixture()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("SPIRIT_INSTRUMENTS_ROOT", Root);
            audHost = AppPeer.Host(AudApp, typeof(IAcuityAudInterface), SharedStrings.AcuityAudEndpoint);
            impHost = AppPeer.Host(ImpApp, typeof(IAcuityImpInterface), SharedStrings.AcuityImpEndpoint);
            Service.Start();
            Assert.True(Service.OpenSucceeded);
            TrayClient = Client<IDeviceService>(Tray, SharedStrings.ServiceEndpoint);
            TrayClient.SetInstrumentServiceGuid(Guid.NewGuid());
            TrayClient.UpdateDevicePdfSettingsFolder(7, "");
        }

        protected static T Client<T>(object callbacks, string endpoint) =>
            new DuplexChannelFactory<T>(new InstanceContext(callbacks), new NetNamedPipeBinding(), SharedStrings.BaseAddress + "/" + endpoint).CreateChannel();

        /// <summary>
        /// Device id 7 maps to the Aud service endpoint and every other id to the Imp one, so 8
        /// gives AcuityImpServiceEndpoint.
        /// </summary>
        protected static string EndpointOf(int deviceId) =>
            deviceId == 7 ? SharedStrings.AcuityAudServiceEndpoint : SharedStrings.AcuityImpServiceEndpoint;

        /// <summary>Registers the app as the Acuity app for the device id does, through the discovery endpoint.</summary>
        protected static Guid Register(int deviceId, string serial = "AC-1")
        {
            var app = Guid.NewGuid();
            // A fresh AppCallbacks and channel serve each registration and are not kept, so
            // nothing recorded during it can be read afterwards; the caller gets back the app guid
            // it registered.
            Client<IIxtadorWcfDiscovery>(new AppCallbacks(), SharedStrings.ServiceEndpoint)
                .ClientRegister(app, deviceId, serial, "Acuity", new Version(3, 1, 0, 7), 0, Guid.NewGuid());
            return app;
        }

        protected static void WaitFor(Func<bool> condition)
        {
            // Polls every 50 ms and fails once 10 s have passed; a condition that turns true after
            // 120 ms is checked about four times.
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(50);
            }
        }

        public virtual void Dispose()
        {
            // The service stops while both peers are still hosted; closing the hosts then drops
            // their registry entries, which the next fixture needs, since a second host on the
            // same address and contract throws AddressAlreadyInUseException.
            Service.Stop();
            audHost.Close();
            impHost.Close();
            Directory.Delete(Root, true);
        }
    }
}
