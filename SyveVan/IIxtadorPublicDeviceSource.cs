/*
 * Plain interface without WCF attributes for getting a session, device details and clearing.
 */
namespace SyveVan {
    public interface IIxtadorPublicDeviceSource {
        string GetSession();

        DeviceDetails GetDeviceDetails();

        void ClearSession();
    }
}
