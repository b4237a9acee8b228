// Stand-in for the Spirit II instrument interfaces (CommonInterfaceDefs.SpiritII): install package transfer.
// Partial, so that the package writer's members can be added in a file of their own.
using System;

namespace CommonInterfaceDefs.SpiritII
{
    public partial interface IIxtadorPackageTransfer
    {
        /// <summary>The instrument asks for the install packages the PC offers.</summary>
        event Action DevicePackageSettingsRequest;

        /// <summary>The instrument asks for one package: its id and file name.</summary>
        event Action<string, string> DevicePackageDownloadRequest;

        void PcPackageSettingsResponse(int status, string settingsXml);

        void PcPackageDownloadResponse(string guid);

        void PcPackageTransferComplete(string guid, int result);
    }
}
