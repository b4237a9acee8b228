using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PackageInstall
{
	/// <summary>
	/// The install packages found for one device, as offered to the instrument.
	/// </summary>
	public class IxtadorUpdateSettings
	{
		public string ComputerName { get; set; }

		public List<IxtadorPackageInstall> IxtadorUpdates { get; set; } = new List<IxtadorPackageInstall>();

		/// <summary>
		/// The XML handed to the instrument in PcPackageSettingsResponse, without a declaration: the text is not
		/// UTF-16 once it leaves the PC.
		/// </summary>
		public string Serialize()
		{
			var namespaces = new XmlSerializerNamespaces();
			namespaces.Add(string.Empty, string.Empty);
			var text = new StringWriter();
			using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
			{
				new XmlSerializer(typeof(IxtadorUpdateSettings)).Serialize(writer, this, namespaces);
			}

			return text.ToString();
		}
	}
}
