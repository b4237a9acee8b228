/*
 * Both operations are one-way: the caller gets no reply and no fault, even if starting or stopping
 * fails.
 */
using System.ServiceModel;
namespace SyveVan {
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IDeviceServiceManager {
        [OperationContract(IsOneWay =true)]
        void StartDeviceService();

        [OperationContract(IsOneWay =true)]
        void StopDeviceService();
    }
}
