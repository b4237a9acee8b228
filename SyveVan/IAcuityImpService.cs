/*
 * Same shape as the IAcuityAudInterface pair but without OnServerShuttingDown; clients must
 * implement IAcuityImpCallbacks, whose NoOp carries no data. SavePatientDemographics passes the
 * demographics as one string and returns an int.
 */
using System.ServiceModel;
using ValbeLia.PublicInterface;

namespace SyveVan {
    [ServiceContract(SessionMode = System.ServiceModel.SessionMode.Allowed)]
    public interface IAcuityImpCallbacks {
        [OperationContract]
        void NoOp( );
    }

    [ServiceContract(SessionMode = System.ServiceModel.SessionMode.Allowed, CallbackContract = typeof(IAcuityImpCallbacks) )]
    public interface IAcuityImpInterface {
        [OperationContract]
        int SavePatientDemographics(string demographics);

        [OperationContract]
        string GetSession();

        [OperationContract]
        void ClearSession( );
    }
}
