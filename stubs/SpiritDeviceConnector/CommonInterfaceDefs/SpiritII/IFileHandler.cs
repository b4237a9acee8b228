// Stand-in for the Spirit II instrument interfaces (CommonInterfaceDefs.SpiritII): the instrument's file system.
namespace CommonInterfaceDefs.SpiritII
{
    public enum DirectoryLocation
    {
        User,
        Calibration
    }

    public interface IFileHandler
    {
        /// <summary>The instrument's path of a known folder, e.g. \Storage Card\User.</summary>
        string GetFolderPath(DirectoryLocation location);

        /// <summary>The names of the files in a folder of the instrument.</summary>
        string[] GetFileNames(string folder);

        /// <summary>The content of a file of the instrument.</summary>
        byte[] GetFile(string path);
    }
}
