// Stand-in for a Spirit USB instrument: the install package the PC writes to it. The blocks are kept in the
// folder's Received subfolder as Package_<guid>.zip; a block is accepted only at the end of what it holds.
using System.IO;

namespace ValbeLia.SpiritDeviceConnector.Instruments.DeviceConnection
{
    public partial class SpiritDevice
    {
        public const string PackageFilePrefix = "Package_";

        public bool PcPackageWrite(string guid, int offset, byte[] data)
        {
            Directory.CreateDirectory(Received);
            using (var file = new FileStream(Path.Combine(Received, PackageFilePrefix + guid + ".zip"),
                offset == 0 ? FileMode.Create : FileMode.OpenOrCreate))
            {
                if (file.Length != offset)
                {
                    return false;
                }

                file.Seek(offset, SeekOrigin.Begin);
                file.Write(data, 0, data.Length);
                return true;
            }
        }
    }
}
