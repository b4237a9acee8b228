using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Ionic.Zip;
using NLog;

namespace PackageInstall
{
	/// <summary>
	/// One install package: a password-protected zip file in a device's package folder. The zip holds its own
	/// description in the entry package.xml (Id and TimeStamp); FileName is the zip's name in the folder.
	/// </summary>
	public class IxtadorPackageInstall
	{
		private const string DescriptionEntryName = "package.xml";

		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		public string Id { get; set; }

		public DateTime TimeStamp { get; set; }

		public string FileName { get; set; }

		/// <summary>
		/// Reads every package zip in the folder. Returns null when the folder holds no readable package.
		/// </summary>
		public static IxtadorUpdateSettings LoadUpdateSettingsFromDirectory(string directory, string zipPassword)
		{
			directory = LocalPath(directory);
			if (!Directory.Exists(directory))
			{
				Log.Info($"Install package folder {directory} not found");
				return null;
			}

			var settings = new IxtadorUpdateSettings { ComputerName = Environment.MachineName };
			foreach (var zipFile in Directory.GetFiles(directory, "*.zip").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
			{
				try
				{
					settings.IxtadorUpdates.Add(ReadPackage(zipFile, zipPassword));
				}
				catch (Exception ex)
				{
					Log.Warn($"Install package {zipFile} could not be read: {ex.Message}");
				}
			}

			return settings.IxtadorUpdates.Any() ? settings : null;
		}

		/// <summary>
		/// The service names its package folders with backslashes; Mono's directory and File.Exists calls take them
		/// literally, so they become the platform's separator (no change on Windows).
		/// </summary>
		internal static string LocalPath(string path)
		{
			return path?.Replace('\\', Path.DirectorySeparatorChar);
		}

		private static IxtadorPackageInstall ReadPackage(string zipFile, string zipPassword)
		{
			using (var zip = ZipFile.Read(zipFile))
			{
				var entry = zip[DescriptionEntryName];
				if (entry == null)
				{
					throw new InvalidDataException($"{DescriptionEntryName} is missing");
				}

				using (var stream = new MemoryStream())
				{
					entry.ExtractWithPassword(stream, zipPassword);
					stream.Position = 0;
					var package = (IxtadorPackageInstall)new XmlSerializer(typeof(IxtadorPackageInstall)).Deserialize(stream);
					if (string.IsNullOrEmpty(package.Id))
					{
						throw new InvalidDataException($"{DescriptionEntryName} has no Id");
					}

					package.FileName = Path.GetFileName(zipFile);
					return package;
				}
			}
		}
	}
}
