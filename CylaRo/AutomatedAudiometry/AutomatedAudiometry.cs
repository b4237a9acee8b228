/*
 * Lets at most one remote client hold one enabled audiometer at a time, and turns that client's
 * XML commands into calls on the instrument. Connect picks a device, records the client and calls
 * NewSession, which builds a RemoteAudiometryFacade over its own EventAggregator and hands it this
 * instance as its IDeviceManager. Results published as CommandResultEvent come back through
 * OnCommandResult to the callbacks. The registered client, audiometer, facade, session id and
 * session data share one lock, and Release resets them together when the client disconnects, its
 * instrument is disabled or Close runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using CommonInterfaceDefs.SpiritII;
using IXTADOR.RemoteAudFramework;
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;
using IXTADOR.RemoteAudFramework.RemoteCommands;
using NLog;
using Prism.Events;
using SyveVan;
using ValbeLia.PublicInterface;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using AudiometerVersion = ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry.Version;

namespace CylaRo.AutomatedAudiometry
{
	/// <summary>
	/// Lends one enabled audiometer to one client at a time, and runs the client's commands on it
	/// through a RemoteAudiometryFacade. Results and patient responses go to the callbacks.
	/// </summary>
	public class AutomatedAudiometry : IDeviceManager, IDisposable
	{
		#region Fields
		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Status codes returned by the connect, disconnect and session-data methods;
		/// ExecuteCommand returns a command id instead.
		/// </summary>
		public const int NoError = 0;
		public const int Busy = 1;
		public const int NoAudiometer = 2;
		public const int NotConnected = 3;
		public const int InvalidData = 4;

		// AudioStarPro and AudioStarPro2
		private static readonly int[] AudiometerIds = { (int)IxtadorInstrumentConstants.Id.AudioStarPro, (int)IxtadorInstrumentConstants.Id.AudioStarPro2 };

		private const string SchemaFolder = "AutomatedAudiometry";
		private const string CommandSchemaFile = "AutomatedAudiometryCommands.xsd";
		private const string DataSchemaFile = "AutomatedAudiometryData.xsd";

		private readonly List<SpiritDeviceSource> _devices;
		private readonly IRemoteAutomatedAudiometryCallbacks _callbacks;
		private readonly object _locker = new object();
		/// <summary>
		/// Set by Connect and NewSession and cleared by Release, all under _locker, so both are
		/// non-null exactly while RegisteredClient is set.
		/// </summary>
		private IRemoteAudiometryFacade _facade;
		private IRemoteAudiometer _audiometer;
		private Guid _sessionId;
		private XDocument _sessionData;
		#endregion

		public AutomatedAudiometry(List<SpiritDeviceSource> devices, IRemoteAutomatedAudiometryCallbacks callbacks)
		{
			_devices = devices;
			_callbacks = callbacks;
			_devices.ForEach(d => d.DeviceConnectionChanged += OnDeviceConnectionChanged);
		}

		internal ClientInformation RegisteredClient { get; private set; }

		private static string SchemaPath(string file) =>
			Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SchemaFolder, file);

		/// <summary>
		/// A device qualifies only when it is enabled and its instrument id is in AudiometerIds.
		/// </summary>
		private static bool IsAudiometer(SpiritDeviceSource device) => device.IsEnabled && AudiometerIds.Contains(device.Instrument);

		public int RequestConnect(Guid clientId)
		{
			return Connect(clientId, _devices.FirstOrDefault(IsAudiometer));
		}

		/// <summary>
		/// The requested id must also pass IsAudiometer, so an id outside AudiometerIds, or a
		/// disabled one, gives NoAudiometer unless another client already holds the engine.
		/// </summary>
		public int RequestConnectEx(Guid clientId, int device)
		{
			return Connect(clientId, _devices.FirstOrDefault(d => d.Instrument == device && IsAudiometer(d)));
		}

		private int Connect(Guid clientId, SpiritDeviceSource device)
		{
			lock (_locker)
			{
				// The busy check comes first, so while any registration exists every caller is
				// refused, even the holder itself and even when no device would match.
				if (RegisteredClient != null)
				{
					Log.Info($"RequestConnect: client {clientId} refused, engine is held by {RegisteredClient.ClientId}");
					return Busy;
				}

				// device is null when no source matched; the null-conditional turns that, or a
				// source whose GetInterface returns null, into NoAudiometer.
				var audiometer = device?.Device.GetInterface<IRemoteAudiometer>();
				if (audiometer == null)
				{
					Log.Info($"RequestConnect: no audiometer for client {clientId}");
					return NoAudiometer;
				}

				_audiometer = audiometer;
				RegisteredClient = new ClientInformation { ClientId = clientId, Instruments = new List<int> { device.Instrument } };
				NewSession();
				Log.Info($"RequestConnect: client {clientId} holds instrument {device.Instrument}, session {_sessionId}");
				return NoError;
			}
		}

		/// <summary>
		/// Starts a new session id with no data and a new, empty command queue.
		/// </summary>
		private void NewSession()
		{
			_facade?.Stop();
			var eventAggregator = new EventAggregator();
			eventAggregator.GetEvent<CommandResultEvent>().Subscribe(OnCommandResult);
			// The facade receives this instance as its device manager; IDeviceManager.RunCommand
			// below is the method that acts on the audiometer.
			_facade = new RemoteAudiometryFacade(SchemaPath(CommandSchemaFile), eventAggregator, this);
			_sessionId = Guid.NewGuid();
			_sessionData = null;
		}

		public int RequestDisconnect(Guid clientId)
		{
			lock (_locker)
			{
				// Only the registered client's own id releases the engine; a wrong id or no client
				// gives NotConnected and changes nothing.
				if (RegisteredClient == null || RegisteredClient.ClientId != clientId)
				{
					return NotConnected;
				}

				Release();
				return NoError;
			}
		}

		/// <summary>
		/// An audiometer that goes away ends its client's session.
		/// </summary>
		private void OnDeviceConnectionChanged(SpiritDeviceSource device)
		{
			Guid sessionId;
			lock (_locker)
			{
				// Ignores enable events, events with no registered client, and instruments other
				// than the one the client holds.
				if (device.IsEnabled || RegisteredClient == null || !RegisteredClient.Instruments.Contains(device.Instrument))
				{
					return;
				}

				// Copied before Release resets it to Guid.Empty, so the callback reports the
				// session that ended; the callback itself runs outside the lock.
				sessionId = _sessionId;
				Release();
			}
			Log.Info($"Instrument {device.Instrument} went away, session {sessionId} ends");
			_callbacks.OnDeviceDisconnected(sessionId, device.Instrument);
		}

		/// <summary>
		/// Callers hold _locker. A null facade is skipped, so a second call only clears the fields
		/// again.
		/// </summary>
		private void Release()
		{
			_facade?.Stop();
			_facade = null;
			_audiometer = null;
			RegisteredClient = null;
			_sessionId = Guid.Empty;
			_sessionData = null;
		}

		/// <summary>
		/// Returns the command's id, or -1 when no client is connected or the command is not valid.
		/// </summary>
		public int ExecuteCommand(string command)
		{
			try
			{
				lock (_locker)
				{
					// Without a client the facade is null and -1 is returned; XML that fails to
					// parse throws, is logged below and also gives -1.
					return _facade?.QueueCommand(XDocument.Parse(command)) ?? -1;
				}
			}
			catch (Exception ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return -1;
		}

		/// <summary>
		/// Only PresentTone and GetStatus roots are handled; any other root, or a document with no
		/// root, throws NotSupportedException.
		/// </summary>
		string IDeviceManager.RunCommand(XDocument command)
		{
			var root = command.Root;
			switch (root?.Name.LocalName)
			{
				case "PresentTone":
					// Example: <PresentTone Ear="Left" Frequency="1000" Level="40"/> calls
					// PresentTone("Left", 1000, 40); a missing Frequency or Level makes the int
					// conversion throw. When the call returns true, Heard is reported for the
					// current session, and the command returns no data.
					if (_audiometer.PresentTone((string)root.Attribute("Ear"), (int)root.Attribute("Frequency"), (int)root.Attribute("Level")))
					{
						_callbacks.OnPatientResponse(_sessionId, PatientResponse.Heard);
					}
					return null;
				case "GetStatus":
					return _audiometer.GetStatus();
				default:
					throw new NotSupportedException(root?.Name.LocalName);
			}
		}

		private void OnCommandResult(CommandResult result)
		{
			if (result.Data == null)
			{
				_callbacks.OnCommandNotification(result.Id, result.Status);
			}
			else
			{
				_callbacks.OnCommandNotificationDataReturn(result.Id, result.Status, result.Data);
			}
		}

		public Guid GetSessionId()
		{
			return _sessionId;
		}

		public string GetVersionInfo()
		{
			lock (_locker)
			{
				// The RegisteredClient test inside the predicate makes every device fail to match
				// when no client is registered, which leads to the empty string below.
				var device = _devices.FirstOrDefault(d => RegisteredClient != null && d.Instrument == RegisteredClient.Instruments.First());
				if (device == null || _audiometer == null)
				{
					return string.Empty;
				}

				IVersion version = new AudiometerVersion
				{
					Model = device.Device.ProductName,
					SerialNumber = device.SerialNumber,
					CalDate = _audiometer.CalibrationDate
				};
				version.Version = device.FirmwareVersion?.ToString();
				return version.ToString();
			}
		}

		public string GetCommandSchema()
		{
			return File.ReadAllText(SchemaPath(CommandSchemaFile));
		}

		public string GetDataSchema()
		{
			return File.ReadAllText(SchemaPath(DataSchemaFile));
		}

		/// <summary>
		/// Keeps the data as the session's data when it follows the data schema.
		/// </summary>
		public int UpdateSessionData(string data)
		{
			try
			{
				// Parsing and validation happen before the lock and before the client check, so
				// invalid data returns InvalidData even when no client is connected.
				var document = XDocument.Parse(data);
				var schemas = new XmlSchemaSet();
				schemas.Add(null, SchemaPath(DataSchemaFile));
				var valid = true;
				// Schema errors are reported through this handler instead of being thrown, so the
				// flag records whether any error occurred.
				document.Validate(schemas, (sender, e) => valid = false);
				if (!valid)
				{
					return InvalidData;
				}

				lock (_locker)
				{
					if (RegisteredClient == null)
					{
						return NotConnected;
					}

					// Replaces any earlier data; NewSession and Release reset it to null.
					_sessionData = document;
					return NoError;
				}
			}
			catch (XmlException ex)
			{
				Log.Debug($"{GetType().Name}: {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", ex);
			}
			return InvalidData;
		}

		public void ClearSession()
		{
			lock (_locker)
			{
				if (RegisteredClient != null)
				{
					NewSession();
				}
			}
		}

		/// <summary>
		/// Releases whichever client holds the engine, with no id check.
		/// </summary>
		public void Close()
		{
			lock (_locker)
			{
				Release();
			}
		}

		public void Dispose()
		{
			Close();
		}
	}
}
