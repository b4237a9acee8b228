/*
 * Duplex contract for clients registering a device with its serial number, description, version,
 * type and instance Guid, and unregistering by client and device id. Callers must implement
 * IIxtadorWcfDiscoveryCallbacks, whose NoOp carries no data; both operations declare
 * IxtadorServiceFault.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace SyveVan {
    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IIxtadorWcfDiscoveryCallbacks))]
    public interface IIxtadorWcfDiscovery {
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void ClientRegister(Guid clientId, int deviceId, string serialNumber, string deviceDescription, Version deviceVersion, int deviceType, Guid instanceId);

        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void ClientUnRegister(Guid clientId, int deviceId);
    }

    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IIxtadorWcfDiscoveryCallbacks {
        [OperationContract]
        void NoOp();
    }
}
