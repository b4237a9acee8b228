/*
 * Duplex contract: GetPatientList returns nothing, so the patient list can only come back as XML
 * through the client's SavePatientList callback.
 */
using System.ServiceModel;

namespace SyveVan {
    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IIxtadorRemoteOperationCallbacks))]
    public interface IIxtadorRemoteOperations {
        [OperationContract]
        void GetPatientList(int deviceId);
    }

    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IIxtadorRemoteOperationCallbacks {
        [OperationContract]
        void SavePatientList(string patientXml);
    }
}
