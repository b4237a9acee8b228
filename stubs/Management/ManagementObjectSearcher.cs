// Stand-in for System.Management (WMI), whose searcher throws NotImplementedException under Mono.
// It answers the two queries CylaRo makes from this machine's own user and OS:
//   SELECT UserName FROM Win32_ComputerSystem
//   SELECT Caption, Version FROM Win32_OperatingSystem
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Management
{
    public class ManagementBaseObject
    {
        readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties) { this.properties = properties; }

        public object this[string propertyName] => properties[propertyName];
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties) : base(properties) { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects) { this.objects = objects; }

        public List<ManagementBaseObject>.Enumerator GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();

        public void Dispose() { }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        readonly string queryString;

        public ManagementObjectSearcher(string queryString) { this.queryString = queryString; }

        /// <summary>
        /// Answers from this process's environment instead of asking WMI, and knows only SELECT
        /// with listed names FROM one of two classes: SELECT * or an unknown name throws
        /// KeyNotFoundException, where WMI returns every property or throws ManagementException,
        /// and a WHERE clause ends up in the class name and is refused.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            // "SELECT a, b FROM Class"
            var text = queryString.Trim();
            var from = text.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase);
            var names = text.Substring(6, from - 6).Split(',').Select(n => n.Trim()).ToList();
            var className = text.Substring(from + 6).Trim();

            Dictionary<string, object> all;
            switch (className.ToUpperInvariant())
            {
                case "WIN32_COMPUTERSYSTEM":
                    all = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                    {
                        ["UserName"] = $@"{Environment.UserDomainName}\{Environment.UserName}"
                    };
                    break;
                case "WIN32_OPERATINGSYSTEM":
                    all = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                    {
                        ["Caption"] = RuntimeInformation.OSDescription,
                        ["Version"] = Environment.OSVersion.Version.ToString()
                    };
                    break;
                default:
                    throw new ManagementException("Invalid class " + className);
            }

            var selected = names.ToDictionary(n => n, n => all[n], StringComparer.OrdinalIgnoreCase);
            return new ManagementObjectCollection(new List<ManagementBaseObject> { new ManagementObject(selected) });
        }

        public void Dispose() { }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }
}
