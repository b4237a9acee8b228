/*
 * Reads a whole file into memory or replaces a file's contents with the given bytes, passing each
 * call straight to File.ReadAllBytes or File.WriteAllBytes.
 */
using System.IO;

namespace ZALNERO.Common.Logic.Tools.IO
{
    /// <summary>
    /// Whole-file reads and writes.
    /// </summary>
    public static class StreamTools
    {
        public static byte[] ReadFile(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        public static void WriteFile(string fileName, byte[] data)
        {
            File.WriteAllBytes(fileName, data);
        }
    }
}
