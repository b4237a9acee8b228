/*
 * Declares the duplex WCF contract for working with devices by integer id: connecting and
 * disconnecting, registering client Guids, reading details, state, firmware version and serial
 * number, getting and clearing data, changing per-device settings, and saving or emailing logs. A
 * client must implement IInstrumentPublicInterfaceCallbacks to open a channel on this contract.
 * Every operation declares the same IxtadorServiceFault type, so one catch clause covers all
 * declared faults.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ValbeLia.PublicInterface;

namespace SyveVan {
    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IInstrumentPublicInterfaceCallbacks))]
    public interface IDeviceService {
        /// <summary>
        /// Service errors reach clients as FaultException&lt;IxtadorServiceFault&gt;; other
        /// exceptions surface as generic faults.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        DeviceDetails GetDeviceDetails(int deviceId);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        DeviceState GetDeviceState(int deviceId);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void Disconnect(int timeout, int deviceId);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void Connect(int deviceId);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        List<int> GetKnownDevices();

        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void SetInstrumentServiceGuid(Guid instrumentServiceGuid);

        /// <summary>
        /// Register and UnRegisterInstrument both take a client id and a device id, while
        /// UnRegister takes only the client id.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void Register(Guid clientId, int deviceIdI);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void UnRegister(Guid clientId);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void UnRegisterInstrument(Guid clientId, int deviceIdI);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        Version GetInstrumentFirmwareVersion(int deviceIdI);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        string GetInstrumentSerialNumber(int deviceIdI);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        List<int> GetConnectedInstrumentIds();
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        bool IsInstrumentConnected(int deviceIdI);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        string GetData(int deviceId);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        int RequestData(Guid clientId, int deviceId);
        
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        int ClearSession(int deviceId);

        /// <summary>
        /// Returns nothing, so a failure reaches the caller only as a fault.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void UpdateDateTime(int deviceId, bool updateDateTime);

        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void UpdateDevicePdfSettingsFolder(int deviceId, string pdfSettingsFolder);

        /// <summary>
        /// Neither log operation takes a device id; only SaveLogs is given a file name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void SaveLogs(string fileName, bool isIncludeDeviceFilesChecked);

        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void EmailLogs(bool isIncludeDeviceFilesChecked);

        /// <summary>
        /// Not one-way, so the caller waits for the service's reply or a timeout.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(IxtadorServiceFault))]
        void OnServerShuttingDown();
    }
}
