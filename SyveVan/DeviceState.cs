/*
 * Wraps a device's control mode as returned by GetDeviceState.
 */
namespace SyveVan {
    public class DeviceState {
        public int PcControlMode { get; set; }
    }
}
