/*
 * Tests PackageTransferHelper.WriteInstallPackageToDevice on a SpiritDeviceSource whose instrument
 * folder is placed under a PackageFolder through the root environment variable. The loaded
 * package's zip must arrive byte for byte in the device's Received folder as Package_ plus its id,
 * with result 0; a null package or a deleted zip gives 1.
 */
using System;
using System.IO;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using Xunit;

namespace PackageInstall.Tests
{
	public class PackageTransferHelperTests
	{
		[Fact]
		public void WriteInstallPackageToDevice_WritesTheZipToTheInstrument()
		{
			using (var folder = new PackageFolder())
			{
				// The variable is set before the source is created, so its device lives inside
				// this temporary folder.
				Environment.SetEnvironmentVariable(SpiritDeviceSource.RootEnvironmentVariable, Path.Combine(folder.Path, "instruments"));
				var device = new SpiritDeviceSource(0x0EEA, 0x4008, 4).Device;
				var zipPath = folder.AddPackage("asp2.zip", "id-a", "2026-10-01T12:00:00", payloadSize: 150000);
				var package = IxtadorPackageInstall.LoadUpdateSettingsFromDirectory(folder.Path, PackageFolder.Password).IxtadorUpdates[0];
				var helper = new PackageTransferHelper(device);

				Assert.Equal(0, helper.WriteInstallPackageToDevice(package, folder.Path));
				Assert.Equal(File.ReadAllBytes(zipPath), File.ReadAllBytes(Path.Combine(device.Received, "Package_id-a.zip")));

				// An unknown id or a package whose file is gone
				Assert.Equal(1, helper.WriteInstallPackageToDevice(null, folder.Path));
				File.Delete(zipPath);
				Assert.Equal(1, helper.WriteInstallPackageToDevice(package, folder.Path));
			}
		}
	}
}
