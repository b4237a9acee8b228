/*
 * A temporary folder for package zips, created in the constructor and deleted with all its
 * contents on Dispose. AddPackage writes a password-protected zip holding a package.xml with the
 * given id and timestamp and a firmware.bin of random bytes, and returns the zip's path.
 */
using System;
using System.IO;
using Ionic.Zip;

namespace PackageInstall.Tests
{
	/// <summary>A temporary package folder that tests fill with package zips.</summary>
	internal sealed class PackageFolder : IDisposable
	{
		/// <summary>
		/// The tests pass this same password to the loader, so zips saved with it are readable.
		/// </summary>
		public const string Password = "<ASP2-ZIP-PASSWORD>";

		public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));

		public PackageFolder() => Directory.CreateDirectory(Path);

		public string AddPackage(string zipName, string id, string timeStamp, string password = Password, int payloadSize = 5)
		{
			var zipPath = System.IO.Path.Combine(Path, zipName);
			using (var zip = new ZipFile())
			{
				zip.Password = password;
				zip.AddEntry("package.xml",
					$"<IxtadorPackageInstall><Id>{id}</Id><TimeStamp>{timeStamp}</TimeStamp></IxtadorPackageInstall>");
				var payload = new byte[payloadSize];
				// Seeding Random with the size makes the payload repeat for a given size on every
				// run.
				new Random(payloadSize).NextBytes(payload);
				zip.AddEntry("firmware.bin", payload);
				zip.Save(zipPath);
			}

			return zipPath;
		}

		public void Dispose() => Directory.Delete(Path, true);
	}
}
