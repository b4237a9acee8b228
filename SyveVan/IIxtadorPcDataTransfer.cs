using System.ServiceModel;

namespace SyveVan {
    /// <summary>
    /// Duplex contract: a device asks for a transfer and the PC side answers through
    /// IIxtadorPcDataTransferCallbacks.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IIxtadorPcDataTransferCallbacks))]
    public interface IIxtadorPcDataTransfer {
        [OperationContract]
        void DeviceRequestSessionTransfer(string guid);
    }

    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IIxtadorPcDataTransferCallbacks {
        /// <summary>
        /// The session guid is passed by ref, so the callee can replace it.
        /// </summary>
        [OperationContract]
        int PcRequestSessionTransfer(ref string sessionGuid);

        [OperationContract]
        int PcSessionTransferResponse(int response, string sessionGuid);

        [OperationContract]
        string GetSessionTransferDirectory();

        [OperationContract]
        void PcTransferComplete(string sessionGuid);
    }
}
