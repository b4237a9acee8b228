/*
 * Reads the service settings from an XML file into a Configuration object and writes them back
 * with XmlSerializer. Load remembers its path in a static field, and Save writes to that same
 * path, so Load has to run before Save. Both methods swallow every exception, so a bad file or a
 * failed write produces no error.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace CylaRo
	{
	[Serializable]
	public class Configuration
		{
		private string _version = "1.1";

		public string DevicePdfSettingsFolder { get; set; } = string.Empty;

		[XmlAttribute]
		public string Version
			{
			get => _version;
			set => _version = value;
			}

		public string Language { get; set; } = "en";

		private bool autoUpdateDateTime;
		public bool AutoUpdateDateTime
			{
			get => autoUpdateDateTime;
			set => autoUpdateDateTime = value;
			}

		/// <summary>
		/// Static, so it is shared by every instance. Save always writes to the path passed to the
		/// most recent Load call, even when it is called on a different Configuration object.
		/// </summary>
		static string _xmlPath;
		public static Configuration Load(string path)
			{
			// A missing or unreadable file yields defaults; errors are swallowed.
			try
				{
				_xmlPath = path;
				if (!File.Exists(path))
					return new Configuration();

				using (var reader = new StreamReader(path))
					{
					var serializer = new XmlSerializer(typeof(Configuration));
					return (Configuration)serializer.Deserialize(reader);
					}
				}
			catch (Exception)
				{
				return new Configuration();
				}
			}


		/// <summary>
		/// do not use XmlTextWriter to ensure document is saved with UTF8 encoding
		/// </summary>
		public void Save()
			{
			try
				{
				var doc = new XmlDocument();
				var nav = doc.CreateNavigator();
				if (nav != null)
					{
					using (XmlWriter writer = nav.AppendChild())
						{
						var serializer = new XmlSerializer(typeof(Configuration));
						serializer.Serialize(writer, this);
						}
					}
				doc.Save(_xmlPath);
				}
			catch (Exception)
				{
				}
			}

		}
	}
