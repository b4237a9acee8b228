using System;
using System.IO;
using CommonInterfaceDefs.SpiritII;
using NLog;

namespace PackageInstall
{
	/// <summary>
	/// Writes an install package's zip file to the instrument in blocks.
	/// </summary>
	public class PackageTransferHelper
	{
		/// <summary>The results reported with PcPackageTransferComplete.</summary>
		private const int Success = 0;
		private const int PackageNotFound = 1;
		private const int WriteRefused = 2;

		private const int BlockSize = 64 * 1024;

		private static readonly Logger Log = LogManager.GetCurrentClassLogger();

		private readonly IIxtadorPackageTransfer _packageTransfer;

		public PackageTransferHelper(IIxtadorPackageTransfer packageTransfer)
		{
			_packageTransfer = packageTransfer;
		}

		/// <summary>
		/// Writes the package's file in folder to the instrument; returns 0 on success, 1 when the package or its
		/// file is not there, 2 when the instrument refuses a block.
		/// </summary>
		public int WriteInstallPackageToDevice(IxtadorPackageInstall package, string folder)
		{
			var path = package == null ? null : Path.Combine(IxtadorPackageInstall.LocalPath(folder), package.FileName);
			if (path == null || !File.Exists(path))
			{
				Log.Warn($"Install package {package?.Id} not found in {folder}");
				return PackageNotFound;
			}

			using (var stream = File.OpenRead(path))
			{
				var block = new byte[BlockSize];
				int offset = 0, count;
				while ((count = stream.Read(block, 0, block.Length)) > 0)
				{
					var data = new byte[count];
					Array.Copy(block, data, count);
					if (!_packageTransfer.PcPackageWrite(package.Id, offset, data))
					{
						Log.Warn($"The instrument refused install package {package.Id} at offset {offset}");
						return WriteRefused;
					}

					offset += count;
				}

				Log.Info($"Install package {package.Id} ({offset} bytes) written to the device");
				return Success;
			}
		}
	}
}
