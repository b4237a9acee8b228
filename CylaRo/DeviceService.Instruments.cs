/*
 * Hosts a named-pipe WCF service that gives local clients access to the Spirit instruments, to
 * PC-side integrations and to the remote automated audiometry engine. One instance serves all
 * calls concurrently, so most state is static and shared across threads. Start opens the host and,
 * only once it is open, creates the RSA key, builds the six device sources and the
 * AutomatedAudiometry engine, starts the sources in the background and schedules install package
 * scans. Connection events then notify registered clients, negotiate RSA and per-instrument AES
 * keys and wire package transfer handlers, while MostRecentSession changes push session XML to
 * clients. Stop undoes this in order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using CommonInterfaceDefs.SpiritII;
using SyveVan;
using CylaRo.AutomatedAudiometry;
using ValbeLia.ObdeVo.Util;
using ValbeLia.Instruments.Common;
using ValbeLia.PublicInterface;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.XmlTools;
using Ionic.Zip;
using NLog;
using PackageInstall;
using EvnoVik;

namespace CylaRo
{
	[ServiceBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple,
		InstanceContextMode = InstanceContextMode.Single)]
	[CallbackBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public partial class DeviceService : IDeviceService, IRemoteAutomatedAudiometry, IRemoteAutomatedAudiometryCallbacks, IIxtadorWcfDiscovery
	{
		#region Fields
		/// <summary>
		/// Rebuilt on every Start and set to null by Stop.
		/// </summary>
		private ServiceHost serviceHost;
        /// <summary>
        /// Passed as the first constructor argument to every SpiritDeviceSource in InitDevices.
        /// </summary>
        private const int UsbVid = 0x0EEA;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// PC-side integrations. ClientRegister adds them and ClientUnRegister removes them;
		/// StopDevices and OnServerShuttingDown dispose them and clear the list.
		/// </summary>
		private static readonly List<IIxtadorPublicDeviceSource> IxtadorPublicDeviceSources = new List<IIxtadorPublicDeviceSource>();
		private static SpiritDeviceSource _shelbyDeviceSource;
		private static SpiritDeviceSource _audiostarDeviceSource;
		private static SpiritDeviceSource _tympstarDeviceSource;
		private static SpiritDeviceSource _pelloDeviceSource;
		private static SpiritDeviceSource _roadRunnerDeviceSource;
		private static SpiritDeviceSource _cudaDeviceSource;
		/// <summary>
		/// Built by InitDevices over _spiritDevices with this service as its callback target; its
		/// callbacks are forwarded to _remoteAaCallbacks.
		/// </summary>
		private static AutomatedAudiometry.AutomatedAudiometry _automatedAudiometry;
		/// <summary>
		/// Callback channel of the client whose last RequestConnect or RequestConnectEx succeeded;
		/// OnDeviceDisconnected clears it.
		/// </summary>
		private static IRemoteAutomatedAudiometryCallbacks _remoteAaCallbacks;
		/// <summary>
		/// Starts as the six Spirit ids and grows with each ClientRegister, which can add an id
		/// that is already present; GetKnownDevices and GetConnectedInstrumentIds apply Distinct.
		/// </summary>
		private static List<int> _deviceIds;
		/// <summary>
		/// The same six sources as _deviceIds, in the same order; every lookup by instrument id
		/// searches this list.
		/// </summary>
		private static List<SpiritDeviceSource> _spiritDevices;
		/// <summary>
		/// Each entry holds the client's instruments, callback channel and session user; a
		/// concurrent dictionary because operations run in parallel on the single instance.
		/// </summary>
		private static ConcurrentDictionary<string, ClientInformation> _clientDictionary; // key is guid string
		/// <summary>
		/// Serializes connection-change notifications and key negotiation. LockObj, declared
		/// further down, guards DeviceAes, and when both are held Locker is taken first.
		/// </summary>
		private static readonly object Locker = new object();
		/// <summary>
		/// One AES provider per instrument id, replaced at each negotiation; AesEncrypt and
		/// AesDecrypt fall into their catch blocks for an id with no entry.
		/// </summary>
		private static readonly Dictionary<int, AesCryptoServiceProvider> DeviceAes = new Dictionary<int, AesCryptoServiceProvider>();

		#endregion

		// Package handling

        private Timer packageTimer;

        /// <summary>
        /// Device folder names under PackageInstallDir, also used as labels when found packages are
        /// logged.
        /// </summary>
        private const string AudioStarPro2DeviceName = "AudioStarPro2";
		private const string TympStarPro2DeviceName = "TympStarPro2";
		private const string Pello2DeviceName = "Pello2";

        /// <summary>
        /// Relative to the 32-bit Program Files folder; each device's packages sit in a subfolder
        /// named after it.
        /// </summary>
        private const string PackageInstallDir = @"ValbeLia\IXTADOR Install Packages";

        private readonly string _asp2InstallFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), PackageInstallDir,
            AudioStarPro2DeviceName);

        private readonly string _tsp2InstallFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), PackageInstallDir,
            TympStarPro2DeviceName);

        private readonly string _pello2InstallFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), PackageInstallDir,
            Pello2DeviceName);

        private const string Asp2ZipfilePassword = "<ASP2-ZIP-PASSWORD>";
		private const string Tsp2ZipfilePassword = "<TSP2-ZIP-PASSWORD>";

		/// <summary>
		/// Replaced on every package scan from a worker task; when null at connect time, no package
		/// handlers are attached for that device.
		/// </summary>
		private IxtadorUpdateSettings Asp2PkgSettings { get; set; }

		private IxtadorUpdateSettings Tsp2PkgSettings { get; set; }

		private IxtadorUpdateSettings Pello2PkgSettings { get; set; }

		/// <summary>
		/// Set when the matching device connects with package settings loaded, and cleared when it
		/// is disabled; the download handlers read these fields again from a worker task.
		/// </summary>
		private IIxtadorPackageTransfer _asp2PackageTransferInterface;
		private IIxtadorPackageTransfer _tsp2PackageTransferInterface;
		private IIxtadorPackageTransfer _pello2PackageTransferInterface;

		// End Package handling

        private static IIxtadorSecureCommunication _ixtadorSecureCommunication;
        /// <summary>
        /// Created once per Start before any device can connect, and disposed in
        /// CloseCryptoProvider.
        /// </summary>
        private static RSACryptoServiceProvider _rsa;
        /// <summary>
        /// Shared by all pending reconnects; created by Disconnect and torn down by
        /// OnReconnectTimer or StopPackageTimer.
        /// </summary>
        private System.Timers.Timer _reconnectTimer;
        /// <summary>
        /// Pending reconnects keyed by instrument id; each action calls Connect for its id, and an
        /// id is queued at most once.
        /// </summary>
        private readonly Dictionary<int, Action> _reconnectActions = new Dictionary<int, Action>();
        /// <summary>
        /// The client given here is excluded from session pushes and is never unregistered when a
        /// notification to it fails.
        /// </summary>
        private static Guid _instrumentServiceGuid;
		/// <summary>
		/// Captured in SetInstrumentServiceGuid; ClientRegister and ClientUnRegister use it to
		/// announce PC-side devices.
		/// </summary>
		internal static IInstrumentPublicInterfaceCallbacks InstrumentServiceCallback;
		/// <summary>
		/// Ids from 7 up belong to PC-side integrations; IsSpiritDevice accepts only 1 to 6.
		/// </summary>
		internal const int AcuityAudId = 7;
		internal const int AcuityImpId = 8;
		internal const int AcuityPelloId = 9;
		internal const int AcuityRs8Id = 10;
		internal const int AcuityRs16Id = 11;

		/// <summary>
		/// Instrument ids of the six device sources. When 1, 2 or 3 is not enabled,
		/// GetSpiritDeviceSource falls back to 4, 5 or 6.
		/// </summary>
		private const int AudioStarProId = 1;
		private const int TympStarProId = 2;
		private const int PelloId = 3;
		private const int AudioStarPro2Id = 4;
		private const int TympStarPro2Id = 5;
		private const int Pello2Id = 6;

		/// <summary>
		/// Second constructor argument of each device source, paired with one of the ids above in
		/// InitDevices.
		/// </summary>
		private const int AudiostarJid = 0x4001;
		private const int TympstarJid = 0x4002;
		private const int PelloJid = 0x4003;
		private const int CudaJid = 0x4007;
		private const int ShelbyJid = 0x4008;
		private const int RoadRunnerJid = 0x4009;

		/// <summary>
		/// When this named mutex exists and a process named AcuityProcessName runs, device id 0 is
		/// served from the PC-side integration.
		/// </summary>
		private const string AcuityMutexName = "Global\\EB1E9E4F-FE31-4E50-B5C9-5189C05E2B62";
		private const string AcuityProcessName = "Ixtador.Acuity";

		/// <summary>
		/// Signalled only at the end of a Start in which the host opened.
		/// </summary>
		public readonly AutoResetEvent StartupComplete = new AutoResetEvent(false);

		private string ServiceUri { get; }

		/// <summary>
		/// Reset at the beginning of Start; true only once Open returned without throwing.
		/// </summary>
		public bool OpenSucceeded { get; set; }

		#region Internal Methods

		/// <summary>
		/// Each start creates a fresh ServiceHost on this singleton instance. The three contracts
		/// share one pipe binding and address, and the RSA key, devices and package scans are set
		/// up only when the host reached Opened.
		/// </summary>
		public void Start()
		{
			Log.Info("Service Start().");
			Console.WriteLine($"{nameof(DeviceService)} starting...");

			ixtadorDriverService?.StartServiceHost();

			OpenSucceeded = false;

			try
			{
				// create a new instance of the service host for this new service start
				serviceHost?.Close();

				serviceHost = new ServiceHost(this);
			}
			catch (Exception ex)
			{
				Console.WriteLine($@"Caught exception while creating {nameof(DeviceService)}: {ex}");
				return;
			}

			try
			{
				// Uses the "BindingSettings" binding configuration; an unlimited receive timeout
				// keeps idle client sessions from being dropped.
				var pipeBinding = new NetNamedPipeBinding("BindingSettings")
				{
					ReceiveTimeout = TimeSpan.MaxValue
				};
				serviceHost.AddServiceEndpoint(typeof(IDeviceService), pipeBinding, ServiceUri);
				serviceHost.AddServiceEndpoint(typeof(IIxtadorWcfDiscovery), pipeBinding, ServiceUri);
				serviceHost.AddServiceEndpoint(typeof(IRemoteAutomatedAudiometry), pipeBinding, ServiceUri);

				serviceHost.Open();
				OpenSucceeded = true;
			}
			catch (Exception ex)
			{
				Console.WriteLine($@"Caught exception while starting {nameof(DeviceService)}: {ex}");
				return;
			}
			finally
			{
				// Any failure to open aborts the host, and the catch has already returned, so
				// execution continues past this block only after a successful Open.
				if (!OpenSucceeded)
				{
					/* Close() causes the service host to transition from the Created state to the Closed state.
                     * Any attempt to use the object after Close() has been called will cause an ObjectDisposedException.
                     * The ServiceHost will reject any messages that arrive while the host is transitioning into the Closed state.
                     */
					serviceHost.Abort();
				}
			}

			// After a successful Open the state is normally Opened; otherwise the host is closed,
			// or aborted if closing throws.
			if (serviceHost.State == CommunicationState.Opened)
			{
				Console.WriteLine($@"{nameof(DeviceService)} started at CylaRo/Service");
			}
			else
			{
				Console.WriteLine($@"{nameof(DeviceService)} failed to open");
				var closeSucceeded = false;
				try
				{
					serviceHost.Close();
					closeSucceeded = true;
				}
				catch (Exception ex)
				{
					Console.WriteLine($@"{nameof(DeviceService)} failed to close: {ex}");
					return;
				}
				finally
				{
					if (!closeSucceeded)
					{
						/* Close() causes the service host to transition from the Created state to the Closed state.
                         * Any attempt to use the object after Close() has been called will cause an ObjectDisposedException.
                         * The ServiceHost will reject any messages that arrive while the host is transitioning into the Closed state.
                         */
						serviceHost.Abort();
					}
				}
			}

            if (serviceHost.State == CommunicationState.Opened)
            {
                Log.Info("Service listening on endpoint " + ServiceUri);


				// Created before InitDevices and StartDevices because NegotiateEncryptionSettings,
				// run from connection events, exports and uses this 2048-bit key. Every start
				// makes a new key.
				_rsa = new RSACryptoServiceProvider(2048);
				
				InitDevices();
				
				StartDevices();
                // Package settings load on a worker task, so a device that connects before the
                // first scan finishes gets no package handlers until it connects again.
                CheckForInstallPackages();

                StartupComplete.Set();
            }
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// The order matters. Configuration is saved first, clients hear OnServerShuttingDown while
		/// still registered, the engine releases its client before the devices stop, and crypto is
		/// disposed before the host closes. Any exception ends the sequence early.
		/// </summary>
		public void Stop()
		{
			Log.Info("Service Stop().");
			Console.WriteLine($"{nameof(DeviceService)} stopping...");

			ixtadorDriverService?.StopServiceHost();

			try
			{
				Configuration.Save();
				NotifyClientsOnClosing();
				// StopDevices calls Close on the engine again; the second Release finds no facade
				// and only resets fields.
				_automatedAudiometry?.Dispose();
				StopPackageTimer();
				StopDevices();
				CloseCryptoProvider();

				// Close the ServiceHost.
				serviceHost?.Description.Behaviors.Clear();
				// Behaviors and endpoints are cleared before Close, and the field is dropped so a
				// later Start builds a new host.
				serviceHost?.Description.Endpoints.Clear();
				serviceHost?.Close();

				serviceHost = null;
			}
			catch (CommunicationObjectAbortedException)
			{
				// This is where we end up when the process is killed in the taskbar
				return;
			}
			catch (Exception ex)
			{
				Console.WriteLine($@"Caught exception while stopping {nameof(DeviceService)}: {ex}");
				return;
			}
			finally
			{
				Console.WriteLine($@"{nameof(DeviceService)} stopped...");
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Encrypts UTF-8 text with the instrument's provider and returns Base64. Null or empty
		/// input gives null; any failure, such as no provider for the id, gives an empty string.
		/// Example: "abc" is 3 bytes, padded by the default PKCS7 padding to one 16-byte block,
		/// which gives 24 Base64 characters.
		/// </summary>
		private string AesEncrypt(int instrument, string dataToEncrypt)
		{
			Log.Debug("AesEncrypt(...).");
			string encryptedString;
			try
			{
				// Keeps a provider from being used while NegotiateEncryptionSettings replaces it
				// or CloseCryptoProvider disposes it.
				lock (LockObj)
				{
					if (string.IsNullOrEmpty(dataToEncrypt))
					{
						return null;
					}

					var byteArrayToEncrypt = ByteConverter.GetBytes(dataToEncrypt);
					// Create an encryptor to perform the stream transform.
					//the AES object stores the key and the IV for both the encryptor and decryptor
					// Create the streams used for encryption.
					byte[] encryptedBytes;
					// The CryptoStream is disposed before ToArray so that its final padded block
					// is written into the memory stream.
					using (var encryptor = DeviceAes[instrument].CreateEncryptor())
					{
						using (var msEncrypt = new MemoryStream())
						{
							using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
							{
								csEncrypt.Write(byteArrayToEncrypt, 0, byteArrayToEncrypt.Length);
							}

							encryptedBytes = msEncrypt.ToArray();
						}
					}

					// Return the encrypted bytes from the memory stream.
					encryptedString = Convert.ToBase64String(encryptedBytes);
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				encryptedString = string.Empty;
			}

			return encryptedString;
		}

		/// <summary>
		/// Reverses AesEncrypt: Base64 is turned into bytes, decrypted into a buffer as long as the
		/// ciphertext, and trailing NUL bytes are trimmed. Example: 24 Base64 characters give 16
		/// bytes; decrypting "abc" fills 3 of them, and the other 13 stay zero and are trimmed.
		/// Invalid Base64 or a missing provider gives an empty string.
		/// </summary>
		private string AesDecrypt(int instrument, string base64String)
		{
			Log.Debug("AesDecrypt(...).");
			string decryptedString;
			try
			{
				lock (LockObj)
				{
					if (string.IsNullOrEmpty(base64String))
					{
						return null;
					}

					var byteArrayToDecrypt = Convert.FromBase64String(base64String);
					// Create an decryptor to perform the stream transform.
					//the AES object stores the key and the IV for both the encryptor and decryptor
					// create a memory stream containing the encrypted bytes
					byte[] decryptedBytes;
					using (var decryptor = DeviceAes[instrument].CreateDecryptor())
					{
						using (var msDecrypt = new CryptoStream(new MemoryStream(byteArrayToDecrypt), decryptor, CryptoStreamMode.Read))
						{
							decryptedBytes = new byte[byteArrayToDecrypt.Length];

							msDecrypt.Read(decryptedBytes, 0, decryptedBytes.Length);
						}
					}

					// get the plain text from the string
					decryptedString = ByteConverter.GetString(decryptedBytes, 0, decryptedBytes.Length).TrimEnd('\0');
				}
            }
			catch (Exception ex)
			{
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				decryptedString = string.Empty;
			}

			return decryptedString;
		}

		/// <summary>
		/// Answers the device's settings request with status 0 and the serialized ASP2 settings, or
		/// null when none are loaded.
		/// </summary>
		private void OnAsp2DevicePackageSettingsRequest()
		{
			Log.Debug("OnAsp2DevicePackageSettingsRequest");
			try
			{
				_asp2PackageTransferInterface.PcPackageSettingsResponse(0, Asp2PkgSettings?.Serialize());
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// Runs on a worker so the device's event returns at once. The device is acknowledged
		/// first, then the package whose Id equals guid is written from the ASP2 folder and the
		/// result is reported through PcPackageTransferComplete. The interface field is read again
		/// because a disconnect can clear it in the meantime.
		/// </summary>
		private void OnAsp2DevicePackageDownloadRequest(string guid, string fileName)
		{
			Log.Debug($"OnAsp2DevicePackageDownloadRequest {guid} {fileName}");

			Task.Run(() =>
			{
				_asp2PackageTransferInterface?.PcPackageDownloadResponse(guid);

				if (_asp2PackageTransferInterface == null)
				{
					return;
				}

				if (Asp2PkgSettings == null || !Asp2PkgSettings.IxtadorUpdates.Any())
				{
					return;
				}

				var ixtadorPackageInstall = Asp2PkgSettings.IxtadorUpdates.FirstOrDefault(x => x.Id == guid);

				if (_asp2InstallFolder == null)
				{
					return;
				}

				try
				{
					Log.Debug("Write install package to device");
					var result = new PackageTransferHelper(_asp2PackageTransferInterface).WriteInstallPackageToDevice(ixtadorPackageInstall, _asp2InstallFolder);
					_asp2PackageTransferInterface.PcPackageTransferComplete(guid, result);
				}
				catch (Exception ex)
				{
					Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				}
			});
		}

		/// <summary>
		/// Same as the ASP2 settings handler, with the TSP2 interface and settings.
		/// </summary>
		private void OnTsp2DevicePackageSettingsRequest()
		{
			Log.Debug("OnTsp2DevicePackageSettingsRequest");
			try
			{
				_tsp2PackageTransferInterface.PcPackageSettingsResponse(0, Tsp2PkgSettings?.Serialize());
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// Same flow as the ASP2 download handler, using the TSP2 interface, settings and folder.
		/// </summary>
		private void OnTsp2DevicePackageDownloadRequest(string guid, string fileName)
		{
			Log.Debug($"OnTsp2DevicePackageDownloadRequest {guid} {fileName}");
			Task.Run(() =>
			{
				_tsp2PackageTransferInterface?.PcPackageDownloadResponse(guid);

				if (_tsp2PackageTransferInterface == null)
				{
					return;
				}

				if (Tsp2PkgSettings == null || !Tsp2PkgSettings.IxtadorUpdates.Any())
				{
					return;
				}

				var ixtadorPackageInstall = Tsp2PkgSettings.IxtadorUpdates.FirstOrDefault(x => x.Id == guid);

				if (_tsp2InstallFolder == null)
				{
					return;
				}

				try
				{
					Log.Debug("Write install package to device");
					var result = new PackageTransferHelper(_tsp2PackageTransferInterface).WriteInstallPackageToDevice(ixtadorPackageInstall, _tsp2InstallFolder);
					_tsp2PackageTransferInterface.PcPackageTransferComplete(guid, result);
				}
				catch (Exception ex)
				{
					Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				}
			});
		}

        /// <summary>
        /// Same as the ASP2 settings handler, with the Pello2 interface and settings.
        /// </summary>
        private void OnPello2DevicePackageSettingsRequest()
        {
            Log.Debug("OnPello2DevicePackageSettingsRequest");
            try
            {
                _pello2PackageTransferInterface.PcPackageSettingsResponse(0, Pello2PkgSettings?.Serialize());
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

        /// <summary>
        /// Same flow as the ASP2 download handler, using the Pello2 interface, settings and folder.
        /// </summary>
        private void OnPello2DevicePackageDownloadRequest(string guid, string fileName)
		{
			Log.Debug($"OnPello2DevicePackageDownloadRequest {guid} {fileName}");
			Task.Run(() =>
			{
				_pello2PackageTransferInterface?.PcPackageDownloadResponse(guid);

				if (_pello2PackageTransferInterface == null)
				{
					return;
				}

				if (Pello2PkgSettings == null || !Pello2PkgSettings.IxtadorUpdates.Any())
				{
					return;
				}

				var ixtadorPackageInstall = Pello2PkgSettings.IxtadorUpdates.FirstOrDefault(x => x.Id == guid);

				if (_pello2InstallFolder == null)
				{
					return;
				}

				try
				{
					Log.Debug("Write install package to device");
					var result = new PackageTransferHelper(_pello2PackageTransferInterface).WriteInstallPackageToDevice(ixtadorPackageInstall, _pello2InstallFolder);
					_pello2PackageTransferInterface.PcPackageTransferComplete(guid, result);
				}
				catch (Exception ex)
				{
					Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				}
			});
		}

		/// <summary>
		/// Loads Configuration from CommonApplicationData plus ConfigurationPath, then builds each
		/// source from a product constant and an instrument id. All sources share the configured
		/// date-update flag and PDF folder, and _deviceIds and _spiritDevices list them in the same
		/// order.
		/// </summary>
		private void InitDevices()
		{
			Configuration = Configuration.Load(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + ConfigurationPath);

			var updateDate = Configuration.AutoUpdateDateTime;
            var devicePdfSettingsFolder = Configuration.DevicePdfSettingsFolder;
			_audiostarDeviceSource = new SpiritDeviceSource(UsbVid,
                AudiostarJid,
                AudioStarProId)
            { UpdateDateTime = updateDate, DevicePdfSettingsFolder = devicePdfSettingsFolder };
            _tympstarDeviceSource = new SpiritDeviceSource(UsbVid,
                TympstarJid,
                TympStarProId)
            { UpdateDateTime = updateDate, DevicePdfSettingsFolder = devicePdfSettingsFolder };
            _pelloDeviceSource = new SpiritDeviceSource(UsbVid,
                PelloJid,
                PelloId)
            { UpdateDateTime = updateDate, DevicePdfSettingsFolder = devicePdfSettingsFolder };
            _shelbyDeviceSource = new SpiritDeviceSource(UsbVid,
                ShelbyJid,
                AudioStarPro2Id)
            { UpdateDateTime = updateDate, DevicePdfSettingsFolder = devicePdfSettingsFolder };
            _roadRunnerDeviceSource = new SpiritDeviceSource(UsbVid,
                RoadRunnerJid,
                TympStarPro2Id)
            { UpdateDateTime = updateDate, DevicePdfSettingsFolder = devicePdfSettingsFolder };
            _cudaDeviceSource = new SpiritDeviceSource(UsbVid,
                CudaJid,
                Pello2Id)
            { UpdateDateTime = updateDate, DevicePdfSettingsFolder = devicePdfSettingsFolder };
            _deviceIds = new List<int>
			{
				_audiostarDeviceSource.Instrument,
				_tympstarDeviceSource.Instrument,
				_pelloDeviceSource.Instrument,
				_shelbyDeviceSource.Instrument,
				_roadRunnerDeviceSource.Instrument,
				_cudaDeviceSource.Instrument
			};
			_spiritDevices = new List<SpiritDeviceSource>
			{
				_audiostarDeviceSource,
				_tympstarDeviceSource,
				_pelloDeviceSource,
				_shelbyDeviceSource,
				_roadRunnerDeviceSource,
				_cudaDeviceSource
			};
			// The engine subscribes to DeviceConnectionChanged of every source in its constructor,
			// so it and this service both receive each connection change.
			_automatedAudiometry = new AutomatedAudiometry.AutomatedAudiometry(_spiritDevices, this);
		}

		/// <summary>
		/// Handlers are attached before any source starts so the first connection events are seen.
		/// Each Start runs on the thread pool, and the try covers only the scheduling, so a failure
		/// inside a task is not logged here.
		/// </summary>
		private void StartDevices()
        {
            try
            {
                foreach (var spiritDevice in _spiritDevices)
                {
                    spiritDevice.DeviceConnectionChanged += OnDeviceConnectionChanged;
                    spiritDevice.WantRegisteredClients += OnDeviceWantRegisteredClients;
                    spiritDevice.PropertyChanged += OnDeviceSourcePropertyChanged;
                    spiritDevice.DeviceTransferError += OnDeviceTransferError;
                    spiritDevice.CloudPrintAction += OnCloudPrint;
                }

                #region Spirit II and III Async Operations

                Task.Run(() => _audiostarDeviceSource.Start()).ConfigureAwait(false);

                Task.Run(() => _tympstarDeviceSource.Start()).ConfigureAwait(false);

                Task.Run(() => _pelloDeviceSource.Start()).ConfigureAwait(false);

                Task.Run(() => _shelbyDeviceSource.Start()).ConfigureAwait(false);

                Task.Run(() => _roadRunnerDeviceSource.Start()).ConfigureAwait(false);

                Task.Run(() => _cudaDeviceSource.Start()).ConfigureAwait(false);

                #endregion
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

		private void StopDevices()
		{
			try
			{
				// Releases the engine's client before the sources stop.
				_automatedAudiometry.Close();

				// Handlers come off before Stop so that events raised while stopping do not reach
				// this service.
				foreach (var spiritDevice in _spiritDevices)
				{
					spiritDevice.DeviceConnectionChanged -= OnDeviceConnectionChanged;
					spiritDevice.WantRegisteredClients -= OnDeviceWantRegisteredClients;
					spiritDevice.PropertyChanged -= OnDeviceSourcePropertyChanged;
					spiritDevice.DeviceTransferError -= OnDeviceTransferError;
					spiritDevice.CloudPrintAction -= OnCloudPrint;
				}

				foreach (var spiritDeviceSource in _spiritDevices)
				{
					spiritDeviceSource.Stop();
				}

				// Only PcDeviceBase entries are disposed; the list is cleared afterwards either
				// way.
				foreach (IIxtadorPublicDeviceSource ixtadorPublicInterface in IxtadorPublicDeviceSources)
				{
					(ixtadorPublicInterface as PcDeviceBase)?.Dispose();
				}

				// dispose first
				IxtadorPublicDeviceSources.Clear();

			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// Runs under LockObj so no AES call is in progress; afterwards AesEncrypt and AesDecrypt
		/// find no provider and return empty strings.
		/// </summary>
		private void CloseCryptoProvider()
		{
			try
			{
				lock (LockObj)
				{
                    _rsa.Dispose();
                    DeviceAes.ForEach(f => f.Value.Dispose());
                    DeviceAes.Clear();
                }
            }
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		private void NotifyClientsOnClosing()
		{
			try
			{
				// A snapshot is taken because OnClosing looks each client up in the dictionary, so
				// the clear has to come after the loop.
				var clients = _clientDictionary.Values.ToList();
				foreach (var client in clients)
				{
					OnClosing(client);
				}

				_clientDictionary.Clear();
            }
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

        private void StopPackageTimer()
        {
            try
            {
                // Halts the daily scan timer before disposing it; the reconnect timer's handler is
                // detached before that timer is disposed.
                packageTimer.Change(Timeout.Infinite, Timeout.Infinite);
                packageTimer.Dispose();

                _reconnectTimer?.Stop();
                if (_reconnectTimer != null)
                    _reconnectTimer.Elapsed -= OnReconnectTimer;
                _reconnectTimer?.Dispose();
                _reconnectTimer = null;
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

        // This interface is called InitSecureCommunications and requires you to pass a Public key along with it. This key should
        // be generated on the PC using the RSA Encryption Algorithm.

        // The PC can call the secure communications state change interface to configure whether the secure communications
        // should be enabled or disabled.

        private void NegotiateEncryptionSettings(int deviceId)
        {
            try
            {
                Log.Debug("Method invoked NegotiateEncryptionSettings");

                // Keeps IsSecureCommEnabled in step with the device for the final
                // SecureCommEnabled call; the delegate is kept in _secureCommStateChangeHandler so
                // that a disable can unsubscribe it.
                void SecureCommStateChangeCallback(bool b)
                {
                    Log.Debug($"SecureCommStateChange event: new value is {b}");
                    _ixtadorSecureCommunication.IsSecureCommEnabled = b;
                }


                // Serializes negotiation with client notification in OnDeviceConnectionChanged.
                lock (Locker)
                {
                    _secureCommStateChangeHandler = SecureCommStateChangeCallback;
                    Log.Info("Subscribing to secure communications change event handler.");
                    _ixtadorSecureCommunication.SecureCommStateChange += _secureCommStateChangeHandler;


                    // Generate and exchange the RSA Keys
                    var publicKey = _rsa.ExportParameters(false);
                // ExportParameters(false) yields only the public modulus and exponent.
                _ixtadorSecureCommunication.InitSecureCommunications(publicKey.Modulus, publicKey.Exponent);

                // Test the RSA Encryption
                Log.Debug("Test the RSA encryption");
                // Three random GUIDs joined by spaces make a 110-character ASCII message (3 × 36 +
                // 2). That is under the 245-byte limit for a 2048-bit key with PKCS#1 v1.5
                // padding, which Decrypt(…, false) uses.
                var testMessage = $"{Guid.NewGuid()} {Guid.NewGuid()} {Guid.NewGuid()}";
                var encryptedRsaMessage = _ixtadorSecureCommunication.TestRsaEncryption(testMessage);
                var decryptedData = _rsa.Decrypt(encryptedRsaMessage, false);
                string decryptedMessage = ByteConverter.GetString(decryptedData);
                var testRsaSuccess = testMessage.Equals(decryptedMessage);
                Log.Debug($"RSA test success is {testRsaSuccess}");

                // Get the AES Cyper text
                var encryptedMessageKey = _ixtadorSecureCommunication.EncryptedMessageKey;
                var encryptedMessageIv = _ixtadorSecureCommunication.EncryptedMessageIV;
                var decryptedMessageKey = _rsa.Decrypt(encryptedMessageKey, false);
                var decryptedMessageIv = _rsa.Decrypt(encryptedMessageIv, false);
                // Taken inside Locker; AesDecrypt below takes LockObj again on the same thread,
                // which Monitor allows.
                lock (LockObj)
                {
                    DeviceAes[deviceId] = new AesCryptoServiceProvider
                    {
                        Key = decryptedMessageKey,
                        IV = decryptedMessageIv
                    };
                }

                // Test the AES Encryption
                Log.Debug("Test the AES encryption");
                var encryptedAesMessage = _ixtadorSecureCommunication.TestAesEncryption(testMessage);
                decryptedMessage = AesDecrypt(deviceId, encryptedAesMessage).TrimEnd('\0');
                var testAesSuccess = testMessage.Equals(decryptedMessage);
                Log.Debug($"AES test success is {testAesSuccess}");
                Log.Debug($"Secure communications enabled id {testRsaSuccess && testAesSuccess}");

                // All three conditions must hold, so a failed RSA or AES check leaves secure
                // communication off even if the device reported it on.
                _ixtadorSecureCommunication.SecureCommEnabled(testRsaSuccess && testAesSuccess && _ixtadorSecureCommunication.IsSecureCommEnabled);
                }
            }
            catch (Exception ex)
            {
                Log.Error(System.Reflection.MethodBase.GetCurrentMethod()?.Name ?? "", ex);
            }
            finally
            {
                LogManager.Flush();
            }
        }

        /// <summary>
        /// Scans once at start and then daily, with the first tick one second before the coming
        /// midnight. Started at 14:00:00, dueTime is 9 h 59 min 59 s, and the period after that is
        /// one day.
        /// </summary>
        private void CheckForInstallPackages()
        {
            try
            {
                PackageTimerElapsed("CheckForInstallPackages");

                var dueTime = DateTime.Today.AddDays(1).AddSeconds(-1) - DateTime.Now;

                var cb = new TimerCallback(PackageTimerElapsed);
                packageTimer = new Timer(cb, nameof(PackageTimerElapsed), dueTime, TimeSpan.FromDays(1));
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

        /// <summary>
        /// The state string only labels log lines: the immediate call passes
        /// "CheckForInstallPackages" and timer ticks pass nameof(PackageTimerElapsed). Loading runs
        /// on a worker, so this returns before the settings change.
        /// </summary>
        private void PackageTimerElapsed(object state)
        {
            var method = state as string ?? nameof(PackageTimerElapsed);
            try
            {
                Task.Run(() =>
                {
                    Log.Info($"{method} at {DateTime.Now.ToString(CultureInfo.InvariantCulture)}");

                    // Each load replaces the previous settings; a null result is kept and skips
                    // the log for that device.
                    Asp2PkgSettings =
                        IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(_asp2InstallFolder, Asp2ZipfilePassword);
                    if (Asp2PkgSettings != null)
                    {
                        LogInstallPackages(AudioStarPro2DeviceName, Asp2PkgSettings);
                    }

                    Tsp2PkgSettings =
                        IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(_tsp2InstallFolder, Tsp2ZipfilePassword);
                    if (Tsp2PkgSettings != null)
                    {
                        LogInstallPackages(TympStarPro2DeviceName, Tsp2PkgSettings);
                    }

                    Pello2PkgSettings =
                        IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(_pello2InstallFolder, Asp2ZipfilePassword);
                    if (Pello2PkgSettings != null)
                    {
                        LogInstallPackages(Pello2DeviceName, Pello2PkgSettings);
                    }

                    Log.Info($"{method} Task Exit");
                });
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

        /// <summary>
        /// settings must not be null; every caller checks first.
        /// </summary>
        internal static void LogInstallPackages(string device, IxtadorUpdateSettings settings)
        {
            Log.Info("---------");
            Log.Info($"The number of Install Packages found for {device} is {settings.IxtadorUpdates.Count}");
            Log.Info($"The Computer Name  is {settings.ComputerName}");
            foreach (var ixtadorPackageInstall in settings.IxtadorUpdates)
            {
                Log.Info($"\tThe ID is {ixtadorPackageInstall.Id}");
                Log.Info($"\tThe Timestamp is {ixtadorPackageInstall.TimeStamp}");
                Log.Info($"\tThe Filename is {ixtadorPackageInstall.FileName}");
                Log.Info("---------");
            }
        }

        /// <summary>
        /// Runs one interval after the latest Disconnect. With nothing queued, the timer is
        /// discarded. Otherwise only the source of the first enumerated entry is checked. If it is
        /// enabled again, the timer is discarded and every queued reconnect runs; if not, the timer
        /// restarts for another interval.
        /// </summary>
        private void OnReconnectTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (!_reconnectActions.Any())
                {
                    _reconnectTimer.Elapsed -= OnReconnectTimer;
                    _reconnectTimer.Stop();
                    _reconnectTimer.Dispose();
                    _reconnectTimer = null;
                    return;
                }

                var action = _reconnectActions.First();
                var spiritDeviceSource = _spiritDevices.Find(x => x.Instrument == action.Key);
                // Stopped during the check and restarted below only when the device is still
                // disabled.
                _reconnectTimer.Stop();
                try
                {
                    if (spiritDeviceSource.IsEnabled)
                    {
                        Log.Info($"OnReconnectTimer: Attempting to reconnect to device");
                        _reconnectTimer.Elapsed -= OnReconnectTimer;
                        _reconnectTimer.Stop();
                        _reconnectTimer.Dispose();
                        _reconnectTimer = null;
                        // Every pending reconnect runs.
                        var actions = _reconnectActions.Values.ToList();
                        // Cleared before the actions run, so an entry that a reconnect adds is
                        // kept.
                        _reconnectActions.Clear();
                        actions.ForEach(reconnect => reconnect());
                    }
                    else
                    {
                        _reconnectTimer?.Start();
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
                    Console.WriteLine(ex.InnerException);
                }
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

        /// <summary>
        /// Works in three stages. Under Locker, every registered client is told of the change, and
        /// a client whose callback throws is unregistered unless it is the instrument service. On
        /// disable, the secure channel and that instrument's package handlers are dropped. On
        /// enable, a pending reconnect is cancelled, the device clock is checked, keys are
        /// negotiated when the device offers secure communication, and package handlers are
        /// attached when settings are loaded.
        /// </summary>
        private void OnDeviceConnectionChanged(SpiritDeviceSource device)
        {
            var connectionStatus = device.IsEnabled ? "Enabled" : "Disabled";
            var message = $"OnDeviceConnectionChanged for instrument {device.Instrument.ToInstrumentString()} - {connectionStatus}";
            try
            {
                Log.Info(message);
                lock (Locker)
                {
                    try
                    {
                        if (_clientDictionary.Keys.Count == 0)
                        {
                            Log.Info("### No registered clients.");
                        }

                        // Iterates a copy of the keys because UnRegister removes entries during
                        // the loop.
                        var clients = _clientDictionary.Keys.ToList();
                        ClientInformation clientInfo = null;
                        foreach (var client in clients)
                        {
                            try
                            {
                                clientInfo = _clientDictionary.FirstOrDefault(f => f.Key == client).Value;
                                if (clientInfo == null)
                                {
                                    continue;
                                }

                                var clientCallback = _clientDictionary.FirstOrDefault(f => f.Key == clientInfo.ClientId.ToString()).Value?.ClientCallback;
                                if (device.IsEnabled)
                                {
                                    clientCallback?.OnDeviceConnectedEx(device.SerialNumber, device.Instrument);
                                }
                                else
                                {
                                    clientCallback?.OnDeviceDisconnectedEx(device.Instrument);
                                }
                            }
                            catch
                            {
                                Log.Debug("Error notifying client of connection change.");
                                if (clientInfo != null && clientInfo.ClientId != _instrumentServiceGuid)
                                {
                                    UnRegister(clientInfo.ClientId);
                                }
                            }
                        }
                    }
                    catch (EndpointNotFoundException)
                    {
                        Log.Info("### EndpointNotFoundException.");
                    }
                    catch (CommunicationObjectAbortedException)
                    {
                        Log.Info("### CommunicationObjectAbortedException.");
                    }
                    catch
                    {
                        Log.Warn("Error notifying client of connection change.");
                    }
                }

                if (!device.IsEnabled)
                {
                    // Stop receiving secure communications change notification
                    if (_ixtadorSecureCommunication != null && _secureCommStateChangeHandler != null)
                    {
                        Log.Info("Unsubscribing from secure communications change event handler.");
                        _ixtadorSecureCommunication.SecureCommStateChange -= _secureCommStateChangeHandler;
                        _secureCommStateChangeHandler = null;
                    }

                    device.IxtadorSecureCommunication = null;
                    device.AesEncrypt = null;
                    device.AesDecrypt = null;
                    // One field holds the secure-communication interface for all instruments, so
                    // disabling any instrument clears it.
                    _ixtadorSecureCommunication = null;

                    // Each id detaches both package handlers from its own interface and drops that
                    // interface.
                    switch (device.DeviceInformation.Instrument)
                    {
                        case AudioStarPro2Id:
                            if (_asp2PackageTransferInterface != null)
                            {
                                Log.Info("Unsubscribing from ASP2 package event handler.");
                                _asp2PackageTransferInterface.DevicePackageSettingsRequest -=
                                    OnAsp2DevicePackageSettingsRequest;
                                _asp2PackageTransferInterface.DevicePackageDownloadRequest -=
                                    OnAsp2DevicePackageDownloadRequest;
                                _asp2PackageTransferInterface = null;
                            }

                            break;
                        case TympStarPro2Id:
                            if (_tsp2PackageTransferInterface != null)
                            {
                                Log.Info("Unsubscribing from TSP2 package event handler.");
                                _tsp2PackageTransferInterface.DevicePackageSettingsRequest -=
                                    OnTsp2DevicePackageSettingsRequest;
                                _tsp2PackageTransferInterface.DevicePackageDownloadRequest -=
                                    OnTsp2DevicePackageDownloadRequest;
                                _tsp2PackageTransferInterface = null;
                            }

                            break;
                        case Pello2Id:
                            if (_pello2PackageTransferInterface != null)
                            {
                                Log.Info("Unsubscribing from Pello2 package event handler.");
                                _pello2PackageTransferInterface.DevicePackageSettingsRequest -=
                                    OnPello2DevicePackageSettingsRequest;
                                _pello2PackageTransferInterface.DevicePackageDownloadRequest -=
                                    OnPello2DevicePackageDownloadRequest;
                                _pello2PackageTransferInterface = null;
                            }

                            break;
                    }
                }
                else
                {
                    // A device that comes back cancels its own queued reconnect.
                    _reconnectActions.Remove(device.Instrument);

                    // Establish that a secure communications channel will be negotiated when the device connects
                    device.CheckDateTime();
                    // Taken from the device on each connection; a null result means the device
                    // offers no secure channel, and negotiation is skipped.
                    _ixtadorSecureCommunication = device.Device.GetInterface<IIxtadorSecureCommunication>();
                    device.IxtadorSecureCommunication = _ixtadorSecureCommunication;

                    if (_ixtadorSecureCommunication != null)
                    {
                        Log.Debug("Calling NegotiateEncryptionSettings");
                        // The device supports secure communications, so we exchange the keys and check for a successful AES and RSA encrypt/decrypt
                        // and activate the secure communication if successful.
                        NegotiateEncryptionSettings(device.Instrument);

                        // Only devices exposing IIxtadorSecureCommunication get the AES delegates.
                        device.AesDecrypt = AesDecrypt;
                        device.AesEncrypt = AesEncrypt;
                    }

                    // Subscribe to package events if applicable
                    switch (device.DeviceInformation.Instrument)
                    {
                        // Only the three Pro2 ids transfer packages, and only when their settings
                        // were loaded before this connection.
                        case AudioStarPro2Id:
                            if (Asp2PkgSettings != null)
                            {
                                _asp2PackageTransferInterface = device.Device.GetInterface<IIxtadorPackageTransfer>();
                                if (_asp2PackageTransferInterface != null)
                                {
                                    Log.Info("Subscribing from ASP2 package event handler.");
                                    _asp2PackageTransferInterface.DevicePackageSettingsRequest +=
                                        OnAsp2DevicePackageSettingsRequest;
                                    _asp2PackageTransferInterface.DevicePackageDownloadRequest +=
                                        OnAsp2DevicePackageDownloadRequest;
                                }
                            }

                            break;
                        case TympStarPro2Id:
                            if (Tsp2PkgSettings != null)
                            {
                                _tsp2PackageTransferInterface = device.Device.GetInterface<IIxtadorPackageTransfer>();
                                if (_tsp2PackageTransferInterface != null)
                                {
                                    Log.Info("Subscribing from TSP2 package event handler.");
                                    _tsp2PackageTransferInterface.DevicePackageSettingsRequest +=
                                        OnTsp2DevicePackageSettingsRequest;
                                    _tsp2PackageTransferInterface.DevicePackageDownloadRequest +=
                                        OnTsp2DevicePackageDownloadRequest;
                                }
                            }

                            break;
                        case Pello2Id:
                            if (Pello2PkgSettings != null)
                            {
                                _pello2PackageTransferInterface = device.Device.GetInterface<IIxtadorPackageTransfer>();
                                if (_pello2PackageTransferInterface != null)
                                {
                                    Log.Info("Subscribing from Pello2 package event handler.");
                                    _pello2PackageTransferInterface.DevicePackageSettingsRequest +=
                                        OnPello2DevicePackageSettingsRequest;
                                    _pello2PackageTransferInterface.DevicePackageDownloadRequest +=
                                        OnPello2DevicePackageDownloadRequest;
                                }
                            }

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

		/// <summary>
		/// Reacts only to MostRecentSession changes. If any client of the current session user has
		/// an open RequestData, only those clients receive the session, and their flags are
		/// cleared. Otherwise the session goes to that user's clients registered for the changed
		/// instrument itself, except the instrument service.
		/// </summary>
		private void OnDeviceSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Log.Debug($"OnDeviceSourcePropertyChanged for {sender.GetType().Name} with property {e.PropertyName}");
			var device = sender as SpiritDeviceSource;

			if (device == null)
			{
				return;
			}

			if (e.PropertyName != DeviceSource.MostRecentSessionPropertyName)
			{
				return;
			}

			try
			{
				var clientRequestingSessionData = _clientDictionary.ToList().FindAll((x) =>
					x.Value.IsRequestingData && x.Value.ClientIdentity == Program.SessionUser);
				if (clientRequestingSessionData.Any())
				{
					foreach (var client in clientRequestingSessionData)
					{
						PostDataToIDeviceClient(client.Value, device);

						client.Value.IsRequestingData = false;
					}
				}
				else
				{
					List<KeyValuePair<string, ClientInformation>> clients;
					switch (device.DeviceInformation.Instrument)
					{
						case AudioStarProId:
						case PelloId:
						case AudioStarPro2Id:
						case Pello2Id:
							// The final Contains(device.Instrument) filter decides. When source 4
							// changes, a client registered for 4 receives the session, while one
							// registered only for 1 passes the group test but is then dropped.
							clients = _clientDictionary.ToList().Where(w =>
								(w.Value.Instruments.Contains(AudioStarProId)
								 || w.Value.Instruments.Contains(AudioStarPro2Id)
								 || w.Value.Instruments.Contains(PelloId)
								 || w.Value.Instruments.Contains(Pello2Id)
								 || w.Value.Instruments.Contains(AcuityAudId)) &&
								w.Value.ClientIdentity == Program.SessionUser && w.Value.ClientId != _instrumentServiceGuid).ToList()
								.Where(w => w.Value.Instruments.Contains(device.Instrument)).ToList();

							Log.Debug($"Sending session data to {clients.Count} clients");

							clients.ForEach(f =>
							{
								PostDataToIDeviceClient(f.Value, device);
							});
							break;
						case TympStarProId:
						case TympStarPro2Id:
							clients = _clientDictionary.ToList().Where(w =>
								(w.Value.Instruments.Contains(TympStarProId)
								 || w.Value.Instruments.Contains(TympStarPro2Id)
								 || w.Value.Instruments.Contains(AcuityImpId))
                                 && w.Value.ClientIdentity == Program.SessionUser && w.Value.ClientId != _instrumentServiceGuid).ToList()
								.Where(w => w.Value.Instruments.Contains(device.Instrument)).ToList();

							Log.Debug($"Sending session data to {clients.Count} clients");

							clients.ForEach(f =>
							{
								PostDataToIDeviceClient(f.Value, device);
							});
							break;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// Sends the source's MostRecentSession as XML text together with its instrument id.
		/// Nothing is sent when there is no session or the client is no longer registered, and text
		/// that XElement.Parse rejects is logged and not sent.
		/// </summary>
		private void PostDataToIDeviceClient(ClientInformation client, IDeviceSource device)
		{
			Log.Info("PostDataToIDeviceClient to requesting client.");
            try
            {
                var newSession = device.MostRecentSession != null ? device.MostRecentSession.ToString() : string.Empty;
                if (string.IsNullOrEmpty(newSession))
                {
                    return;
                }

                // find the client callback and post the data
                try
                {
                    string guid = client.ClientId.ToString();
                    if (!_clientDictionary.Keys.Contains(guid))
                    {
                        return;
                    }

                    var clientInfo = _clientDictionary.FirstOrDefault(f => f.Key == guid).Value;
                    // The session is parsed and serialized again, so the client receives
                    // XElement's formatting rather than the source's original text.
                    var xml = string.IsNullOrEmpty(newSession) ? null : XElement.Parse(newSession);
                    clientInfo.ClientCallback?.OnNewDataEx(xml?.ToString() ?? "", device.Instrument);
                }
                catch (Exception ex)
                {
                    Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
                }
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
            }
        }

		/// <summary>
		/// Only clients still in the dictionary are told; a failed callback is logged, and the
		/// caller's loop goes on to the next client.
		/// </summary>
		private void OnClosing(ClientInformation client)
		{
			Log.Info($"{nameof(OnClosing)} to connected client {client.ClientId}.");

			string guid = client.ClientId.ToString();

			try
			{
				if (!_clientDictionary.Keys.Contains(guid))
				{
					return;
				}

				var clientCallback = _clientDictionary.FirstOrDefault(f => f.Key == guid).Value?.ClientCallback;
				clientCallback?.OnServerShuttingDown();
            }
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// Every client registered for the instrument, of any session user, is sent the device's
		/// current most recent session through PostDataToIDeviceClient.
		/// </summary>
		private void OnDeviceTransferError(object sender, SpiritInstrumentErrorTypes errorType)
		{
			var device = sender as SpiritDeviceSource;
			if (device == null)
			{
				return;
			}

			try
			{
                foreach(var client in _clientDictionary.Values.ToList().Where(client => client.Instruments.Contains(device.DeviceInformation.Instrument)))
                {
                    PostDataToIDeviceClient(client, device);
                }
            }
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}
		#endregion

		#region IDeviceService Methods

		/// <summary>
		/// Ids 1 to 6 are Spirit devices; 0, negatives and 7 upward are not.
		/// </summary>
		private static bool IsSpiritDevice(int deviceId)
		{
			return deviceId > 0 && deviceId < AcuityAudId;
		}

		private static IIxtadorPublicDeviceSource FindIxtadorPublicDeviceSource(int deviceId)
		{
			// Entries that are not PcDeviceBase never match.
			return IxtadorPublicDeviceSources.FirstOrDefault(f => (f as PcDeviceBase)?.DeviceId.Equals(deviceId) == true);
		}

		/// <summary>
		/// Returns null for non-Spirit ids, and an enabled source as it is. Otherwise 1, 2 and 3
		/// switch to the 4, 5 and 6 sources, which are returned even when they are also disabled.
		/// Example: asking for 2 while 2 is disabled gives the 5 source, whose Instrument (5)
		/// callers compare with the requested id.
		/// </summary>
		private static SpiritDeviceSource GetSpiritDeviceSource(int deviceId)
		{
			if (!IsSpiritDevice(deviceId))
			{
				return null;
			}

			var spiritDevice = _spiritDevices.Find(x => x.Instrument == deviceId);

			if (spiritDevice.IsEnabled)
			{
				return spiritDevice;
			}

			switch (deviceId)
			{
				case AudioStarProId:
					spiritDevice = _spiritDevices.Find(x => x.Instrument == AudioStarPro2Id);
					break;
				case PelloId:
					spiritDevice = _spiritDevices.Find(x => x.Instrument == Pello2Id);
					break;
				case TympStarProId:
					spiritDevice = _spiritDevices.Find(x => x.Instrument == TympStarPro2Id);
					break;
			}

			return spiritDevice;
		}

		/// <summary>
		/// The Spirit branch reports the requested id as Instrument even when the details come from
		/// a fallback source, and an exception leaves the result null. Other ids are answered by
		/// their PC-side source, or null when none is registered.
		/// </summary>
		public DeviceDetails GetDeviceDetails(int deviceId)
		{
			DeviceDetails details = null;

			if (IsSpiritDevice(deviceId))
			{
                var spiritDevice = GetSpiritDeviceSource(deviceId);
				try
				{
					details = new DeviceDetails
					{
						ClientId = Guid.Empty,
                        Version = spiritDevice.FirmwareVersion?.ToString() ?? string.Empty,
						Instrument = deviceId,
						ProductName = spiritDevice.Device?.ProductName ?? string.Empty,
						SerialNumber = spiritDevice.SerialNumber
					};
				}
				catch (Exception ex)
				{
					Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				}

                return details;
            }

            try
            {
                var device = FindIxtadorPublicDeviceSource(deviceId);

                if (device == null)
                {
                    return null;
                }

                details = device.GetDeviceDetails();
                return details;
            }
            catch (Exception ex)
            {
                Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}

			return details;
		}

		public DeviceState GetDeviceState(int deviceId)
		{
			try
			{
				// Any failure along the chain, including a missing source or interface, ends in
				// the catch and yields Detached.
				var pcControlMode = GetSpiritDeviceSource(deviceId)?.Device?.GetInterface<IPcControlMode>()
					.PcControlMode ?? PcControlMode.Detached;
				return new DeviceState
				{
					PcControlMode = (int)pcControlMode
				};
			}
			catch (Exception)
			{
			}
			return new DeviceState
			{
				PcControlMode = (int) PcControlMode.Detached
			};
		}

		/// <summary>
		/// timeout is in seconds, so 5 gives a 5000 ms interval. Each instrument is queued for
		/// reconnection once, and every call restarts the shared timer with its own timeout, so the
		/// latest interval applies to all queued devices. A timeout of zero or less makes the
		/// Interval setter throw; this is logged, and the entry stays queued.
		/// </summary>
		public void Disconnect(int timeout, int deviceId)
		{
			var instrumentString = deviceId.ToInstrumentString();
			Log.Info($"Disconnect {instrumentString}");

			var spiritDeviceSource = _spiritDevices.Find(x => x.Instrument == deviceId);

			try
			{
				if (!_reconnectActions.ContainsKey(deviceId))
				{
					// This calls Connect(int) of this class.
					_reconnectActions.Add(deviceId, () => Connect(deviceId));
				}

				spiritDeviceSource.Disconnect();

				if (_reconnectTimer == null)
				{
					_reconnectTimer = new System.Timers.Timer();
					_reconnectTimer.Elapsed += OnReconnectTimer;
					_reconnectTimer.Interval = timeout * 1000;
					_reconnectTimer.Start();
				}
				else
				{
					_reconnectTimer.Stop();
					_reconnectTimer.Interval = timeout * 1000;
					_reconnectTimer.Start();
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// Looks up the exact id, without the fallback of GetSpiritDeviceSource; failures are only
		/// logged.
		/// </summary>
		public void Connect(int deviceId)
		{
			var instrumentString = deviceId.ToInstrumentString();
			Log.Info($"Connect {instrumentString}");

			var spiritDevice = _spiritDevices.Find(x => x.Instrument == deviceId);
			try
			{
				spiritDevice.Connect();
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// PC-side ids come first, then _deviceIds, with duplicates removed. After ClientRegister
		/// for 7, the id is in both lists but appears once in the result.
		/// </summary>
		public List<int> GetKnownDevices()
		{
			try
			{
				var devices = new List<int>();
				foreach (var ixtadorPublicInterface in IxtadorPublicDeviceSources)
				{
					// handles the custom audiology
					if (ixtadorPublicInterface is PcDeviceBase pcDevice)
					{
						devices.Add(pcDevice.DeviceId);
					}
				}

				devices.AddRange(_deviceIds);

                return devices.Distinct().ToList();
			}
			catch (Exception)
			{
				return new List<int>();
			}
        }

		/// <summary>
		/// Must be called inside a WCF operation so the caller's callback channel can be captured;
		/// otherwise InstrumentServiceCallback becomes null.
		/// </summary>
		public void SetInstrumentServiceGuid(Guid instrumentServiceGuid)
		{
			_instrumentServiceGuid = instrumentServiceGuid;
			InstrumentServiceCallback = GetCallbackChannel<IInstrumentPublicInterfaceCallbacks>();
		}

		/// <summary>
		/// Outside an operation, OperationContext.Current is null, and the resulting exception
		/// gives default.
		/// </summary>
		private static T GetCallbackChannel<T>()
		{
			T channel;
			try
			{
				channel = OperationContext.Current.GetCallbackChannel<T>();
			}
			catch (Exception)
			{
				channel = default;
			}

			return channel;
		}

		/// <summary>
		/// A new client gets an entry with the current session user and callback. An existing
		/// client gets the instrument added, and its stored callback stays as it was. When a
		/// callback exists, a connected notice follows on a worker after 200 ms, if the resolved
		/// Spirit source is enabled or the id is not a Spirit id.
		/// </summary>
		public void Register(Guid clientId, int deviceId)
		{
			Log.Info($"{nameof(Register)} client {clientId} with instrument {deviceId.ToInstrumentString()}");
			try
			{
				var callback = GetCallbackChannel<IInstrumentPublicInterfaceCallbacks>();
				_clientDictionary.TryGetValue(clientId.ToString(), out var client);
				if (client == null)
				{
                    client = new ClientInformation
                    {
                        ClientId = clientId,
                        ClientIdentity = Program.SessionUser,
                        ClientCallback = callback
                    };
                    client.Instruments.Add(deviceId);
					_clientDictionary.TryAdd(clientId.ToString(), client);
				}
				else if (!client.Instruments.Contains(deviceId))
				{
					client.Instruments.Add(deviceId);
				}

				// send connected message since a new client just connected
				if (callback == null)
				{
					return;
				}

                // Non-Spirit ids get null here and take the else branch.
                var spiritDevice = GetSpiritDeviceSource(deviceId);
				if (spiritDevice != null)
				{
                    if (spiritDevice.IsEnabled)
                    {
                        Task.Run(() =>
                        {
                            Task.Delay(200).Wait();
                            callback.OnDeviceConnectedEx(GetInstrumentSerialNumber(deviceId), deviceId);
                        });
                    }
                }
				else
				{
					Task.Run(() =>
					{
                        Task.Delay(200).Wait();
						callback.OnDeviceConnectedEx(GetInstrumentSerialNumber(deviceId), deviceId);
					});
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// The callback and instruments are cleared before removal, so code still holding this
		/// ClientInformation sees no callback.
		/// </summary>
		public void UnRegister(Guid clientId)
		{
			Log.Info($"{nameof(UnRegister)} client {clientId}");
			try
			{
				var guid = clientId.ToString();
				if (!_clientDictionary.TryGetValue(guid, out var client))
				{
					return;
				}

				client.ClientCallback = null;
				client.Instruments.Clear();
				_clientDictionary.TryRemove(guid, out _);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		public void UnRegisterInstrument(Guid clientId, int deviceId)
		{
			try
			{
				Log.Info($"{nameof(UnRegisterInstrument)}:  {clientId}, {deviceId}");
				// Matches on ClientId rather than on the key; an unknown client is a no-op.
				var instruments = _clientDictionary.FirstOrDefault(x => x.Value.ClientId == clientId).Value?
					.Instruments;
				instruments?.Remove(deviceId);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Non-Spirit ids parse the version text from GetDeviceDetails; Spirit ids use the resolved
		/// source when it is enabled. Disabled devices, missing details and parse errors give an
		/// empty Version (0.0).
		/// </summary>
		public Version GetInstrumentFirmwareVersion(int deviceId)
		{
			try
			{
				Log.Info($"{nameof(GetInstrumentFirmwareVersion)} for instrument {deviceId.ToInstrumentString()}");
				if (!IsSpiritDevice(deviceId))
				{
					var info = GetDeviceDetails(deviceId);
					return info != null ? Version.Parse(info.Version) : new Version();
				}

				var device = GetSpiritDeviceSource(deviceId);
				if (device.IsEnabled)
				{
					return device.FirmwareVersion;
				}

				Log.Warn($"{nameof(GetInstrumentFirmwareVersion)}: Device not enabled: {deviceId}");
			}
			catch (Exception)
			{
			}

			return new Version();
		}

		public string GetInstrumentSerialNumber(int deviceId)
		{
			try
			{
				Log.Info($"{nameof(GetInstrumentSerialNumber)} for instrument {deviceId}");
				if (!IsSpiritDevice(deviceId))
				{
					// this block is for the custom audiology devices
					return _clientDictionary
						.Where(clientInformation => clientInformation.Value.Instruments.Contains(deviceId))
						.Select(clientInformation => clientInformation.Value)
                        .FirstOrDefault()?.NonSpiritClientInfo?.SerialNumber
						?? SpiritDeviceSource.DefaultSerialNumber;
				}
				else // this block for the AS2, TS2, pello, RR, ssi2000, and shelby devices
				{
					var device = GetSpiritDeviceSource(deviceId);
					var serialNumber = device.SerialNumber;
					if (!device.IsEnabled)
					{
						Log.Warn($"GetSerialNumber; Device not enabled: {deviceId}");
					}

                    return serialNumber;
                }
			}
			catch (Exception)
			{
			}

			return "0.0.0.0";
		}

		/// <summary>
		/// Returns the enabled Spirit sources with a known firmware version, plus every non-Spirit
		/// id in _deviceIds, connected or not. Example: source 4 enabled and ClientRegister for 7
		/// give [4, 7].
		/// </summary>
		public List<int> GetConnectedInstrumentIds()
		{
			try
			{
				Console.Write(nameof(GetConnectedInstrumentIds));
				var connectedSpirits = _spiritDevices.Where(device => device.DeviceInformation.FirmwareVersion != null && device.IsEnabled).Select(device => device.Instrument).ToList();
				var spiritDeviceIds = _spiritDevices.Where(device => IsSpiritDevice(device.Instrument)).Select(device => device.Instrument).ToList();
				var pcDeviceIds = _deviceIds.Except(spiritDeviceIds);
				connectedSpirits.AddRange(pcDeviceIds);
				return connectedSpirits.Distinct().ToList();
			}
			catch (Exception)
			{
			}

			return new List<int>();
		}

		/// <summary>
		/// Id 0 is true when the AcuityMutexName mutex exists and a process named AcuityProcessName
		/// runs. Spirit ids report whether the resolved source is enabled, and other ids count as
		/// connected when listed in _deviceIds. Exceptions give false.
		/// </summary>
		public bool IsInstrumentConnected(int deviceId)
		{
			try
			{
				if (Mutex.TryOpenExisting(AcuityMutexName, out var acuityMutex))
				{
					acuityMutex.Close();
					if (deviceId == 0 && IsProcessRunning(AcuityProcessName))
					{
						return true;
					}
				}

				if (IsSpiritDevice(deviceId))
				{
					var source = GetSpiritDeviceSource(deviceId);
					return source.IsEnabled;
				}

				return _deviceIds.Contains(deviceId);
			}
			catch (Exception)
			{
			}

			return false;
		}

		/// <summary>
		/// Takes one of three routes. Id 0 with the mutex and process present reads the AcuityAudId
		/// integration, downcasts the session and clears it when it is not empty. Other non-Spirit
		/// ids return the integration's session unchanged. Spirit ids read the resolved source,
		/// convert the data as below, and return it only when that source is enabled.
		/// </summary>
		public string GetData(int deviceId)
		{
			Log.Info($"{nameof(GetData)} for {deviceId}");
			string data = string.Empty;

			try
			{
				if (Mutex.TryOpenExisting(AcuityMutexName, out var acuityMutex))
				{
					acuityMutex.Close();
					if (deviceId == 0 && IsProcessRunning(AcuityProcessName))
					{
						var device = FindIxtadorPublicDeviceSource(AcuityAudId);
						if (device != null)
						{
							data = device.GetSession();
							data = DowncastData(data);
							if (!string.IsNullOrEmpty(data))
							{
								device.ClearSession();
							}
						}
						return data;
					}
				}
			}
			catch (Exception)
			{
			}

			if (!IsSpiritDevice(deviceId))
			{
				try
				{
					// this must be the ACUITY integration on the PC
					return FindIxtadorPublicDeviceSource(deviceId)?.GetSession() ?? string.Empty;
				}
				catch (Exception)
				{
				}
			}

			var spiritDevice = GetSpiritDeviceSource(deviceId);
			try
			{
				// When 1, 2 or 3 resolved to the 4, 5 or 6 source, a transfer is requested, and
				// SessionXml is used only if PcRequestTransfer2 returned 0. For 1→4 and 3→6, the
				// device session is then cleared. Any other case reads GetCurrentXmlSession.
				switch (spiritDevice.Instrument)
				{
					// Spirit II devices return the last transferred session immediately
					case AudioStarPro2Id when deviceId == AudioStarProId:
					case Pello2Id when deviceId == PelloId:
						data = spiritDevice.PcRequestTransfer2() != 0 ? string.Empty : spiritDevice.SessionXml;
						if (!String.IsNullOrEmpty(data))
						{
							// Clears through ClearSession(int) with the Pro2 source's own id.
							ClearSession(spiritDevice.Instrument);
						}
						break;
					case TympStarPro2Id when deviceId == TympStarProId:
						data = spiritDevice.PcRequestTransfer2() != 0 ? string.Empty : spiritDevice.SessionXml;
						break;
					default:
						data = spiritDevice.GetCurrentXmlSession();
						break;
				}

				// 1→4 and 3→6 are downcast and 2→5 is patched; a source answering its own id
				// returns what it read.
				switch (spiritDevice.Instrument)
				{
					// spirit II sessions need to be converted to Spirit I sessions
					case AudioStarPro2Id when deviceId == AudioStarProId:
					case Pello2Id when deviceId == PelloId:
						data = DowncastData(data);
						break;
					case TympStarPro2Id:
						if (deviceId == TympStarProId)
						{
							var sessionDocument = XmlHelper.CreateDocument("Session");
							sessionDocument.LoadXml(data);

							var documentElement = sessionDocument.DocumentElement;
							var dateOfBirthNode = XmlHelper.SelectSingleNode(documentElement, "DateOfBirth");
							// An empty DateOfBirth becomes 0001-01-01, the date of
							// DateTime.MinValue.
							if (dateOfBirthNode.InnerText.Trim().Equals(string.Empty))
							{
								dateOfBirthNode.InnerText = "0001-01-01";
							}

							// Remove embedded TEC data from TympStar Pro reports that is
							// identified by the "WbTympDataSet" node
							var removeNode = XmlHelper.SelectSingleNode(documentElement, "Session/TestDataSet/WbTympDataSet");
							if (removeNode != null)
							{
								removeNode.ParentNode?.RemoveChild(removeNode);
								data = documentElement.OuterXml;
							}
						}

						break;
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}

			if (spiritDevice.IsEnabled)
			{
				return data;
			}

			Log.Warn($"GetData; Device not enabled: {deviceId}");
			return string.Empty;
		}

		/// <summary>
		/// Rewrites a newer session with Spirit_I_DataWriter, keeping the creation date read from
		/// the original, and outputs it indented by four spaces without an XML declaration. Null or
		/// empty input is logged and returned unchanged.
		/// </summary>
		private static string DowncastData(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
                Log.Error("GetDataEx() xml from current session is invalid. ");
                return xml;
            }
			var createdDate = ToSpirit_I_ConverterHelper.GetSessionCreatedDateFromXmlString(xml);
			var sessionWriter =
				new Spirit_I_DataWriter(Client.Deserialize(xml), createdDate);
			var stringBuilder = new StringBuilder();
			var settings = new XmlWriterSettings
			{
				Indent = true,
				OmitXmlDeclaration = true,
				IndentChars = "    "
			};
			sessionWriter.XmlDoc.Save(XmlWriter.Create(stringBuilder, settings));
			xml = stringBuilder.ToString();
			return xml;
		}

		/// <summary>
		/// Returns -1 for an unknown client or id, and 0 when a request was started or PC-side data
		/// was scheduled. It returns 1 when the resolved device is disabled, and otherwise
		/// PcRequestTransfer's result. IsRequestingData is set first, so the next MostRecentSession
		/// change goes only to requesting clients.
		/// </summary>
		public int RequestData(Guid clientId, int deviceId)
		{
			Log.Info($"{nameof(RequestData)} for device {deviceId}.");
			int result = 0;
			try
			{
				if (!_clientDictionary.TryGetValue(clientId.ToString(), out var client))
				{
					return -1;
				}

				client.IsRequestingData = true;

				// Null only for non-Spirit ids, which go to the PC-side integration.
				var device = GetSpiritDeviceSource(deviceId);
				if (device == null)
				{
					var ixtadorInterface = FindIxtadorPublicDeviceSource(deviceId);
					if (ixtadorInterface == null)
					{
						return -1;
					}

					// The session is read now and delivered 200 ms later on a worker.
					var data = ixtadorInterface.GetSession();

					Task.Run(() =>
					{
						Task.Delay(200).Wait();
						client.ClientCallback?.OnNewDataEx(data, deviceId);
					});

					return 0;
				}

				
				try
				{
					if (!device.IsEnabled)
					{
						Log.Warn("Request Data; No Device Connected");
						return 1;
					}

                    // note the MostRecentSession property does the return data callback
                    if (device.Instrument == AudioStarProId ||
                        device.Instrument == PelloId)
                    {
                        // Only sources 1 and 3 themselves refresh. Asking for 1 while it is
                        // disabled resolves to source 4, which requests a transfer instead.
                        device.RefreshMostRecentSession();
                    }
					else
					{
						result = device.PcRequestTransfer();
					}
				}
				catch (Exception ex)
				{
					Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
                }
            }
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Non-Spirit ids clear the PC-side session, and the target switches to AcuityAudId
		/// whenever the AcuityMutexName mutex exists. Spirit ids clear the resolved source, or
		/// return 1 when it is disabled. Every other path, errors included, returns 0.
		/// </summary>
		public int ClearSession(int deviceId)
		{
			try
			{
				var device = GetSpiritDeviceSource(deviceId);

				try
				{
					if (!IsSpiritDevice(deviceId))
					{
						if (Mutex.TryOpenExisting(AcuityMutexName, out var acuityMutex))
						{
							acuityMutex.Close();
							deviceId = AcuityAudId;
						}

						FindIxtadorPublicDeviceSource(deviceId)?.ClearSession();
						return 0;
					}

					if (!device.IsEnabled)
					{
						Log.Warn("Clear Session; No Device Connected");
						return 1;
					}

					device.ClearSession();
				}
				catch (Exception ex)
				{
					Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				}

				return 0;

			}
			catch (Exception)
			{
			}

			// can not return null
			return 0;
		}

		/// <summary>
		/// The configuration flag changes for every id. Only ids below AudioStarPro2Id also update
		/// a source, through the fallback lookup, so 1 while disabled updates source 4. For 0 or
		/// below the lookup returns null, and the exception is swallowed.
		/// </summary>
		public void UpdateDateTime(int deviceId, bool value)
		{
			try
			{
				Configuration.AutoUpdateDateTime = value;

				if (!IsSpirit1Device(deviceId))
				{
					return;
				}

                var spiritDevice = GetSpiritDeviceSource(deviceId);
				spiritDevice.UpdateDateTime = value;
			}
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// Like UpdateDateTime, but only Spirit ids 1 to 6 reach a source, and a null source is
        /// skipped.
        /// </summary>
        public void UpdateDevicePdfSettingsFolder(int deviceId, string pdfSettingsFolder)
        {
            try
            {
                Configuration.DevicePdfSettingsFolder = pdfSettingsFolder;

                if (IsSpiritDevice(deviceId))
                {
                    var spiritDevice = GetSpiritDeviceSource(deviceId);
                    if (spiritDevice != null)
                    {
                        spiritDevice.DevicePdfSettingsFolder = pdfSettingsFolder;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Exact id match, with no fallback.
        /// </summary>
        internal static bool AnyRegisteredClientsForDevice(int deviceId)
		{
			return _clientDictionary.Values.ToList().Where(w => w.Instruments.Contains(deviceId)).ToList().Count > 0;
		}

		/// <summary>
		/// Reports how many registered clients the source has, counted for the resolved instrument.
		/// If none are found and the source is 4, 5 or 6, clients registered for any of 1, 2 or 3
		/// are counted instead. Example: source 5 with no clients for 5 and one client for 1
		/// reports 1.
		/// </summary>
		private static void OnDeviceWantRegisteredClients(RegisteredClientsEventArg args)
		{
			var device = GetSpiritDeviceSource(args.SpiritDeviceSource.Instrument).Instrument;
			var clientsForDevice = _clientDictionary.Values.ToList().Where(w => w.Instruments.Contains(device)).ToList();
			if (!clientsForDevice.Any())
			{
				if (args.SpiritDeviceSource.Instrument == AudioStarPro2Id ||
				    args.SpiritDeviceSource.Instrument == Pello2Id ||
				    args.SpiritDeviceSource.Instrument == TympStarPro2Id)
				{
					clientsForDevice = _clientDictionary.Values.ToList().Where(w => w.Instruments.Exists(e => e == AudioStarProId ||
						e == PelloId ||
						e == TympStarProId)).ToList();
				}
			}
			args.Count = clientsForDevice.Count;
        }

		/// <summary>
		/// Only logs the request's parameters and file paths; an empty path list ends the task at
		/// once.
		/// </summary>
		private async void OnCloudPrint(SpiritDeviceSource spiritDeviceSource, string applicationNamespace, string applicationVersion, string deviceLicenseNumber, string deviceSerialNumber, string sessionUniqueId, string xmlSchemaVersion, List<string> filePaths)
		{
            await Task.Run(() =>
            {
                try
                {
                    Log.Info($"Cloud print task started.");
                    if (filePaths.Count == 0)
                    {
                        return Task.CompletedTask;
                    }

                    Log.Info($"Log cloud print parameters");
                    Log.Info($"\tapplicationNamespace {applicationNamespace}");
                    Log.Info($"\tapplicationVersion {applicationVersion}");
                    Log.Info($"\tdeviceLicenseNumber {deviceLicenseNumber}");
                    Log.Info($"\tdeviceSerialNumber {deviceSerialNumber}");
                    Log.Info($"\tsessionUniqueId {sessionUniqueId}");
                    Log.Info($"\txmlSchemaVersion {xmlSchemaVersion}");
                    foreach (var filePath in filePaths)
                    {
                        Log.Info($"\tfilePath {filePath}");
                    }

                    Log.Info($"Cloud print task ended.");
                }
                catch (Exception ex)
                {
                    Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
                }
                return Task.CompletedTask;
            });
        }

		#region Service Contract

		/// <summary>
		/// Zips the top-level log files into fileName under an "IXTADOR Instrument Service" folder
		/// and, when asked, then appends one zip per enabled device. All errors are swallowed.
		/// </summary>
		public void SaveLogs(string fileName, bool isIncludeDeviceFilesChecked)
		{
			try
			{
				var logFiles = Directory.EnumerateFileSystemEntries(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia\\IXTADOR Instrument Service\\Logs"), "*.*",
					SearchOption.TopDirectoryOnly);
				WriteZipFile(fileName, logFiles);

				if (isIncludeDeviceFilesChecked)
				{
					FilesFromDeviceTask(fileName);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Builds the same archive at a fixed temporary path on a worker; a nested task then opens
		/// a mail dialog with the archive attached.
		/// </summary>
		public void EmailLogs(bool isIncludeDeviceFilesChecked)
		{
			try
			{
                Task.Run((() =>
                {
                    var logFiles = Directory.EnumerateFileSystemEntries(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia\\IXTADOR Instrument Service\\Logs"), "*.*",
                        SearchOption.TopDirectoryOnly);
                    WriteZipFile(@"C:\Temp\Instrument Interface Service Logs.zip", logFiles);

                    if (isIncludeDeviceFilesChecked)
                    {
                        FilesFromDeviceTask(@"C:\Temp\Instrument Interface Service Logs.zip");
                    }

                    Task.Run((() =>
                    {
                        var message = new MapiMailMessage("Instrument Interface Service Logs", string.Empty);
                        message.Recipients.Add("service@vendor.example");

                        // add the zip dump to the outgoing mail
                        message.Files.Add(@"C:\Temp\Instrument Interface Service Logs.zip");
                        message.ShowDialog();
                    }));
                }));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Notifies and disposes the two PC-side integrations, then clears the whole list,
		/// including any other entries.
		/// </summary>
		public void OnServerShuttingDown()
		{
			var acuityAud = FindIxtadorPublicDeviceSource(AcuityAudId);
			(acuityAud as PcDeviceBase)?.OnServerShuttingDown();
			(acuityAud as PcDeviceBase)?.Dispose();

			var acuityImp = FindIxtadorPublicDeviceSource(AcuityImpId);
			(acuityImp as PcDeviceBase)?.OnServerShuttingDown();
			(acuityImp as PcDeviceBase)?.Dispose();

			IxtadorPublicDeviceSources.Clear();
        }

		/// <summary>
		/// The callback channel is captured only on success (0) and must be read inside this WCF
		/// call; any exception gives -1.
		/// </summary>
		public int RequestConnect(Guid clientId)
		{
			try
			{
                var result = _automatedAudiometry.RequestConnect(clientId);
                if (result == 0) _remoteAaCallbacks = GetCallbackChannel<IRemoteAutomatedAudiometryCallbacks>();
                return result;
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return -1;
		}

		public int RequestConnectEx(Guid clientId, int device)
		{
			try
			{
                var result = _automatedAudiometry.RequestConnectEx(clientId, device);
                if (result == 0) _remoteAaCallbacks = GetCallbackChannel<IRemoteAutomatedAudiometryCallbacks>();
                return result;
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return -1;
		}

		public int RequestDisconnect(Guid clientId)
		{
			try
			{
				return _automatedAudiometry.RequestDisconnect(clientId);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return -1;
		}

		public int ExecuteCommand(string command)
		{
			try
			{
				return _automatedAudiometry.ExecuteCommand(command);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return -1;
		}

		/// <summary>
		/// The single instrument held by the engine's client, or -1 when there is no client.
		/// </summary>
		public int GetAmtasDevice()
		{
			var client = _automatedAudiometry.RegisteredClient;
			return client?.Instruments.First() ?? -1;
		}

		public Guid GetSessionId()
		{
			try
			{
				return _automatedAudiometry.GetSessionId();
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return Guid.Empty;
		}

		public string GetVersionInfo()
		{
			try
			{
				return _automatedAudiometry.GetVersionInfo();
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return string.Empty;
		}

		public string GetCommandSchema()
		{
			try
			{
				return _automatedAudiometry.GetCommandSchema();
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return string.Empty;
		}

		public string GetDataSchema()
		{
			try
			{
				return _automatedAudiometry.GetDataSchema();
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return string.Empty;
		}

		/// <summary>
		/// Not wrapped in a try, so exceptions other than XmlException reach the caller as a fault.
		/// </summary>
		public int UpdateSessionData(string data)
		{
			return _automatedAudiometry.UpdateSessionData(data);
		}

		public void ClearSession()
		{
			try
			{
				_automatedAudiometry.ClearSession();
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// This and the callbacks below relay engine events to the client captured at connect; a
		/// failing channel is logged.
		/// </summary>
		public void OnPatientResponse(Guid id, PatientResponse response)
		{
			try
			{
				_remoteAaCallbacks?.OnPatientResponse(id, response);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		public void OnCommandNotification(int id, int status)
		{
			try
			{
				_remoteAaCallbacks?.OnCommandNotification(id, status);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		public void OnCommandNotificationDataReturn(int id, int status, string data)
		{
			try
			{
				_remoteAaCallbacks?.OnCommandNotificationDataReturn(id, status, data);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		public void OnDeviceConnected(IxtadorInstruments instrument, string serial, ConnectionError connectionStatus)
		{
			try
			{
				_remoteAaCallbacks?.OnDeviceConnected(instrument, serial, connectionStatus);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		public void OnDeviceConnectedEx(int instrument, string serial, ConnectionError connectionStatus)
		{
			try
			{
				_remoteAaCallbacks?.OnDeviceConnectedEx(instrument, serial, connectionStatus);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		public void OnDeviceDisconnected(Guid id, int device)
		{
			try
			{
				_remoteAaCallbacks?.OnDeviceDisconnected(id, device);
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			// Dropped after the notice, so later engine events go nowhere until a client connects
			// again.
			_remoteAaCallbacks = null;
		}

		/// <summary>
		/// Any process with that name counts.
		/// </summary>
		private static bool IsProcessRunning(string processName)
		{
			var processes = Process.GetProcessesByName(processName);
			return processes.Any();
		}

		#endregion

		/// <summary>
		/// True for every id below 4, including 0 and negatives.
		/// </summary>
		private static bool IsSpirit1Device(int instrument)
		{
			return instrument < AudioStarPro2Id;
		}

		/// <summary>
		/// Kept so that OnDeviceConnectionChanged can remove the same delegate it added.
		/// </summary>
		private Action<bool> _secureCommStateChangeHandler;

		/// <summary>
		/// Converts text to bytes for both the RSA test and AES.
		/// </summary>
		private static readonly Encoding ByteConverter = Encoding.UTF8;
		private static readonly object LockObj = new object();

		/// <summary>
		/// For every known id with an enabled source of exactly that id, puts the device under PC
		/// control and gathers file names: fixed folders for ids below 4, the device's diagnostics
		/// list otherwise. It then reads the files and adds them to the zip as one nested archive.
		/// The zip must already exist, which is why WriteZipFile runs first.
		/// </summary>
		private void FilesFromDeviceTask(string zipFileName)
		{
			var deviceIds = GetKnownDevices();
			foreach (var device in deviceIds)
			{
				var exportFiles = new List<string>();
				IPcControlMode pc = null;
				try
				{
					var spiritDeviceSource = _spiritDevices.Find(x => x.Instrument == device);
					if (spiritDeviceSource == null || !spiritDeviceSource.IsEnabled)
					{
						continue;
					}

					var de = spiritDeviceSource.DeviceDiagnosticExports;
					var fh = spiritDeviceSource.DeviceFileHandler;

					pc = spiritDeviceSource.Device.GetInterface<IPcControlMode>();
					pc.PcControlMode = PcControlMode.Attached;

					exportFiles.AddRange(IsSpirit1Device(device)
						? GetSpirit1FileNames(fh)
						: GetExportFileNames(de, fh));

					var deviceFiles = GetDeviceFiles(fh, exportFiles);
					AddToZipFile(deviceFiles, spiritDeviceSource, zipFileName);
				}
				catch (Exception ex)
				{
					Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
				}
				finally
				{
					// Detached again even when reading the device's files failed.
					if (pc != null)
					{
						pc.PcControlMode = PcControlMode.Detached;
					}
				}
			}
		}

		/// <summary>
		/// Collects the user and calibration folders, the log folder and the session list, skipping
		/// SessionPrivateData.xml. If a step throws, the names gathered so far are returned, or
		/// null if the first listing failed.
		/// </summary>
		private IEnumerable<string> GetSpirit1FileNames(IFileHandler fh)
		{
			Log.Info("GetSpirit1FileNames");
			List<string> exportFileNames = null;
			try
			{
				// get user folder
				var userFolder = fh.GetFolderPath(DirectoryLocation.User);
				exportFileNames = fh.GetFileNames(userFolder).Select(fileName => Path.Combine(userFolder, fileName))
					.ToList();

				// get calibration info  
				var calibrationFolder = fh.GetFolderPath(DirectoryLocation.Calibration);
				var calibrationFiles = fh.GetFileNames(calibrationFolder);
				exportFileNames.AddRange(calibrationFiles
					.Select(fileName => Path.Combine(calibrationFolder, fileName)).ToList());

				// get log info
				var logFiles = fh.GetFileNames("\\Storage Card\\log");
				exportFileNames.AddRange(logFiles.Select(fileName => Path.Combine("\\Storage Card\\log", fileName))
					.ToList());

				// get Session list info
				var listOfExcludedFiles = new List<string> {"SessionPrivateData.xml"};
				var sessionListFiles = fh.GetFileNames("\\Storage Card\\SessionList");
				IEnumerable<string> filteredList = sessionListFiles;
				if (sessionListFiles.Contains(listOfExcludedFiles[0]))
				{
					// Except is applied only when the excluded name is present, since it also
					// drops duplicate names.
					filteredList = sessionListFiles.Except(listOfExcludedFiles);
				}

				exportFileNames.AddRange(
					filteredList.Select(fileName => Path.Combine("\\Storage Card\\SessionList", fileName)).ToList());
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}

			return exportFileNames;
		}

		/// <summary>
		/// The device reports export directories, which are expanded into file paths, and single
		/// files, which are added as given.
		/// </summary>
		private IEnumerable<string> GetExportFileNames(IDeviceDiagnosticExports de, IFileHandler fh)
		{
			Log.Info("GetExportFileNames");
			var currentFiles = new List<string>();

			try
			{
				DeviceDiagnosticsResponse info;
				DeviceDiagnosticsResponse.Deserialize(de.GetDeviceDiagnostics(), out info);

				foreach (var item in info.DiagnosticExports)
				{
					foreach (var directory in item.ExportDirectories)
					{
						currentFiles.AddRange(GetFileNames(fh, directory));
						Log.Info("ExportDirectories added : " + directory);
					}

					foreach (var file in item.ExportFiles)
					{
						currentFiles.Add(file);
						Log.Info("ExportFiles added : " + file);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}

			return currentFiles;
		}

		/// <summary>
		/// Joins with a backslash: "\log" and "a.txt" give "\log\a.txt". A null path or a failed
		/// listing gives null.
		/// </summary>
		private IEnumerable<string> GetFileNames(IFileHandler fh, string path)
		{
			if (path == null) return null;
			var filenames = new List<string>();
			try
			{
				Log.Info("GetFileNames");
				var files = fh.GetFileNames(path);
				foreach (var file in files)
				{
					filenames.Add(path + "\\" + file);
				}

				return filenames;
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}

			return null;
		}

		/// <summary>
		/// A file that cannot be read, or a name already added, is skipped with a warning.
		/// </summary>
		private static Dictionary<string, byte[]> GetDeviceFiles(IFileHandler fh, IEnumerable<string> filesToGet)
		{
			Log.Info("GetDeviceFiles()");
			var deviceFiles = new Dictionary<string, byte[]>();
			foreach (var file in filesToGet)
			{
				try
				{
					deviceFiles.Add(file, fh.GetFile(file));
				}
				catch (Exception ex)
				{
					Log.Warn($"Unable to retrieve file from device {file}. " +
					         $"Error message: {ex.Message}" +
					         $"\\r\\n{ex}");
				}
			}

			return deviceFiles;
		}

		/// <summary>
		/// Builds the device's files into an in-memory zip, then adds that zip to the existing
		/// archive as "&lt;ProductName&gt;.zip".
		/// </summary>
		private void AddToZipFile(Dictionary<string, byte[]> deviceFiles,
            SpiritDeviceSource spiritDevice, string zipFileName)
		{
			var memoryStream = new MemoryStream();
			try
			{
				// create and add device's zip file to memorystream
				using (var zip = new ZipFile())
				{
					//write out each of the selected filenames to the zipfile
					foreach (var file in deviceFiles)
					{
						zip.AddEntry(file.Key, file.Value);
					}

					zip.Save(memoryStream);
				}

				// Create a filename for the zipped directory from the product name of the device
				var deviceDirectoryZipFilename = spiritDevice.Device.ProductName + ".zip";

				//Now add the zip file's MemoryStream (the zipped data) to the already existing zip file that was passed in
				memoryStream.Position = 0;
				// The stream was rewound so the entry reads from the start, and it stays open
				// until the outer Save has read it.
				using (var serviceZip = ZipFile.Read(zipFileName))
				{
					serviceZip.AddEntry(deviceDirectoryZipFilename, memoryStream);
					serviceZip.Save();
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			// Disposed only after the outer archive was saved.
			memoryStream.Dispose();
		}

		/// <summary>
		/// Creates or overwrites zipFileName, with each log file in the "IXTADOR Instrument
		/// Service" folder of the archive.
		/// </summary>
		private void WriteZipFile(string zipFileName, IEnumerable<string> logFiles)
		{
			try
			{
				using (var zip = new ZipFile())
				{
					foreach (var logFile in logFiles)
					{
						zip.AddFile(logFile, "IXTADOR Instrument Service");
					}

					zip.Save(zipFileName);
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
		}

		/// <summary>
		/// Creates a PC-side integration for AcuityAudId or AcuityImpId, starts its service host
		/// and adds its id to _deviceIds. A ClientInformation with NonSpiritClientInfo is added
		/// unless the client id already exists, in which case the old entry stays. Register then
		/// adds the instrument, and the instrument service is told the device connected. Any
		/// exception is swallowed.
		/// </summary>
		public void ClientRegister(Guid clientId, int deviceId, string serialNumber, string deviceDescription, Version deviceVersion, int deviceType, Guid instanceId)
		{
			try
			{
                PcDeviceBase device = null;

                switch (deviceId) 
                {
                    case AcuityAudId:
                        device = new AcuityAud(clientId, deviceId, serialNumber, deviceDescription, deviceVersion, deviceType, instanceId);
                        IxtadorPublicDeviceSources.Add(device);
                        break;
                    case AcuityImpId:
                        device = new AcuityImp(clientId, deviceId, serialNumber, deviceDescription, deviceVersion, deviceType, instanceId);
                        IxtadorPublicDeviceSources.Add(device);
                        break;
                }

                device.StartServiceHost();

                _deviceIds.Add(deviceId);
				
                var info = new ClientInformation
				{
					ClientId = clientId,
					ClientIdentity = Program.SessionUser,
					NonSpiritClientInfo = new NonSpiritClientInfo
					{
						ClientId = clientId,
						DeviceId = deviceId,
						DeviceDescription = deviceDescription,
						SerialNumber = serialNumber,
						DeviceVersion = deviceVersion,
						DeviceType = deviceType
					}
				};

				_clientDictionary.TryAdd(clientId.ToString(), info);
				Register(clientId, deviceId);
				InstrumentServiceCallback?.OnDeviceConnectedEx(serialNumber, deviceId);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Drops this client's other instrument ids from _deviceIds, one occurrence each, announces
		/// the disconnect and unregisters the client. deviceId leaves _deviceIds only when no
		/// remaining client uses it. Its PC-side source is then stopped, disposed and removed from
		/// the list.
		/// </summary>
		public void ClientUnRegister(Guid clientId, int deviceId)
		{
			try
			{
				if (!_clientDictionary.TryGetValue(clientId.ToString(),
					out var client))
				{
					return;
				}

				// remove all device Ids, just like RAA service; deviceId itself is left to the check below
				client.Instruments.ForEach(d =>
				{
					if (d != deviceId) _deviceIds.Remove(d);
				});

				// let listeners know it has been disconnected
				InstrumentServiceCallback?.OnDeviceDisconnectedEx(deviceId);

				UnRegister(clientId);

				// Keep the device source if there are any other client types registered
                if (!_clientDictionary.Values.ToList().Any(a => a.Instruments.Contains(deviceId)))
				{
                    _deviceIds.Remove(deviceId);
                }
				var ixtadorPublicDeviceSource = FindIxtadorPublicDeviceSource(deviceId);
                var index = IxtadorPublicDeviceSources.IndexOf(ixtadorPublicDeviceSource);
                (ixtadorPublicDeviceSource as PcDeviceBase)?.StopServiceHost();
                (ixtadorPublicDeviceSource as PcDeviceBase)?.Dispose();

				if (index == -1)
                {
					return;
                }

				// invalidate this object after calling this
				IxtadorPublicDeviceSources.RemoveAt(index);
			}
			catch (Exception)
			{
			}
		}
        #region Instance Fields

        /// <summary>
        /// Appended to the CommonApplicationData folder in InitDevices.
        /// </summary>
        private const string ConfigurationPath = "\\ValbeLia\\IXTADOR Instrument Service\\Configuration.xml";
        /// <summary>
        /// Loaded in InitDevices and saved in Stop; UpdateDateTime and
        /// UpdateDevicePdfSettingsFolder change it.
        /// </summary>
        internal static Configuration Configuration;

        #endregion
    }
}
