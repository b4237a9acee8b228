/*
 * Duplex WCF contract for remote printing. The two request operations return nothing, so any
 * answer to a status request or a print request (identified by guid, name and integer destination)
 * can only arrive through IIxtadorPcRemotePrintCallbacks, which the caller must implement.
 */
using System.ServiceModel;

namespace SyveVan {
    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IIxtadorPcRemotePrintCallbacks))]
    public interface IIxtadorPcRemotePrint {
        [OperationContract]
        void DeviceRequestRemotePrintStatus(int destination);
        [OperationContract]
        void DeviceRequestRemotePrint(string guid, string name, int destination);
        [OperationContract]
        string GetPrintToFolderPath();
    }

    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IIxtadorPcRemotePrintCallbacks {
        [OperationContract]
        void PcRemotePrintResponseStatus(int response);
        /// <summary>
        /// Unlike the status callback, this one returns an int to the service and carries the
        /// session guid.
        /// </summary>
        [OperationContract]
        int PcRemotePrintResponse(int response, string sessionGuid);
        [OperationContract]
        string GetRemotePrintDirectory();

        [OperationContract]
        void PcRemotePrintComplete(string sessionGuid);
    }
}
