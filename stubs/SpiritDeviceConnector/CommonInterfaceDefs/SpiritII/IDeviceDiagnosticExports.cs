// Stand-in for the Spirit II instrument interfaces (CommonInterfaceDefs.SpiritII): the instrument's list of
// diagnostic files, as XML that DeviceDiagnosticsResponse reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace CommonInterfaceDefs.SpiritII
{
    public interface IDeviceDiagnosticExports
    {
        string GetDeviceDiagnostics();
    }

    public class DiagnosticExports
    {
        [XmlArrayItem("Directory")]
        public List<string> ExportDirectories { get; set; } = new List<string>();

        [XmlArrayItem("File")]
        public List<string> ExportFiles { get; set; } = new List<string>();
    }

    public class DeviceDiagnosticsResponse
    {
        [XmlArrayItem("Export")]
        public List<DiagnosticExports> DiagnosticExports { get; set; } = new List<DiagnosticExports>();

        public static bool Deserialize(string xml, out DeviceDiagnosticsResponse response)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    response = (DeviceDiagnosticsResponse)new XmlSerializer(typeof(DeviceDiagnosticsResponse)).Deserialize(reader);
                }
                return true;
            }
            catch (Exception)
            {
                response = null;
                return false;
            }
        }
    }
}
