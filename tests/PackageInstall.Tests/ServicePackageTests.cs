/*
 * End-to-end check of the package flow through a started DeviceService. A package zip goes into
 * the service's install package folder, an instrument folder appears with a settings request, and
 * the test answers the offered settings with a download request. Progress is seen only through
 * files and an in-memory NLog target, which WaitFor polls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CylaRo;
using NLog;
using NLog.Targets;
using ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PackageInstall.Tests
{
	public class ServicePackageTests
	{
		[Fact]
		public void AudioStarPro2_asks_for_the_settings_and_downloads_a_package_through_the_service()
		{
			// An in-memory target keeps every message. It replaces LogManager.Configuration for
			// the whole process, which is why parallel runs are disabled.
			var log = new MemoryTarget { Layout = "${message}" };
			var config = new NLog.Config.LoggingConfiguration();
			config.AddRuleForAllLevels(log);
			LogManager.Configuration = config;

			// The service's own package folder: Program Files (x86) is empty under Mono, so it lies under the working directory.
			var packages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
				"ValbeLia", "IXTADOR Install Packages", "AudioStarPro2");
			Directory.CreateDirectory(packages);
			var zipPath = Path.Combine(packages, "asp2-test.zip");
			using (var folder = new PackageFolder())
			{
				// The zip is built in the temp folder, then copied over any file of the same name
				// in the service folder.
				File.Copy(folder.AddPackage("asp2-test.zip", "7d0c5a9e-1f31-4a4e-9a53-6f3c0c2b1a11", "2026-12-01T06:00:00", payloadSize: 100000), zipPath, true);
				Environment.SetEnvironmentVariable(SpiritDeviceSource.RootEnvironmentVariable, folder.Path);
				var service = new DeviceService();
				try
				{
					service.Start();
					// Waits until the service's package check has finished, so the package is
					// known before the instrument asks for settings.
					WaitFor(() => log.Logs.Contains("CheckForInstallPackages Task Exit"));

					// The instrument connects with its settings request in place.
					var staging = Directory.CreateDirectory(Path.Combine(folder.Path, "staging")).FullName;
					// The empty request file is in place before the folder is moved under its
					// product id, so the instrument appears with its request already there.
					File.WriteAllText(Path.Combine(staging, SpiritDevice.PackageSettingsRequestFile), "");
					var instrument = Path.Combine(folder.Path, "4008");
					Directory.Move(staging, instrument);
					var settingsFile = Path.Combine(instrument, "Received", SpiritDevice.PackageSettingsFile);
					WaitFor(() => File.Exists(settingsFile));
					var offered = XElement.Parse(File.ReadAllText(settingsFile)).Descendants("IxtadorPackageInstall").Single();

					File.WriteAllText(Path.Combine(instrument, SpiritDevice.PackageDownloadRequestFile),
						$"Id={offered.Element("Id").Value}\nFileName={offered.Element("FileName").Value}");
					var transferLog = Path.Combine(instrument, "Received", SpiritDevice.PackageTransferLogFile);
					WaitFor(() => File.Exists(transferLog) && File.ReadAllText(transferLog).Contains("TransferComplete"));

					// The transfer log records a settings response with 0, a download response
					// with the id, and a completed transfer with the id and 0.
					Assert.Equal(new[]
					{
						"SettingsResponse 0",
						"DownloadResponse 7d0c5a9e-1f31-4a4e-9a53-6f3c0c2b1a11",
						"TransferComplete 7d0c5a9e-1f31-4a4e-9a53-6f3c0c2b1a11 0"
					}, File.ReadAllLines(transferLog));
					Assert.Equal(File.ReadAllBytes(zipPath),
						File.ReadAllBytes(Path.Combine(instrument, "Received", "Package_7d0c5a9e-1f31-4a4e-9a53-6f3c0c2b1a11.zip")));
				}
				finally
				{
					service.Stop();
					// Removes the copied zip from the service's package folder.
					File.Delete(zipPath);
				}
			}
		}

		private static void WaitFor(Func<bool> condition)
		{
			var watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
				Thread.Sleep(50);
			}
		}
	}
}
