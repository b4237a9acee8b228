// Stand-in for a Spirit USB instrument, simulated from its folder (see README.md). The class is partial: each
// CommonInterfaceDefs.SpiritII interface it offers is implemented in a file of its own, and GetInterface<T>
// returns the instrument itself as that interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CommonInterfaceDefs.SpiritII;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    public partial class SpiritDevice : IPcControlMode, IFileHandler, IDeviceDiagnosticExports
    {
        public const string InfoFile = "Device.txt";
        public const string SessionFile = "Session.xml";
        public const string DiagnosticsFile = "Diagnostics.xml";
        public const string FilesFolder = "Files";
        public const string ReceivedFolder = "Received";
        public const string ClockFile = "Clock.txt";
        public const string CloudPrintFile = "CloudPrint.txt";
        public const string SessionRequest = "Session";

        private readonly SpiritDeviceSource _source;
        private string _sessionStamp;

        public SpiritDevice(SpiritDeviceSource source)
        {
            _source = source;
        }

        /// <summary>The instrument's folder: the product id in hex under the root folder.</summary>
        public string Folder => Path.Combine(SpiritDeviceSource.RootFolder, _source.ProductId.ToString("X4"));

        /// <summary>Where the instrument keeps what the PC writes to it.</summary>
        public string Received => Path.Combine(Folder, ReceivedFolder);

        /// <summary>The key=value lines of Device.txt, read when the instrument connects.</summary>
        public IDictionary<string, string> Info { get; private set; } =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string ProductName => Info.TryGetValue("ProductName", out var name) ? name : _source.ProductId.ToString("X4");

        public T GetInterface<T>() where T : class
        {
            if (typeof(T) == typeof(IIxtadorSecureCommunication) && !OffersSecureCommunication)
            {
                return null;
            }

            return this as T;
        }

        #region Connection

        internal IDictionary<string, string> Connect()
        {
            var info = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var infoPath = Path.Combine(Folder, InfoFile);
            if (File.Exists(infoPath))
            {
                foreach (var pair in ReadPairs(infoPath))
                {
                    info[pair.Key] = pair.Value;
                }
            }

            Info = info;
            _sessionStamp = SessionStamp();
            return info;
        }

        internal void Disconnect()
        {
            PcControlMode = PcControlMode.Detached;
            ResetSecureCommunication();
        }

        internal void SetClock(DateTime time)
        {
            Directory.CreateDirectory(Received);
            File.WriteAllText(Path.Combine(Received, ClockFile), time.ToString("o"));
        }

        #endregion

        #region Session

        /// <summary>The session on the instrument. While secure communication is on, the request must come AES
        /// encrypted (base64 of SessionRequest) and the session leaves AES encrypted (base64).</summary>
        internal string ReadSession(Func<string, string> encryptRequest, out bool encrypted)
        {
            encrypted = false;
            if (SecureCommActive && AesDecryptFromBase64(encryptRequest?.Invoke(SessionRequest)) != SessionRequest)
            {
                throw new CryptographicException("The instrument cannot read the session request.");
            }

            var path = Path.Combine(Folder, SessionFile);
            if (!File.Exists(path))
            {
                return null;
            }

            var text = File.ReadAllText(path);
            if (SecureCommActive)
            {
                encrypted = true;
                return AesEncryptToBase64(text);
            }

            return text;
        }

        internal void DeleteSession()
        {
            File.Delete(Path.Combine(Folder, SessionFile));
            _sessionStamp = null;
        }

        /// <summary>True once for each session file written since the last look.</summary>
        internal bool HasNewSession()
        {
            var stamp = SessionStamp();
            if (stamp == null || stamp == _sessionStamp)
            {
                _sessionStamp = stamp;
                return false;
            }

            _sessionStamp = stamp;
            return true;
        }

        private string SessionStamp()
        {
            var file = new FileInfo(Path.Combine(Folder, SessionFile));
            return file.Exists ? $"{file.LastWriteTimeUtc.Ticks}:{file.Length}" : null;
        }

        #endregion

        #region Requests

        /// <summary>Reads and removes a request file of key=value lines; null when there is none.</summary>
        internal List<KeyValuePair<string, string>> TakeRequest(string fileName)
        {
            var path = Path.Combine(Folder, fileName);
            if (!File.Exists(path))
            {
                return null;
            }

            var pairs = ReadPairs(path);
            File.Delete(path);
            return pairs;
        }

        private static List<KeyValuePair<string, string>> ReadPairs(string path)
        {
            return File.ReadAllLines(path)
                .Select(line => line.Split(new[] { '=' }, 2))
                .Where(parts => parts.Length == 2)
                .Select(parts => new KeyValuePair<string, string>(parts[0].Trim(), parts[1].Trim()))
                .ToList();
        }

        #endregion

        #region IPcControlMode

        public PcControlMode PcControlMode { get; set; }

        #endregion

        #region IFileHandler

        public string GetFolderPath(DirectoryLocation location)
        {
            return "\\Storage Card\\" + location;
        }

        public string[] GetFileNames(string folder)
        {
            var path = LocalPath(folder);
            return Directory.Exists(path)
                ? Directory.GetFiles(path).Select(Path.GetFileName).OrderBy(name => name).ToArray()
                : new string[0];
        }

        public byte[] GetFile(string path)
        {
            return File.ReadAllBytes(LocalPath(path));
        }

        /// <summary>An instrument path such as \Storage Card\log\a.txt, under the folder's Files subfolder.</summary>
        private string LocalPath(string devicePath)
        {
            var parts = devicePath.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            return Path.Combine(new[] { Folder, FilesFolder }.Concat(parts).ToArray());
        }

        #endregion

        #region IDeviceDiagnosticExports

        public string GetDeviceDiagnostics()
        {
            var path = Path.Combine(Folder, DiagnosticsFile);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        #endregion
    }
}
