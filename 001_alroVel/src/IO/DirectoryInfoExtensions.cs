using System.IO;

namespace alroVel.IO
{
    public static class DirectoryInfoExtensions
    {
        /// <summary>
        /// Full path of the file with the given name in the directory.
        /// </summary>
        public static string CreateFileName(this DirectoryInfo dir, string fileName)
        {
            return Path.Combine(dir.FullName, fileName);
        }

        public static FileInfo CreateFileInfo(this DirectoryInfo dir, string fileName)
        {
            return new FileInfo(dir.CreateFileName(fileName));
        }
    }
}
