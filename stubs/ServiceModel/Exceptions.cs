// Stand-in for the communication exceptions of the framework's System.ServiceModel (WCF).
using System;

namespace System.ServiceModel {
    [Serializable]
    public class CommunicationException : Exception {
        public CommunicationException(string message) : base(message) { }
    }

    [Serializable]
    public class EndpointNotFoundException : CommunicationException {
        public EndpointNotFoundException(string message) : base(message) { }
    }

    [Serializable]
    public class AddressAlreadyInUseException : CommunicationException {
        public AddressAlreadyInUseException(string message) : base(message) { }
    }

    [Serializable]
    public class CommunicationObjectFaultedException : CommunicationException {
        public CommunicationObjectFaultedException(string message) : base(message) { }
    }

    [Serializable]
    public class CommunicationObjectAbortedException : CommunicationException {
        public CommunicationObjectAbortedException(string message) : base(message) { }
    }

    /// <summary>
    /// A fault returned by a service operation.
    /// </summary>
    [Serializable]
    public class FaultException : CommunicationException {
        /// <summary>
        /// Holds the reason only as the exception message, where WCF's FaultException also carries
        /// a fault code and a FaultReason.
        /// </summary>
        public FaultException(string reason) : base(reason) { }
    }

    /// <summary>
    /// A fault carrying a detail declared by a FaultContract.
    /// </summary>
    [Serializable]
    public class FaultException<TDetail> : FaultException {
        public FaultException(TDetail detail) : this(detail, "The creator of this fault did not specify a Reason.") { }

        public FaultException(TDetail detail, string reason) : base(reason) {
            Detail = detail;
        }

        public TDetail Detail { get; }
    }
}
