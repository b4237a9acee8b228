/*
 * Tests the settings class: its static Load, its Save back to the loaded path, and the upgrade of
 * a version 1.0 file. Each test works in its own temp folder, which Dispose removes. WriteFile
 * writes a complete file with a given Version attribute. The 1.0 upgrade test also writes
 * serial-port values into the current user's registry under a fixed key and always deletes them in
 * finally, because the registry is shared between runs.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Microsoft.Win32;
using ValbeLia.GalvoTor.Settings;
using Xunit;

namespace GalvoTor.Tests
{
    /// <summary>
    /// GalvoTor's settings file: load, save and the upgrade of a 1.0 file.
    /// </summary>
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER from which a 1.0 upgrade reads the serial-port settings.
        /// </summary>
        private const string RegistryPath = @"SOFTWARE\ValbeLia\GalvoTor";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "GalvoTor.Tests." + Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string WriteFile(string version)
        {
            var path = Path.Combine(folder, "Configuration.xml");
            // The same three values are written for any version, so only the Version attribute
            // decides whether Load upgrades the file.
            File.WriteAllText(path,
                $"<?xml version=\"1.0\" encoding=\"utf-8\"?><Configuration Version=\"{version}\"><AutoUpdateDateTime>true</AutoUpdateDateTime>" +
                "<DevicePdfSettingsFolder>PdfTexts</DevicePdfSettingsFolder><Language>de</Language></Configuration>");
            return path;
        }

        [Fact]
        public void Load_ReadsTheFile()
        {
            var config = Configuration.Load(WriteFile("1.1"));

            Assert.True(config.AutoUpdateDateTime);
            Assert.Equal("PdfTexts", config.DevicePdfSettingsFolder);
            Assert.Equal("de", config.Language);
            Assert.Equal("1.1", config.Version);
        }

        [Fact]
        public void Load_MissingOrMalformedFile_GivesDefaults()
        {
            // A path that does not exist and a file cut off mid-element must both load as defaults
            // rather than throw.
            var missing = Configuration.Load(Path.Combine(folder, "missing.xml"));
            var malformedPath = Path.Combine(folder, "malformed.xml");
            File.WriteAllText(malformedPath, "<Configuration><Language>");
            var malformed = Configuration.Load(malformedPath);

            foreach (var config in new[] { missing, malformed })
            {
                Assert.False(config.AutoUpdateDateTime);
                Assert.Equal(string.Empty, config.DevicePdfSettingsFolder);
                // Defaults: automatic date update off, no PDF folder, English.
                Assert.Equal("en", config.Language);
            }
        }

        [Fact]
        public void Save_WritesVersion11AndTheValuesToTheLoadedPath()
        {
            var path = Path.Combine(folder, "Configuration.xml");
            // Loading a file that does not exist still remembers the path, so Save creates the
            // file there.
            var config = Configuration.Load(path);
            config.Language = "it";
            config.AutoUpdateDateTime = true;
            config.DevicePdfSettingsFolder = "Pdf";
            config.Save();

            // Save always writes version 1.1, whatever the loaded file said.
            Assert.Equal("1.1", XDocument.Load(path).Root.Attribute("Version").Value);
            var reloaded = Configuration.Load(path);
            Assert.Equal("it", reloaded.Language);
            Assert.True(reloaded.AutoUpdateDateTime);
            Assert.Equal("Pdf", reloaded.DevicePdfSettingsFolder);
        }

        /// <summary>
        /// Two cases. In the first, a manual port setting with COM7 stored is carried over. In the
        /// second, no values are present, so the manual flag is false and the port is empty.
        /// </summary>
        [Theory]
        [InlineData("True", "COM7", true, "COM7")]
        [InlineData(null, null, false, "")]
        public void Load_Version10_TakesTheSerialPortFromTheRegistryAndSavesAs11(string manual, string port, bool expectedManual, string expectedPort)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                // Clears values left from earlier runs. The false argument means that a value
                // which is absent is not an error.
                key.DeleteValue("ManuallySetSerialPort", false);
                key.DeleteValue("Ixtador61SerialPort", false);
                if (manual != null)
                {
                    key.SetValue("ManuallySetSerialPort", manual);
                    key.SetValue("Ixtador61SerialPort", port);
                }
            }

            try
            {
                var path = WriteFile("1.0");
                // Loading a 1.0 file upgrades it and writes it back as 1.1 at once, without any
                // call to Save.
                var config = Configuration.Load(path);

                Assert.Equal(expectedManual, config.Ixtador61ManualPortSetting);
                Assert.Equal(expectedPort, config.Ixtador61LastComPort);
                var saved = XDocument.Load(path).Root;
                Assert.Equal("1.1", saved.Attribute("Version").Value);
                // Values already in the file survive the rewrite.
                Assert.Equal("de", saved.Element("Language").Value);
            }
            finally
            {
                // Runs even when an assertion fails, so the next case starts without these values.
                using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    key.DeleteValue("ManuallySetSerialPort", false);
                    key.DeleteValue("Ixtador61SerialPort", false);
                }
            }
        }
    }
}
