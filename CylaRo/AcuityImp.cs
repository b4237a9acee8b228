using System;
using System.ServiceModel;

using NLog;

using CylaRo.Properties;

using SyveVan;


namespace CylaRo
	{
	/// <summary>
	/// This device instantiates IXTADOR's device driver service
	/// </summary>
	public class AcuityImp : PcDeviceBase, IAcuityImpCallbacks
		{
		static readonly Logger Log = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// AcuityImp constructor
		/// </summary>
		public AcuityImp(Guid clientId, int deviceId, string serialNumber, string deviceDescription, Version deviceVersion, int deviceType, Guid instanceId)
			: base(clientId, deviceId, serialNumber, deviceDescription, deviceVersion, deviceType, instanceId)
			{
			// The service host listens here, while GetSession and ClearSession call out to the
			// separate endpointAddress below.
			ServiceUri = "net.pipe://localhost/CylaRo/AcuityImpService";
			}

		/// <summary>
		/// The ServiceUri property
		/// </summary>
		protected override string ServiceUri { get; }

		/// <summary>
		/// Start the AcuityImp service host
		/// </summary>
		public override void StartServiceHost()
			{
			Log.Info("AcuityImp: StartServiceHost entry.");
			bool fServiceHostOpened = false;

			// Any previous host is closed first, so calling StartServiceHost twice replaces the
			// host instead of leaving two.
			try
				{
				ServiceHost?.Close();

				// create the service host at run-time
				ServiceHost = new ServiceHost(this);
				}
			catch (Exception ex)
				{
				Log.Error("Caught exception while creating AcuityImp service host", ex);
				Console.WriteLine($"Caught exception while creating {nameof(AcuityImp)}: {ex}");
				return;
				}

			// If adding endpoints or opening fails, the finally block aborts the half-built host;
			// the catch returns before the state check below.
			try
				{
				// create the binding 
				var binding = new NetNamedPipeBinding("BindingSettings");

				// All three contracts share one address and one binding; each must be implemented
				// by this class, since the host is built around this instance.
				ServiceHost.AddServiceEndpoint(typeof(IIxtadorPcRemotePrint), binding, ServiceUri);
				ServiceHost.AddServiceEndpoint(typeof(IIxtadorPcDataTransfer), binding, ServiceUri);
				ServiceHost.AddServiceEndpoint(typeof(IIxtadorRemoteOperations), binding, ServiceUri);

				ServiceHost.Open();                 // open the service host

				fServiceHostOpened = true;
				}
			catch (Exception ex)
				{
				Log.Error("Caught exception while starting AcuityImp service host", ex);
				Console.WriteLine($"Caught exception while starting {nameof(AcuityImp)}: {ex}");
				return;
				}
			finally
				{
				if (!fServiceHostOpened)
					ServiceHost.Abort();
				}

			// check to see if device host is opened
			if (ServiceHost.State == CommunicationState.Opened)
				{
				Log.Info("AcuityImp started at " + ServiceUri);
				Console.WriteLine("AcuityImp started at " + ServiceUri);
				}
			else
				{
				Log.Info("AcuityImp failed to open");
				Console.WriteLine("AcuityImp failed to open");

				// abort service host
				bool fServiceHostClosed = false;
				// Reached only when Open returned without throwing but the host is not Opened;
				// Close is tried first and Abort is the fallback if Close throws.
				try
					{
					ServiceHost.Close();
					fServiceHostClosed = true;
					}
				catch (Exception ex)
					{
					Log.Error("AcuityImp failed to close: ", ex);
					Console.WriteLine($@"AcuityImp failed to close: {ex}");
					}
				finally
					{
					if (!fServiceHostClosed)
						ServiceHost.Abort();
					}
				}
			}

		/// <summary>
		/// Stop the AcuityImp service host
		/// </summary>
		public override void StopServiceHost()
			{
			Log.Info("AcuityImp: StopServiceHost entry.");
			Console.WriteLine("AcuityImp stopping...");
			try
				{
				// Endpoints are cleared before Close, and the host is set to null so a later
				// StartServiceHost builds a fresh one.
				ServiceHost?.Description.Endpoints.Clear();
				ServiceHost?.Close();
				ServiceHost = null;
				}
			catch (CommunicationObjectAbortedException)
				{
				// This can happen as a result of calling for shutdown while
				// something is transferring configuration information.
				}
			catch (Exception ex)
				{
				Log.Error($"Caught exception while stopping {nameof(AcuityImp)}: {ex}");
				Console.WriteLine($"Caught exception while stopping {nameof(AcuityImp)}: {ex}");
				}
			finally
				{
				Log.Info("AcuityImp stopped...");
				Console.WriteLine("AcuityImp stopped...");
				}
			}

		/// <summary>
		/// Returns an empty string on any failure, because every exception is caught and only
		/// written to the console.
		/// </summary>
		public override string GetSession()
			{
			Log.Info("AcuityImp: GetSession entry.");
			var result = string.Empty;
			// A new factory is built on each call, so overlapping calls to GetSession and
			// ClearSession each close their own.
			DuplexChannelFactory<IAcuityImpInterface> factory = null;

			try
				{
				factory = new DuplexChannelFactory<IAcuityImpInterface>(new InstanceContext(this), binding, endpointAddress);

				factory.Open();

				// create a channel
				var channel = factory.CreateChannel();

				Console.WriteLine("Calling the 'GetSession' method on the 'IAcuityAudInterface' interface");

				// call the service methods
				Console.WriteLine();
				result = channel.GetSession();
				((ICommunicationObject)channel).Close();

				Console.WriteLine(result ?? "");
				}
			catch (FaultException<IxtadorServiceFault> e)
				{
				Console.WriteLine(e.Detail.Message);
				}
			catch (EndpointNotFoundException e)
				{
				Console.WriteLine(e);
				}
			catch (CommunicationObjectFaultedException e)
				{
				Console.WriteLine(e);
				}
			catch (Exception e)
				{
				Console.WriteLine(e);
				}
			finally
				{
				// Runs even when Open or the call failed.
				factory?.Close();
				}
			return result;
			}

		/// <summary>
		/// Callback member of IAcuityImpCallbacks; the duplex InstanceContext above passes this
		/// object to receive callbacks.
		/// </summary>
		public void NoOp() { }

		/// <summary>
		/// Same call pattern as GetSession; failures are only written to the console and the
		/// closing message prints either way.
		/// </summary>
		public override void ClearSession()
			{
			Log.Info("AcuityImp: ClearSession entry.");

			DuplexChannelFactory<IAcuityImpInterface> factory = null;
			try
				{
				factory = new DuplexChannelFactory<IAcuityImpInterface>(new InstanceContext(this), binding, endpointAddress);

				factory.Open();

				// create a channel
				var channel = factory.CreateChannel();

				Console.WriteLine("Calling the 'ClearSession' method on the 'IAcuityImpInterface' interface");

				// call the service methods
				Console.WriteLine();
				channel.ClearSession();
				((ICommunicationObject)channel).Close();
				}
			catch (FaultException<IxtadorServiceFault> e)
				{
				Console.WriteLine(e.Detail.Message);
				}
			catch (EndpointNotFoundException e)
				{
				Console.WriteLine(e);
				}
			catch (CommunicationObjectFaultedException e)
				{
				Console.WriteLine(e);
				}
			catch (Exception e)
				{
				Console.WriteLine(e);
				}
			finally
				{
				factory?.Close();
				}

			Console.WriteLine("AcuityImp ClearSession invoked.");
			}

		readonly NetNamedPipeBinding binding = new NetNamedPipeBinding();
		/// <summary>
		/// Outbound endpoint used by GetSession and ClearSession; it uses a default binding, not
		/// the "BindingSettings" configuration of the host.
		/// </summary>
		readonly string endpointAddress = "net.pipe://localhost/IxtadorAcuityImpService/A3CE025E-CEB3-495D-AC5D-10568D14054D";
		}
	}
