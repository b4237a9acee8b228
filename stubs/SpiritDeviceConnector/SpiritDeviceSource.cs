// Stand-in for the Spirit USB instruments' connector (ValbeLia.SpiritDeviceConnector): SpiritDeviceSource and the
// CommonInterfaceDefs.SpiritII interfaces, with the members the device service (CylaRo's DeviceService) uses.
// There is no USB here: each instrument is simulated from a folder that a user or a test fills, one folder per
// product id (hex, e.g. 4008) under the root named by the environment variable SPIRIT_INSTRUMENTS_ROOT or the
// appSetting SpiritInstrumentsRoot. See README.md for the folder's layout.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CommonInterfaceDefs.SpiritII;
using ValbeLia.Instruments.Common;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    /// <summary>Base of the device sources: holds the name raised with PropertyChanged for a new session.</summary>
    public abstract class DeviceSource : INotifyPropertyChanged
    {
        public const string MostRecentSessionPropertyName = "MostRecentSession";

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Asks the service how many clients are registered for the instrument.</summary>
    public class RegisteredClientsEventArg : EventArgs
    {
        public RegisteredClientsEventArg(SpiritDeviceSource spiritDeviceSource)
        {
            SpiritDeviceSource = spiritDeviceSource;
        }

        public SpiritDeviceSource SpiritDeviceSource { get; }

        public int Count { get; set; }
    }

    /// <summary>What the connector knows of the connected instrument.</summary>
    public class DeviceInformation
    {
        public int Instrument { get; set; }

        public Version FirmwareVersion { get; set; }
    }

    public delegate void CloudPrintActionHandler(SpiritDeviceSource spiritDeviceSource, string applicationNamespace,
        string applicationVersion, string deviceLicenseNumber, string deviceSerialNumber, string sessionUniqueId,
        string xmlSchemaVersion, List<string> filePaths);

    public class SpiritDeviceSource : DeviceSource, IDeviceSource
    {
        public const string RootEnvironmentVariable = "SPIRIT_INSTRUMENTS_ROOT";
        public const string RootSetting = "SpiritInstrumentsRoot";
        public const int PollInterval = 250;

        // PcRequestTransfer results
        public const int TransferOk = 0;
        public const int TransferNotConnected = 1;
        public const int TransferNoSession = 2;
        public const int TransferDataFormatError = 3;

        public static readonly string DefaultSerialNumber = "0";

        private readonly object _pollLock = new object();
        private Timer _pollTimer;
        private volatile bool _linkOpen = true;
        private XElement _mostRecentSession;
        private volatile bool _isEnabled;

        public SpiritDeviceSource(int usbVid, int productId, int instrumentId)
        {
            UsbVid = usbVid;
            ProductId = productId;
            Instrument = instrumentId;
            DeviceInformation = new DeviceInformation { Instrument = instrumentId };
            Device = new SpiritDevice(this);
        }

        #region Events

        public event Action<SpiritDeviceSource> DeviceConnectionChanged;

        public event Action<RegisteredClientsEventArg> WantRegisteredClients;

        public event EventHandler<SpiritInstrumentErrorTypes> DeviceTransferError;

        public event CloudPrintActionHandler CloudPrintAction;

        #endregion

        #region Properties

        /// <summary>The folder under which each instrument has its folder.</summary>
        public static string RootFolder =>
            Environment.GetEnvironmentVariable(RootEnvironmentVariable) is string root && root.Length > 0
                ? root
                : ConfigurationManager.AppSettings[RootSetting] is string setting && setting.Length > 0
                    ? setting
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "ValbeLia", "Spirit Instruments");

        public int UsbVid { get; }

        public int ProductId { get; }

        public int Instrument { get; }

        /// <summary>When set, CheckDateTime sets the instrument's clock to the PC's.</summary>
        public bool UpdateDateTime { get; set; }

        public string DevicePdfSettingsFolder { get; set; }

        /// <summary>True while the instrument is connected (its folder exists).</summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            private set => _isEnabled = value;
        }

        public string SerialNumber { get; private set; } = DefaultSerialNumber;

        public Version FirmwareVersion
        {
            get => DeviceInformation.FirmwareVersion;
            private set => DeviceInformation.FirmwareVersion = value;
        }

        public DeviceInformation DeviceInformation { get; }

        public SpiritDevice Device { get; }

        public XElement MostRecentSession
        {
            get => _mostRecentSession;
            private set
            {
                _mostRecentSession = value;
                OnPropertyChanged(MostRecentSessionPropertyName);
            }
        }

        /// <summary>The XML text of the last session transferred.</summary>
        public string SessionXml { get; private set; }

        public IIxtadorSecureCommunication IxtadorSecureCommunication { get; set; }

        /// <summary>The PC's AES encryption of data sent to the instrument (instrument id, text).</summary>
        public Func<int, string, string> AesEncrypt { get; set; }

        /// <summary>The PC's AES decryption of data from the instrument (instrument id, base64).</summary>
        public Func<int, string, string> AesDecrypt { get; set; }

        public IDeviceDiagnosticExports DeviceDiagnosticExports => Device.GetInterface<IDeviceDiagnosticExports>();

        public IFileHandler DeviceFileHandler => Device.GetInterface<IFileHandler>();

        internal bool LinkOpen => _linkOpen;

        #endregion

        #region Connection

        /// <summary>Starts watching the instrument's folder.</summary>
        public void Start()
        {
            lock (_pollLock)
            {
                _pollTimer?.Dispose();
                _pollTimer = new Timer(_ => Poll(), null, 0, PollInterval);
            }
        }

        /// <summary>Stops watching and disconnects the instrument.</summary>
        public void Stop()
        {
            lock (_pollLock)
            {
                _pollTimer?.Dispose();
                _pollTimer = null;
                if (IsEnabled)
                {
                    SetDisconnected();
                    DeviceConnectionChanged?.Invoke(this);
                }
            }
        }

        /// <summary>Opens the link to the instrument again after Disconnect.</summary>
        public void Connect()
        {
            _linkOpen = true;
        }

        /// <summary>Closes the link: the instrument stays present but neither sends nor answers until Connect.</summary>
        public void Disconnect()
        {
            _linkOpen = false;
        }

        private void Poll()
        {
            if (!Monitor.TryEnter(_pollLock))
            {
                return;
            }

            try
            {
                if (_pollTimer == null)
                {
                    return;
                }

                var present = Directory.Exists(Device.Folder);
                if (present != IsEnabled)
                {
                    if (present)
                    {
                        SetConnected();
                    }
                    else
                    {
                        SetDisconnected();
                    }

                    DeviceConnectionChanged?.Invoke(this);
                }

                if (IsEnabled && _linkOpen)
                {
                    CheckInstrumentSession();
                    CheckCloudPrint();
                    Device.CheckRequests();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"SpiritDeviceSource {ProductId:X4}: {ex}");
            }
            finally
            {
                Monitor.Exit(_pollLock);
            }
        }

        private void SetConnected()
        {
            var info = Device.Connect();
            SerialNumber = info.TryGetValue("SerialNumber", out var serial) ? serial : DefaultSerialNumber;
            FirmwareVersion = info.TryGetValue("FirmwareVersion", out var text) && Version.TryParse(text, out var version)
                ? version
                : null;
            _linkOpen = true;
            IsEnabled = true;
        }

        private void SetDisconnected()
        {
            IsEnabled = false;
            SerialNumber = DefaultSerialNumber;
            FirmwareVersion = null;
            Device.Disconnect();
        }

        #endregion

        #region Sessions

        /// <summary>Sets the instrument's clock to the PC's when UpdateDateTime is set.</summary>
        public void CheckDateTime()
        {
            if (UpdateDateTime && IsEnabled && _linkOpen)
            {
                Device.SetClock(DateTime.Now);
            }
        }

        public void RefreshMostRecentSession()
        {
            PcRequestTransfer();
        }

        /// <summary>Transfers the session from the instrument: sets SessionXml and MostRecentSession.</summary>
        public int PcRequestTransfer()
        {
            if (!IsEnabled || !_linkOpen)
            {
                return TransferNotConnected;
            }

            var text = ReadInstrumentSession();
            if (text == null)
            {
                return TransferNoSession;
            }

            XElement session;
            try
            {
                session = XElement.Parse(text);
            }
            catch (Exception)
            {
                DeviceTransferError?.Invoke(this, SpiritInstrumentErrorTypes.DataFormatError);
                return TransferDataFormatError;
            }

            SessionXml = text;
            MostRecentSession = session;
            return TransferOk;
        }

        public int PcRequestTransfer2()
        {
            return PcRequestTransfer();
        }

        /// <summary>The XML text of the session now on the instrument, or an empty string.</summary>
        public string GetCurrentXmlSession()
        {
            return IsEnabled && _linkOpen ? ReadInstrumentSession() ?? string.Empty : string.Empty;
        }

        /// <summary>The stand-in converts nothing: it returns a copy of the most recent session.</summary>
        public XElement ConvertMostRecentSessionToSpirit1Format()
        {
            var session = MostRecentSession;
            return session == null ? null : new XElement(session);
        }

        /// <summary>Removes the session from the instrument and from the connector.</summary>
        public void ClearSession()
        {
            Device.DeleteSession();
            SessionXml = null;
            _mostRecentSession = null;
        }

        private string ReadInstrumentSession()
        {
            var text = Device.ReadSession(request => AesEncrypt?.Invoke(Instrument, request), out var encrypted);
            if (text != null && encrypted)
            {
                text = AesDecrypt?.Invoke(Instrument, text);
            }

            return text;
        }

        /// <summary>A session written on the instrument is sent when a client is registered for it.</summary>
        private void CheckInstrumentSession()
        {
            if (!Device.HasNewSession())
            {
                return;
            }

            var args = new RegisteredClientsEventArg(this);
            WantRegisteredClients?.Invoke(args);
            if (args.Count > 0)
            {
                PcRequestTransfer();
            }
        }

        /// <summary>A CloudPrint.txt in the instrument's folder is a cloud print the instrument reports.</summary>
        private void CheckCloudPrint()
        {
            var values = Device.TakeRequest(SpiritDevice.CloudPrintFile);
            if (values == null)
            {
                return;
            }

            string Value(string key) => values.Where(v => v.Key == key).Select(v => v.Value).FirstOrDefault();
            CloudPrintAction?.Invoke(this, Value("ApplicationNamespace"), Value("ApplicationVersion"),
                Value("DeviceLicenseNumber"), SerialNumber, Value("SessionUniqueId"), Value("XmlSchemaVersion"),
                values.Where(v => v.Key == "FilePath").Select(v => v.Value).ToList());
        }

        #endregion
    }
}
