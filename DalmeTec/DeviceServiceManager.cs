/*
 * Hosts a named-pipe WCF endpoint through which local callers start and stop the Windows service
 * named by CylaRoName. Start and Stop, driven by the service runtime, own _serviceHost: Start
 * replaces any earlier host and opens a new one with a single endpoint, while Stop closes it.
 * StartDeviceService and StopDeviceService are the contract operations. Each issues one command
 * through a ServiceController, waits up to ten seconds for the target status, and logs any failure
 * instead of rethrowing it.
 */
using SyveVan;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Topshelf.Logging;
using System.ServiceProcess;

namespace DalmeTec
{
    class DeviceServiceManager : IDeviceServiceManager
    {
        /// <summary>
        /// Static and reassigned on every construction, so each instance, including those the
        /// service host builds to serve calls, shares one writer.
        /// </summary>
        private static LogWriter _log;

        // ReSharper disable once InconsistentNaming
        // ReSharper disable once UnusedAutoPropertyAccessor.Local
        private string ServiceUri { get; }
        private const string CylaRoName = "CylaRo";
        /// <summary>
        /// Null until Start runs and again after a successful Stop; Start closes and replaces it,
        /// so a repeated Start leaves a single open host.
        /// </summary>
        private ServiceHost _serviceHost;

        public DeviceServiceManager()
        {
            _log = HostLogger.Get(nameof(DeviceServiceManager));
            ServiceUri = "net.pipe://localhost/IxtadorDeviceManagerService/DeviceManagerService";
        }

        #region Service Host
        public void Start()
        {
            Console.WriteLine("The DeviceServiceManager Start method is called.");
            _log.Info("The DeviceServiceManager Start method is called.");

            Console.WriteLine("DeviceServiceManager starting...");

            bool succeeded = false;
            try
            {
                _serviceHost?.Close();
                // The host is given this class as a type, so WCF creates its own
                // DeviceServiceManager instances to run the contract operations instead of using
                // the instance Topshelf started.
                _serviceHost = new ServiceHost(typeof(DeviceServiceManager));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Caught exception while creating {nameof(DeviceServiceManager)}: {ex}");
                return;
            }

            try
            {
                // Reads the binding named BindingSettings from the application configuration; if
                // it is missing, the constructor throws and the finally block aborts the new host.
                NetNamedPipeBinding binding = new NetNamedPipeBinding("BindingSettings");
                _serviceHost.AddServiceEndpoint(typeof(IDeviceServiceManager), binding, ServiceUri);
                _serviceHost.Open();

                succeeded = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Caught exception while starting {nameof(DeviceServiceManager)}: {ex}");
                // The finally block still runs after this return, so a host that failed to add its
                // endpoint or open is aborted before Start exits.
                return;
            }
            finally
            {
                if (!succeeded)
                {
                    _serviceHost.Abort();
                }
            }

            // After a successful Open the state is normally Opened; any other state gets a
            // graceful Close, with Abort as the fallback if Close throws.
            if (_serviceHost.State == CommunicationState.Opened)
            {
                Console.WriteLine("DeviceServiceManager started at " + ServiceUri);
            }
            else
            {
                Console.WriteLine("DeviceServiceManager failed to open");

                succeeded = false;
                try
                {
                    _serviceHost.Close();
                    succeeded = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("DeviceServiceManager failed to close: " + ex);
                }
                finally
                {
                    if (!succeeded)
                    {
                        _serviceHost.Abort();
                    }
                }
            }
        }

        public void Stop()
        {
            Console.WriteLine("The DeviceServiceManager Stop method is called.");
            _log.Info("The DeviceServiceManager Stop method is called.");

            try
            {
                // The field is cleared only after Close succeeds, so the general catch below can
                // still abort the same instance.
                _serviceHost?.Close();
                _serviceHost = null;
            }
            catch (CommunicationObjectAbortedException)
            {
                //  The service host close was aborted, just return. It's OK
                return;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Caught exception while stopping {nameof(DeviceServiceManager)}: {ex}");
                _serviceHost.Abort();
                _serviceHost = null;
            }
            finally
            {
                // Runs on every path, including the early return after an aborted close.
                Console.WriteLine("DeviceServiceManager stopped...");
            }
        }
        #endregion

        public void StartDeviceService()
        {
            Console.WriteLine("The DeviceServiceManager StartDeviceService interface method is called.");
            _log.Info("The DeviceServiceManager StartDeviceService interface method is called.");

            // NOTE: This method will initiate starting the device service
            ServiceController ctl = new ServiceController(CylaRoName);
            try
            {
                // Allows the device service 10 seconds to reach the target state; a timeout throws
                // and is logged like any other failure.
                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);
                // Start throws if the service does not exist or is already running; the catch logs
                // it and the call still returns normally.
                ctl.Start();
                ctl.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
            catch (Exception ex)
            {
                _log.Error("The device service failed to start", ex);
            }
            finally
            {
                ctl.Dispose();
            }
        }

        public void StopDeviceService()
        {
            Console.WriteLine("The DeviceServiceManager StopDeviceService interface method is called.");
            _log.Info("The DeviceServiceManager StopDeviceService interface method is called.");

            // NOTE: This method will initiate stopping the device service
            ServiceController ctl = new ServiceController(CylaRoName);
            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(10000);
                // Throws if the service is not running or cannot be stopped; the operation is
                // one-way, so the failure is logged and the caller gets no error either way.
                ctl.Stop();
                // Returns as soon as the service reports Stopped; past the timeout it throws, and
                // the catch logs that.
                ctl.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
            catch (Exception ex)
            {
                _log.Error("The device service failed to stop", ex);
            }
            finally
            {
                ctl.Dispose();
            }
        }
    }
}
