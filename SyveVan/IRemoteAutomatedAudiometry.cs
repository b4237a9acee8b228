/*
 * Duplex WCF contract for remote automated audiometry: a client connects with its Guid, optionally
 * naming a device, sends commands as strings, reads version and schema text, updates or clears
 * session data and disconnects. Notifications about patient responses, commands and device
 * connection come back through IRemoteAutomatedAudiometryCallbacks, which the client must
 * implement.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ValbeLia.PublicInterface;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;

namespace SyveVan {
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IRemoteAutomatedAudiometryCallbacks {
        [OperationContract]
        void OnPatientResponse(Guid id, PatientResponse response);

        [OperationContract]
        void OnCommandNotification(int id, int status);

        [OperationContract]
        void OnCommandNotificationDataReturn(int id, int status, string data);

        /// <summary>
        /// Kept for existing clients; the compiler warns code that references it, and
        /// OnDeviceConnectedEx takes the instrument as a plain int instead.
        /// </summary>
        [Obsolete("New client programs should use OnDeviceConnectedEx(int instrument, string serial, ConnectionError connectionStatus)")]
        [OperationContract]
        void OnDeviceConnected(IxtadorInstruments instrument, string serial, ConnectionError status);

        [OperationContract]
        void OnDeviceConnectedEx(int instrument, string serial, ConnectionError connectionStatus);

        [OperationContract]
        void OnDeviceDisconnected(Guid id, int instrument);
    }

    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IRemoteAutomatedAudiometryCallbacks))]
    public interface IRemoteAutomatedAudiometry {

        /// <summary>
        /// Name sets the operation names on the wire, so messages use Default and SpecificEx rather
        /// than the method names.
        /// </summary>
        [OperationContract(Name ="Default")]
        int RequestConnect(Guid clientId);

        [OperationContract(Name = "SpecificEx")]
        int RequestConnectEx(Guid clientId, int device);

        [OperationContract]
        int RequestDisconnect(Guid clientId);

        [OperationContract]
        int ExecuteCommand(string command);

        [OperationContract]
        int GetAmtasDevice();

        [OperationContract]
        Guid GetSessionId();

        [OperationContract]
        string GetVersionInfo();

        [OperationContract]
        string GetCommandSchema();

        [OperationContract]
        string GetDataSchema();

        [OperationContract]
        int UpdateSessionData(string data);

        [OperationContract]
        void ClearSession();

        /// <summary>
        /// An ordinary service operation named Dispose; the contract does not derive from
        /// IDisposable.
        /// </summary>
        [OperationContract]
        void Dispose();
    }
}
