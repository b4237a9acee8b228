/*
 * Defines a duplex WCF contract: a client of IAcuityAudInterface must supply an
 * IAcuityAudCallbacks implementation, whose only operation, NoOp, carries no data.
 * SessionMode.Allowed lets the binding decide whether a session is used.
 */
using System.ServiceModel;
using ValbeLia.PublicInterface;

namespace SyveVan {
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IAcuityAudCallbacks {
        [OperationContract]
        void NoOp( );
    }

    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IAcuityAudCallbacks))]
    public interface IAcuityAudInterface {
        [OperationContract]
        int SavePatientDemographics(string demographics);

        [OperationContract]
        string GetSession( );

        [OperationContract]
        void ClearSession( );

        [OperationContract]
        void OnServerShuttingDown();
    }
}
