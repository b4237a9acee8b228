using System.ServiceModel;

namespace ValbeLia.PublicInterface {
    /// <summary>
    /// Callback contract of IDeviceService: the device service tells a registered client about
    /// connected and disconnected instruments, new session data and its own shutdown.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IInstrumentPublicInterfaceCallbacks {
        [OperationContract]
        void OnDeviceConnectedEx(string serial, int instrument);

        [OperationContract]
        void OnDeviceDisconnectedEx(int instrument);

        [OperationContract]
        void OnNewDataEx(string xml, int instrument);

        [OperationContract]
        void OnServerShuttingDown();
    }
}
