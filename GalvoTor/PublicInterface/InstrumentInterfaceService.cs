using System;
using System.ServiceModel;
using System.Windows.Forms;
using NLog;
using SyveVan;
using ValbeLia.Properties;
using ValbeLia.PublicInterface;

namespace ValbeLia.GalvoTor.PublicInterface
{
    /// <summary>
    /// The tray program's duplex client of the device service's IDeviceService. It tells the
    /// device service its guid and receives the device service's callbacks.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public class InstrumentInterfaceService : IInstrumentPublicInterfaceCallbacks
    {
        #region "Private attributes"

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The instance that the static log calls go through.
        /// </summary>
        private static InstrumentInterfaceService current;

        private readonly Guid instrumentServiceGuid = Guid.NewGuid();
        private readonly NotifyIcon trayIcon;
        private DuplexChannelFactory<IDeviceService> factory;
        private IDeviceService deviceService;
        #endregion

        #region "Constructor"

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trayIcon">Tray icon that shows the connection balloons; may be null.</param>
        public InstrumentInterfaceService(NotifyIcon trayIcon)
        {
            this.trayIcon = trayIcon;
            current = this;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the channel to the device service, connecting again when the last one was closed
        /// or faulted, for example after the device service restarted.
        /// </summary>
        public IDeviceService DeviceService
        {
            get
            {
                if (this.deviceService == null || ((ICommunicationObject)this.deviceService).State != CommunicationState.Opened)
                {
                    this.Connect();
                }
                return this.deviceService;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Opens the channel at net.pipe://localhost/CylaRo/Service, sets this program's guid and
        /// registers it for every known device.
        /// Throws when the device service can't be reached.
        /// </summary>
        public void Connect()
        {
            this.factory?.Abort();
            this.factory = new DuplexChannelFactory<IDeviceService>(new InstanceContext(this), new NetNamedPipeBinding("BindingSettings"),
                SharedStrings.BaseAddress + "/" + SharedStrings.ServiceEndpoint);
            this.deviceService = this.factory.CreateChannel();
            this.deviceService.SetInstrumentServiceGuid(this.instrumentServiceGuid);
            // The device service tells connection changes only to registered clients.
            this.deviceService.GetKnownDevices().ForEach(deviceId => this.deviceService.Register(this.instrumentServiceGuid, deviceId));
            Log.Info($"Connected to the device service as {this.instrumentServiceGuid}");
        }

        /// <summary>
        /// Has the device service write its logs to a zip file.
        /// </summary>
        public static void SaveLogs(string fileName, bool includeDeviceFiles)
        {
            current.DeviceService.SaveLogs(fileName, includeDeviceFiles);
        }

        /// <summary>
        /// Has the device service e-mail its logs.
        /// </summary>
        public static void EmailLogs(bool includeDeviceFiles)
        {
            current.DeviceService.EmailLogs(includeDeviceFiles);
        }

        public void OnDeviceConnectedEx(string serial, int instrument)
        {
            Log.Info($"OnDeviceConnectedEx {instrument} {serial}");
            this.trayIcon?.ShowBalloonTip(3000, Resources.DeviceConnectionPhrase,
                $"{Resources.DeviceConnectedPhrase} {IxtadorInstrumentConstants.ToInstrumentString(instrument)} {serial}", ToolTipIcon.Info);
        }

        public void OnDeviceDisconnectedEx(int instrument)
        {
            Log.Info($"OnDeviceDisconnectedEx {instrument}");
            this.trayIcon?.ShowBalloonTip(3000, Resources.DeviceConnectionPhrase,
                $"{Resources.DeviceDisconnectedPhrase} {IxtadorInstrumentConstants.ToInstrumentString(instrument)}", ToolTipIcon.Info);
        }

        public void OnNewDataEx(string xml, int instrument)
        {
            Log.Info($"OnNewDataEx from {instrument}");
        }

        public void OnServerShuttingDown()
        {
            Log.Info("OnServerShuttingDown");
        }
        #endregion
    }
}
