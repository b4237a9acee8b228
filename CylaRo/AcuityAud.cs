/*
 * Hosts the AcuityAud device as a single-instance WCF service on a named pipe, and also acts as a
 * duplex client of a separate remote service for session calls. StartServiceHost replaces any
 * earlier host with one that serves this object on three contracts at ServiceUri, and
 * StopServiceHost takes it down again. The request handling itself lives in PcDeviceBase.
 * GetSession and ClearSession each open a short-lived DuplexChannelFactory to endpointAddress,
 * pass this object as the callback instance, and write every failure to the console instead of
 * throwing. Because ConcurrencyMode is Multiple, these calls may run at the same time on the one
 * shared instance.
 */
using System;
using NLog;
using ValbeLia.PublicInterface;
using SyveVan;
using ServiceModel = System.ServiceModel;
using System.Linq;

namespace CylaRo
{
    /// <summary>
    /// concurancey
    /// Single is executed on the same thread to ensure all requests are synchronized
    /// Multiple (instanced) will happen async.  This must be managed by synchronising the 
    /// threads.  If there is a lot of work to do then sybchronize , to wait for the job to finish
    /// before doing it again. Otherwise the results are unpredictable.
    /// </summary>
    [ServiceModel.ServiceBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ServiceModel.ConcurrencyMode.Multiple, InstanceContextMode = ServiceModel.InstanceContextMode.Single)]
    [ServiceModel.CallbackBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ServiceModel.ConcurrencyMode.Multiple)]
    public class AcuityAud : PcDeviceBase, IAcuityAudCallbacks
    {
        /// <summary>
        /// Class-scoped NLog logger; most messages are also written to the console, so a console
        /// host shows progress.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Binding read from the 'BindingSettings' entry of the application configuration; the
        /// hosted endpoints and every outgoing channel factory in this class share it.
        /// </summary>
        private readonly ServiceModel.NetNamedPipeBinding binding = new ServiceModel.NetNamedPipeBinding("BindingSettings");
        /// <summary>
        /// Fixed named-pipe address of the remote service that GetSession and ClearSession call as
        /// a client; it differs from ServiceUri, where this object is itself hosted.
        /// </summary>
        private readonly string endpointAddress = "net.pipe://localhost/IxtadorAcuityAudService/AA745420-46D6-4E99-8418-BE916C7F123C";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="deviceId"></param>
        /// <param name="serialNumber"></param>
        /// <param name="deviceDescription"></param>
        /// <param name="deviceVersion"></param>
        /// <param name="deviceType"></param>
        /// <param name="instanceId"></param>
        public AcuityAud(Guid clientId, int deviceId, string serialNumber, string deviceDescription, Version deviceVersion, int deviceType, Guid instanceId)
            : base(clientId, deviceId, serialNumber, deviceDescription, deviceVersion, deviceType, instanceId) => ServiceUri = "net.pipe://localhost/CylaRo/AcuityAudService";

        /// <summary>
        /// Assigned once by the constructor; StartServiceHost exposes all three contracts at this
        /// single address.
        /// </summary>
        protected override string ServiceUri { get; }

        /// <summary>
        /// Opens the device service and starts listening for data
        /// </summary>
        public override void StartServiceHost()
        {
            Log.Info("AcuityAud: StartServiceHost entry.");
            Console.WriteLine("AcuityAud starting...");
            var started = false;

            try
            {
                // Any host from an earlier start is closed before a new one is built, so repeated
                // starts do not leave two hosts on one address. If Close throws, the method
                // returns and the old reference is kept.
                ServiceHost?.Close();
                // Passing this object makes it the singleton service instance, which WCF accepts
                // only with InstanceContextMode.Single, as set on the class.
                ServiceHost = new ServiceModel.ServiceHost(this);
            }
            catch (Exception ex)
            {
                Log.Error<Exception>("Caught exception while creating AcuityAud service host", ex);
                Console.WriteLine($"Caught exception while creating {nameof(AcuityAud)}: {ex}");
                return;
            }
            try
            {
                // The three contracts share one address and one binding, and PcDeviceBase
                // implements each of them.
                ServiceHost.AddServiceEndpoint(typeof(IIxtadorPcRemotePrint), binding, ServiceUri);
                ServiceHost.AddServiceEndpoint(typeof(IIxtadorPcDataTransfer), binding, ServiceUri);
                ServiceHost.AddServiceEndpoint(typeof(IIxtadorRemoteOperations), binding, ServiceUri);
                ServiceHost.Open();
                started = true;
            }
            catch (Exception ex)
            {
                Log.Error<Exception>("Caught exception while starting AcuityAud service host", ex);
                Console.WriteLine($"Caught exception while starting {nameof(AcuityAud)}: {ex}");
                return;
            }
            finally
            {
                // started is set only after Open returns, so any failure above aborts the
                // half-built host rather than leaving it open or faulted.
                if (!started) { ServiceHost.Abort(); }
            }
            // Reached only after Open succeeded; a state other than Opened is still logged, and
            // the host is closed, falling back to Abort if Close throws.
            if (ServiceHost.State == ServiceModel.CommunicationState.Opened)
            {
                Log.Info("AcuityAud started at " + ServiceUri);
                Console.WriteLine("AcuityAud started at " + ServiceUri);
                Console.WriteLine();
            }
            else
            {
                Log.Info("AcuityAud failed to open");
                Console.WriteLine("AcuityAud failed to open");
                var closed = false;

                try
                {
                    ServiceHost.Close();
                    closed = true;
                }
                catch (Exception ex)
                {
                    Log.Error<Exception>("AcuityAud failed to close: ", ex);
                    Console.WriteLine("AcuityAud failed to close: " + ex);
                    return;
                }
                finally { if (!closed) { ServiceHost.Abort(); } }
            }
        }
        /// <summary>
        /// Clears the endpoint list, closes the host and drops the reference, so a later
        /// StartServiceHost builds a fresh host. An aborted host is ignored silently, other errors
        /// are logged, and the 'stopped' line is written in every case.
        /// </summary>
        public override void StopServiceHost()
        {
            Log.Info("AcuityAud: StopServiceHost entry.");

            Console.WriteLine("AcuityAud stopping...");
            try
            {
                ServiceHost?.Description.Endpoints.Clear();
                ServiceHost?.Close();
                // Skipped when Close throws, so the old host reference stays set after a failed
                // stop.
                ServiceHost = null;
            }
            catch (ServiceModel.CommunicationObjectAbortedException) { }
            catch (Exception ex)
            {
                Log.Error($"Caught exception while stopping {nameof(AcuityAud)}: {ex}");
                Console.WriteLine($"Caught exception while stopping {nameof(AcuityAud)}: {ex}");
            }
            finally
            {
                Log.Info("AcuityAud stopped...");
                Console.WriteLine("AcuityAud stopped...");
            }
        }

        /// <summary>
        /// Asks the remote service for its session identifier and returns the reply unchanged, null
        /// included; the result stays string.Empty when any step fails.
        /// </summary>
        public override string GetSession()
        {
            Log.Info("AcuityAud: GetSession entry.");

            var sessionGuid = string.Empty;
            // Each call builds its own factory, since the service allows concurrent calls.
            ServiceModel.DuplexChannelFactory<IAcuityAudInterface> factory = null;
            try
            {
                // InstanceContext(this) routes callbacks from the remote service to this object;
                // the channel is closed right after its single call.
                factory = new ServiceModel.DuplexChannelFactory<IAcuityAudInterface>(new ServiceModel.InstanceContext(this), binding, endpointAddress);
                factory.Open();
                IAcuityAudInterface ixtadorAcuityAud = factory.CreateChannel();
                Console.WriteLine($"Calling the 'GetSession' method on the '{nameof(IAcuityAudInterface)}' interface");
                Console.WriteLine();
                sessionGuid = ixtadorAcuityAud.GetSession();
                ((ServiceModel.ICommunicationObject)ixtadorAcuityAud).Close();
                Console.WriteLine(sessionGuid ?? "");

            }
            catch (ServiceModel.FaultException<IxtadorServiceFault> faultEx)
            {
                Console.WriteLine(faultEx.Detail.Message);

            }
            catch (ServiceModel.EndpointNotFoundException endpointNotFoundEx)
            {
                Console.WriteLine(endpointNotFoundEx);

            }
            catch (ServiceModel.CommunicationObjectFaultedException commEx)
            {
                Console.WriteLine(commEx);
            }
            catch (Exception ex)
            {
                // Aborted rather than closed, because a faulted factory can throw from Close.
                factory?.Abort();
                Console.WriteLine(ex);
            }
            finally
            {
                // Releases the factory on every path, including after a fault reply or an endpoint
                // that was not found.
                factory?.Close();
            }

            return sessionGuid;
        }

        /// <summary>
        /// Tells the remote service to clear its session, using the same one-call factory pattern
        /// as GetSession; failures are only written to the console.
        /// </summary>
        public override void ClearSession()
        {
            Log.Info("AcuityAud: ClearSession entry.");

            ServiceModel.DuplexChannelFactory<IAcuityAudInterface> factory = null;
            try
            {
                factory = new ServiceModel.DuplexChannelFactory<IAcuityAudInterface>(new ServiceModel.InstanceContext(this), binding, endpointAddress);
                factory.Open();
                IAcuityAudInterface ixtadorAcuityAud = factory.CreateChannel();
                Console.WriteLine($"Calling the 'ClearSession' method on the '{nameof(IAcuityAudInterface)}' interface");
                Console.WriteLine();

                ixtadorAcuityAud.ClearSession();
                ((ServiceModel.ICommunicationObject)ixtadorAcuityAud).Close();
            }
            catch (ServiceModel.FaultException<IxtadorServiceFault> faultEx)
            {
                Console.WriteLine(faultEx.Detail.Message);
            }
            catch (ServiceModel.EndpointNotFoundException endpointNotFoundEx)
            {
                Console.WriteLine(endpointNotFoundEx);
            }
            catch (ServiceModel.CommunicationObjectFaultedException commEx)
            {
                Console.WriteLine(commEx);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            finally
            {
                factory?.Close();
            }
            // Printed on every path, whether or not the remote call succeeded.
            Console.WriteLine("AcuityAud ClearSession invoked.");
        }

        /// <summary>
        /// NoOp
        /// </summary>
        public void NoOp()
        {
        }
    }
}
