// Stand-in for the Spirit II instrument interfaces (CommonInterfaceDefs.SpiritII): the install package write,
// which PackageInstall.PackageTransferHelper uses.
namespace CommonInterfaceDefs.SpiritII
{
    public partial interface IIxtadorPackageTransfer
    {
        /// <summary>Writes one block of the package file at offset; true when the instrument accepted it.</summary>
        bool PcPackageWrite(string guid, int offset, byte[] data);
    }
}
