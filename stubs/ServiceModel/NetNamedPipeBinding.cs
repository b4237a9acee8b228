// Stand-in for System.ServiceModel.NetNamedPipeBinding of the framework's WCF. Calls stay in the
// process, so no transport setting is read: the configuration name is only kept.
using System.ServiceModel.Channels;

namespace System.ServiceModel {
    public class NetNamedPipeBinding : Binding {
        public NetNamedPipeBinding() { }

        public NetNamedPipeBinding(string configurationName) {
            ConfigurationName = configurationName;
        }

        public string ConfigurationName { get; }
    }
}
