// Stand-in for ChannelFactory<T>, DuplexChannelFactory<T>, InstanceContext and OperationContext of
// the framework's System.ServiceModel (WCF). A channel is a RealProxy that runs each operation on
// the service object opened at its address in this process.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace System.ServiceModel {
    public class ChannelFactory<TChannel> : CommunicationObject {
        private readonly string remoteAddress;
        private readonly InstanceContext callbackInstance;
        private readonly List<ICommunicationObject> channels = new List<ICommunicationObject>();

        public ChannelFactory(Binding binding, string remoteAddress) : this(null, binding, remoteAddress) { }

        /// <summary>
        /// The binding is ignored: a channel reaches a service object registered in this process
        /// with no transport at all, where WCF sends each call as a message over the binding's
        /// transport.
        /// </summary>
        internal ChannelFactory(InstanceContext callbackInstance, Binding binding, string remoteAddress) {
            this.callbackInstance = callbackInstance;
            this.remoteAddress = remoteAddress;
        }

        public TChannel CreateChannel() {
            if (State == CommunicationState.Created) {
                Open();
            }
            if (State != CommunicationState.Opened) {
                throw new ObjectDisposedException(GetType().FullName);
            }
            var channel = new ChannelProxy(typeof(TChannel), remoteAddress, callbackInstance);
            lock (channels) {
                channels.Add(channel);
            }
            return (TChannel)channel.GetTransparentProxy();
        }

        protected override void OnClose() {
            lock (channels) {
                channels.ForEach(c => c.Close());
                channels.Clear();
            }
        }
    }

    public class DuplexChannelFactory<TChannel> : ChannelFactory<TChannel> {
        public DuplexChannelFactory(InstanceContext callbackInstance, Binding binding, string remoteAddress)
            : base(callbackInstance ?? throw new ArgumentNullException(nameof(callbackInstance)), binding, remoteAddress) { }
    }

    /// <summary>
    /// Holds the client's callback object of a duplex channel.
    /// </summary>
    public sealed class InstanceContext {
        public InstanceContext(object implementation) {
            Implementation = implementation;
        }

        internal object Implementation { get; }
    }

    /// <summary>
    /// Current is set on the thread that runs a service operation.
    /// </summary>
    public sealed class OperationContext {
        [ThreadStatic]
        private static OperationContext current;

        private readonly ChannelProxy channel;

        internal OperationContext(ChannelProxy channel) {
            this.channel = channel;
        }

        public static OperationContext Current => current;

        /// <summary>
        /// The caller's callback object, reached through a channel that ends with the caller's
        /// channel; the default value when the caller gave no callback object.
        /// </summary>
        public T GetCallbackChannel<T>() => channel.Callback == null ? default(T) : (T)channel.GetCallbackChannel(typeof(T));

        internal static object Run(ChannelProxy channel, Func<object> operation) {
            var previous = current;
            current = new OperationContext(channel);
            try {
                return operation();
            }
            finally {
                current = previous;
            }
        }
    }

    /// <summary>
    /// A channel of one contract. For a client channel, the target is the service opened at the
    /// address; for a callback channel, it is the caller's callback object while the caller's
    /// channel stays open.
    /// </summary>
    internal sealed class ChannelProxy : RealProxy, IRemotingTypeInfo, ICommunicationObject {
        private readonly Type contract;
        private readonly string address;
        private readonly ChannelProxy owner;
        private readonly Dictionary<Type, object> callbackChannels = new Dictionary<Type, object>();

        internal ChannelProxy(Type contract, string address, InstanceContext callback) : base(contract) {
            this.contract = contract;
            this.address = address;
            Callback = callback;
        }

        private ChannelProxy(Type contract, ChannelProxy owner) : base(contract) {
            this.contract = contract;
            this.owner = owner;
        }

        internal InstanceContext Callback { get; }

        public CommunicationState State { get; private set; }

        public string TypeName { get => contract.FullName; set { } }

        public bool CanCastTo(Type fromType, object o) => fromType.IsAssignableFrom(contract) || fromType == typeof(ICommunicationObject);

        public void Open() {
            if (owner == null) {
                ServiceRegistry.Find(address, contract);
            }
            State = CommunicationState.Opened;
        }

        public void Close() => State = CommunicationState.Closed;

        public void Abort() => Close();

        internal object GetCallbackChannel(Type callbackContract) {
            lock (callbackChannels) {
                if (!callbackChannels.TryGetValue(callbackContract, out var proxy)) {
                    proxy = new ChannelProxy(callbackContract, this).GetTransparentProxy();
                    callbackChannels.Add(callbackContract, proxy);
                }
                return proxy;
            }
        }

        public override IMessage Invoke(IMessage msg) {
            var call = (IMethodCallMessage)msg;
            var method = (MethodInfo)call.MethodBase;
            var args = call.Args;
            try {
                object result;
                if (method.DeclaringType == typeof(object) && method.Name == nameof(Equals)) {
                    result = ReferenceEquals(GetTransparentProxy(), args[0]);
                }
                else if (method.DeclaringType == typeof(ICommunicationObject) || method.DeclaringType == typeof(object)) {
                    result = method.Invoke(this, args);
                }
                else {
                    result = Call(method, args);
                }
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex) when (method.DeclaringType == typeof(ICommunicationObject) || method.DeclaringType == typeof(object)) {
                return new ReturnMessage(ex.InnerException, call);
            }
            catch (Exception ex) {
                return new ReturnMessage(ex, call);
            }
        }

        /// <summary>
        /// Invokes the target directly with the caller's own argument objects, so changes the
        /// service makes to a reference argument are seen by the caller, where WCF serializes
        /// arguments and the service works on copies.
        /// </summary>
        private object Call(MethodInfo method, object[] args) {
            if (State == CommunicationState.Closed) {
                throw new ObjectDisposedException(contract.FullName);
            }
            object target;
            bool includeDetail;
            if (owner == null) {
                var host = ServiceRegistry.Find(address, contract);
                target = host.GetInstance();
                includeDetail = host.IncludeExceptionDetailInFaults;
                State = CommunicationState.Opened;
            }
            else {
                if (owner.State == CommunicationState.Closed) {
                    throw new CommunicationObjectAbortedException($"The callback channel of {contract.Name} was closed by its client.");
                }
                target = owner.Callback.Implementation;
                var behavior = (CallbackBehaviorAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(CallbackBehaviorAttribute));
                includeDetail = behavior?.IncludeExceptionDetailInFaults == true;
            }
            Func<object> operation = () => OperationContext.Run(owner ?? this, () => method.Invoke(target, args));
            var contractAttribute = (OperationContractAttribute)Attribute.GetCustomAttribute(method, typeof(OperationContractAttribute));
            if (contractAttribute?.IsOneWay == true) {
                // One-way: the caller gets neither a result nor a fault.
                Task.Run(() => {
                    try { operation(); } catch (TargetInvocationException) { }
                });
                return null;
            }
            try {
                return operation();
            }
            catch (TargetInvocationException ex) {
                var error = ex.InnerException;
                if (error is FaultException) {
                    throw error;
                }
                // Any other exception becomes a plain FaultException carrying at most its message,
                // and the channel stays usable, where WCF gives FaultException<ExceptionDetail>
                // when detail is included and faults a sessionful channel.
                throw new FaultException(includeDetail ? error.Message : "The server was unable to process the request due to an internal error.");
            }
        }
    }
}
