using System;
using System.Text;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;

namespace ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry
{
    public class Version : IVersion
    {
        /// <summary>
        /// Get/Set
        /// </summary>
        public DateTime CalDate { get; set; }

        /// <summary>
        /// Get/Set
        /// </summary>
        string IVersion.Version { get; set; }

        /// <summary>
        /// Get/Set
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Get/Set
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces "Model,SerialNumber,Version,CalDate" with the explicit IVersion.Version value;
            // CalDate is formatted with the current culture.
            var sb = new StringBuilder();
            sb.Append(Model);
            sb.Append(",");
            sb.Append(SerialNumber);
            sb.Append(",");
            sb.Append(((IVersion)this).Version);
            sb.Append(",");
            sb.Append(CalDate);
            return sb.ToString();
        }
    }
}
