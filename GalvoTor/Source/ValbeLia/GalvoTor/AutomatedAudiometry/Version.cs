/*
 * Stores a model, serial number, version string and calibration date, and joins them into one
 * comma-separated line.
 */
using System;
using System.Linq;
using System.Text;
using ValbeLia.Source.ValbeLia.AutomatedAudiometry;

namespace ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry
{
	public class Version : IVersion
	{
		public DateTime CalDate { get; set; }
		/// <summary>
		/// Implemented explicitly, so this value is reachable only through an IVersion reference,
		/// which is why ToString casts to read it.
		/// </summary>
		string IVersion.Version { get; set; }
		public string SerialNumber { get; set; }
		public string Model { get; set; }

		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			result.Append(Model);
			result.Append(",");
			result.Append(SerialNumber);
			result.Append(",");
			result.Append(((IVersion)this).Version);
			result.Append(",");
			result.Append(CalDate);

			return result.ToString();
		}
	}
}
