// Stand-in for the framework's System.ServiceModel (WCF), which Mono cannot serve here: Mono throws
// NotImplementedException for NetNamedPipeBinding("name") and has no duplex named-pipe channel.
// Everything runs in one process: an opened ServiceHost registers its endpoint addresses, and a
// channel made for an address calls the service object registered there through a RealProxy.
// Projects reference this only where $(OS) is not Windows_NT; on Windows they use the framework's.
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace System.ServiceModel {
    public interface ICommunicationObject {
        CommunicationState State { get; }

        void Open();

        void Close();

        void Abort();
    }

    public abstract class CommunicationObject : ICommunicationObject {
        public CommunicationState State { get; private set; }

        /// <summary>
        /// Goes straight from Created to Opened, and Close from any state to Closed, never through
        /// Opening, Closing or Faulted as WCF's communication objects do.
        /// </summary>
        public void Open() {
            if (State != CommunicationState.Created) {
                throw new InvalidOperationException($"The communication object {GetType().Name} cannot be opened from the state {State}.");
            }
            OnOpen();
            State = CommunicationState.Opened;
        }

        public void Close() {
            if (State == CommunicationState.Closed) {
                return;
            }
            State = CommunicationState.Closed;
            OnClose();
        }

        public void Abort() => Close();

        protected virtual void OnOpen() { }

        protected virtual void OnClose() { }
    }

    /// <summary>
    /// Hosts one service object (or a new object of the service type for each call) at the
    /// addresses of its endpoints while it is open.
    /// </summary>
    public class ServiceHost : CommunicationObject {
        private readonly object singleton;
        private readonly Type serviceType;
        private List<ServiceEndpoint> served = new List<ServiceEndpoint>();

        public ServiceHost(object singletonInstance) {
            singleton = singletonInstance ?? throw new ArgumentNullException(nameof(singletonInstance));
            serviceType = singletonInstance.GetType();
        }

        public ServiceHost(Type serviceType) {
            this.serviceType = serviceType ?? throw new ArgumentNullException(nameof(serviceType));
            if (ServiceModelAttributes.Behavior(serviceType)?.InstanceContextMode == InstanceContextMode.Single) {
                singleton = Activator.CreateInstance(serviceType, true);
            }
        }

        public ServiceDescription Description { get; } = new ServiceDescription();

        public ServiceEndpoint AddServiceEndpoint(Type implementedContract, Binding binding, string address) {
            if (!implementedContract.IsAssignableFrom(serviceType)) {
                throw new InvalidOperationException($"The service type {serviceType.Name} does not implement the contract {implementedContract.Name}.");
            }
            var endpoint = new ServiceEndpoint(implementedContract, binding, address);
            Description.Endpoints.Add(endpoint);
            return endpoint;
        }

        internal object GetInstance() => singleton ?? Activator.CreateInstance(serviceType, true);

        internal bool IncludeExceptionDetailInFaults => ServiceModelAttributes.Behavior(serviceType)?.IncludeExceptionDetailInFaults == true;

        protected override void OnOpen() {
            served = new List<ServiceEndpoint>(Description.Endpoints);
            ServiceRegistry.Add(this, served);
        }

        protected override void OnClose() => ServiceRegistry.Remove(this, served);
    }

    /// <summary>
    /// The opened endpoints of this process, by address and contract.
    /// </summary>
    internal static class ServiceRegistry {
        private static readonly Dictionary<string, ServiceHost> Hosts = new Dictionary<string, ServiceHost>(StringComparer.OrdinalIgnoreCase);

        private static string Key(string address, Type contract) => address.TrimEnd('/') + "|" + contract.FullName;

        internal static void Add(ServiceHost host, List<ServiceEndpoint> endpoints) {
            lock (Hosts) {
                foreach (var endpoint in endpoints) {
                    // A clash counts only when another open host has the same address and
                    // contract, where WCF refuses a second listener on the same pipe address
                    // whatever its contract.
                    if (Hosts.TryGetValue(Key(endpoint.Address, endpoint.Contract), out var other) && other != host) {
                        throw new AddressAlreadyInUseException($"Cannot listen on pipe name '{endpoint.Address}' because another pipe endpoint is already listening on that name.");
                    }
                }
                foreach (var endpoint in endpoints) {
                    Hosts[Key(endpoint.Address, endpoint.Contract)] = host;
                }
            }
        }

        internal static void Remove(ServiceHost host, List<ServiceEndpoint> endpoints) {
            lock (Hosts) {
                foreach (var endpoint in endpoints) {
                    var key = Key(endpoint.Address, endpoint.Contract);
                    if (Hosts.TryGetValue(key, out var current) && current == host) {
                        Hosts.Remove(key);
                    }
                }
            }
        }

        internal static ServiceHost Find(string address, Type contract) {
            lock (Hosts) {
                if (Hosts.TryGetValue(Key(address, contract), out var host)) {
                    return host;
                }
            }
            throw new EndpointNotFoundException($"There was no endpoint listening at {address} that could accept the message.");
        }
    }

    internal static class ServiceModelAttributes {
        internal static ServiceBehaviorAttribute Behavior(Type serviceType) =>
            (ServiceBehaviorAttribute)Attribute.GetCustomAttribute(serviceType, typeof(ServiceBehaviorAttribute));
    }
}

namespace System.ServiceModel.Description {
    public interface IServiceBehavior { }

    public class ServiceDescription {
        /// <summary>
        /// Behaviors are only collected here; nothing applies them when the host opens, as WCF
        /// does.
        /// </summary>
        public System.Collections.ObjectModel.Collection<IServiceBehavior> Behaviors { get; } = new System.Collections.ObjectModel.Collection<IServiceBehavior>();

        public System.Collections.ObjectModel.Collection<ServiceEndpoint> Endpoints { get; } = new System.Collections.ObjectModel.Collection<ServiceEndpoint>();
    }

    public class ServiceEndpoint {
        internal ServiceEndpoint(Type contract, System.ServiceModel.Channels.Binding binding, string address) {
            Contract = contract;
            Binding = binding;
            Address = address;
        }

        internal Type Contract { get; }

        public System.ServiceModel.Channels.Binding Binding { get; }

        internal string Address { get; }
    }
}

namespace System.ServiceModel.Channels {
    public abstract class Binding {
        /// <summary>
        /// Kept but never enforced: idle channels stay open here, where WCF closes a session that
        /// receives nothing for this long.
        /// </summary>
        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);
    }
}
