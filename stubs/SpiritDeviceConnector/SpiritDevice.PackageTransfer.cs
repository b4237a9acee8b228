// Stand-in for a Spirit USB instrument: its install package requests. The instrument asks when a user or a test
// asks it to: the file PackageSettingsRequest.txt, or PackageDownloadRequest.txt with the lines Id=<guid> and
// FileName=<name>, in the instrument's folder (or RequestPackageSettings / RequestPackageDownload). What the PC
// answers is kept in the folder's Received subfolder.
using System;
using System.IO;
using System.Linq;
using CommonInterfaceDefs.SpiritII;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    public partial class SpiritDevice : IIxtadorPackageTransfer
    {
        public const string PackageSettingsRequestFile = "PackageSettingsRequest.txt";
        public const string PackageDownloadRequestFile = "PackageDownloadRequest.txt";
        public const string PackageSettingsFile = "PackageSettings.xml";
        public const string PackageTransferLogFile = "PackageTransfer.txt";

        public event Action DevicePackageSettingsRequest;

        public event Action<string, string> DevicePackageDownloadRequest;

        public void RequestPackageSettings()
        {
            DevicePackageSettingsRequest?.Invoke();
        }

        public void RequestPackageDownload(string guid, string fileName)
        {
            DevicePackageDownloadRequest?.Invoke(guid, fileName);
        }

        /// <summary>Keeps the settings in Received\PackageSettings.xml, and logs the status.</summary>
        public void PcPackageSettingsResponse(int status, string settingsXml)
        {
            Directory.CreateDirectory(Received);
            File.WriteAllText(Path.Combine(Received, PackageSettingsFile), settingsXml ?? string.Empty);
            LogPackageTransfer($"SettingsResponse {status}");
        }

        public void PcPackageDownloadResponse(string guid)
        {
            LogPackageTransfer($"DownloadResponse {guid}");
        }

        public void PcPackageTransferComplete(string guid, int result)
        {
            LogPackageTransfer($"TransferComplete {guid} {result}");
        }

        /// <summary>One line per answer in Received\PackageTransfer.txt.</summary>
        private void LogPackageTransfer(string line)
        {
            lock (_cryptoLock)
            {
                Directory.CreateDirectory(Received);
                File.AppendAllText(Path.Combine(Received, PackageTransferLogFile), line + Environment.NewLine);
            }
        }

        /// <summary>Raises the requests whose files a user or a test has put in the instrument's folder.</summary>
        internal void CheckRequests()
        {
            if (TakeRequest(PackageSettingsRequestFile) != null)
            {
                RequestPackageSettings();
            }

            var download = TakeRequest(PackageDownloadRequestFile);
            if (download != null)
            {
                RequestPackageDownload(download.FirstOrDefault(p => p.Key == "Id").Value,
                    download.FirstOrDefault(p => p.Key == "FileName").Value);
            }
        }
    }
}
