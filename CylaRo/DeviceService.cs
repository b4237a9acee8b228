/*
 * Builds the device service and creates its driver through reflection, using the class name read
 * from application settings.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NLog;

using CylaRo.Properties;

using Topshelf;

namespace CylaRo
	{
    partial class DeviceService
        {
        readonly PcDeviceBase ixtadorDriverService;

        public DeviceService()
            {
            ServiceUri = "net.pipe://localhost/CylaRo/Service";
            _clientDictionary = new ConcurrentDictionary<string, ClientInformation>();

            string imp = Settings.Default.ixtadorImplementationClass;
            Log.Debug("DeviceService - impName: " + imp);

            // Type.GetType returns null when the configured name cannot be resolved. In that case
            // no driver is created and ixtadorDriverService stays null.
            var impType = Type.GetType(imp);

            // The arguments follow the PcDeviceBase constructor order: client id, device id,
            // serial number, description, version, device type, instance id.
            object[] param = { Guid.Empty, 0, @"", @"", new Version(), 0, Guid.NewGuid() };

            if (impType != null)
                ixtadorDriverService = (PcDeviceBase)Activator.CreateInstance(impType, param);
            }
        }
	}
