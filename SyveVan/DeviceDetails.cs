/*
 * Record describing one device, returned by GetDeviceDetails; WCF serializes its public read/write
 * properties.
 */
using System;

namespace SyveVan {
    public class DeviceDetails {
        public Guid ClientId { get; set; }

        public int Instrument { get; set; }

        public string SerialNumber { get; set; }

        public string ProductName { get; set; }

        public string Version { get; set; }
    }
}
