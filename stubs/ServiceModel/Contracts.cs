// Stand-in for the contract attributes and enums of the framework's System.ServiceModel (WCF).
using System;

namespace System.ServiceModel {
    public enum SessionMode { Allowed, Required, NotAllowed }

    public enum ConcurrencyMode { Single, Reentrant, Multiple }

    public enum InstanceContextMode { PerSession, PerCall, Single }

    public enum CommunicationState { Created, Opening, Opened, Closing, Closed, Faulted }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceContractAttribute : Attribute {
        public SessionMode SessionMode { get; set; }

        public Type CallbackContract { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute {
        public bool IsOneWay { get; set; }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
    public sealed class FaultContractAttribute : Attribute {
        public FaultContractAttribute(Type detailType) {
            DetailType = detailType;
        }

        public Type DetailType { get; }
    }

    /// <summary>
    /// Only IncludeExceptionDetailInFaults and InstanceContextMode.Single act here; WCF would also
    /// keep one object per session for PerSession and admit one call at a time under
    /// ConcurrencyMode.Single.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceBehaviorAttribute : Attribute {
        public bool IncludeExceptionDetailInFaults { get; set; }

        public ConcurrencyMode ConcurrencyMode { get; set; }

        public InstanceContextMode InstanceContextMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CallbackBehaviorAttribute : Attribute {
        public bool IncludeExceptionDetailInFaults { get; set; }

        public ConcurrencyMode ConcurrencyMode { get; set; }

        /// <summary>
        /// Callbacks run on the calling thread here, so this is only kept.
        /// </summary>
        public bool UseSynchronizationContext { get; set; } = true;
    }
}
