using System;

namespace SyveVan {
    /// <summary>
    /// Info about Avalon or PANA which is communicated via the instrument's DiscoveryService
    /// </summary>
    public class NonSpiritClientInfo {
        /// <summary>
        /// These fields mirror the arguments of IIxtadorWcfDiscovery.ClientRegister, except
        /// instanceId, so a registration can be stored as one record.
        /// </summary>
        public Guid ClientId { get; set; }
        public int DeviceId { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceDescription { get; set; }
        public Version DeviceVersion { get; set; }
        public int DeviceType { get; set; }
    };
}
