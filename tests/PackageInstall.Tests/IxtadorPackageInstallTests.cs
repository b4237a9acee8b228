/*
 * Tests IxtadorPackageInstall.LoadUpdateSettingsFromDirectory and IxtadorUpdateSettings.Serialize.
 * Each loading test fills a PackageFolder with password-protected zips whose package.xml carries
 * an id and a timestamp. It then checks the settings built from them: the machine name, one entry
 * for each readable zip, and null when nothing can be read.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace PackageInstall.Tests
{
	public class IxtadorPackageInstallTests
	{
		[Fact]
		public void LoadUpdateSettingsFromDirectory_ReadsEveryPackage()
		{
			using (var folder = new PackageFolder())
			{
				// Packages are added as b then a, and the assertions expect a first, so the result
				// does not keep creation order.
				folder.AddPackage("b.zip", "id-b", "2026-11-02T08:30:00");
				folder.AddPackage("a.zip", "id-a", "2026-10-01T12:00:00");

				var settings = IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(folder.Path, PackageFolder.Password);

				Assert.Equal(Environment.MachineName, settings.ComputerName);
				// FileName comes from the zip's own name, because package.xml holds only Id and
				// TimeStamp.
				Assert.Equal(new[] { "id-a", "id-b" }, settings.IxtadorUpdates.Select(p => p.Id));
				Assert.Equal(new[] { "a.zip", "b.zip" }, settings.IxtadorUpdates.Select(p => p.FileName));
				// The timestamp text is parsed into a DateTime; index 1 is b.zip.
				Assert.Equal(new DateTime(2026, 11, 2, 8, 30, 0), settings.IxtadorUpdates[1].TimeStamp);
			}
		}

		[Fact]
		public void LoadUpdateSettingsFromDirectory_NoPackage_ReturnsNull()
		{
			using (var folder = new PackageFolder())
			{
				Assert.Null(IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(folder.Path, PackageFolder.Password));
				// A folder that does not exist also gives null rather than an exception.
				Assert.Null(IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(folder.Path + "-missing", PackageFolder.Password));
			}
		}

		[Fact]
		public void LoadUpdateSettingsFromDirectory_WrongPassword_SkipsPackage()
		{
			using (var folder = new PackageFolder())
			{
				// A zip with another password is skipped instead of failing the load; with nothing
				// else readable, the result is null.
				folder.AddPackage("other.zip", "id-x", "2026-10-01T12:00:00", "<TSP2-ZIP-PASSWORD>");
				Assert.Null(IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(folder.Path, PackageFolder.Password));

				folder.AddPackage("good.zip", "id-g", "2026-10-01T12:00:00");
				var settings = IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(folder.Path, PackageFolder.Password);
				Assert.Equal("id-g", settings.IxtadorUpdates.Single().Id);
			}
		}

		[Fact]
		public void Serialize_ListsComputerAndPackages()
		{
			var settings = new IxtadorUpdateSettings { ComputerName = "PC1" };
			settings.IxtadorUpdates.Add(new IxtadorPackageInstall { Id = "id-a", TimeStamp = new DateTime(2026, 10, 1, 12, 0, 0), FileName = "a.zip" });

			var xml = XElement.Parse(settings.Serialize());

			Assert.Equal("IxtadorUpdateSettings", xml.Name.LocalName);
			Assert.Equal("PC1", (string)xml.Element("ComputerName"));
			var package = xml.Element("IxtadorUpdates").Elements("IxtadorPackageInstall").Single();
			Assert.Equal("id-a", (string)package.Element("Id"));
			// TimeStamp is written in sortable form, with no fraction and no time zone.
			Assert.Equal("2026-10-01T12:00:00", (string)package.Element("TimeStamp"));
			Assert.Equal("a.zip", (string)package.Element("FileName"));
		}
	}
}
