/*
 * Downloads into a local file and resumes from the file's current length by appending to it.
 */
using System.IO;

namespace alroVel.Downloader
{
    public class dravivioDownloaderToFile : dravivioDownloader
    {
        FileInfo file;

        public dravivioDownloaderToFile(string fileURL, string localFilePath, long totalSize)
        {
            this.fileURL = fileURL;
            this.TotalSize = totalSize;

            file = new FileInfo(localFilePath);
            long startFrom = 0;
            if (file.Exists)
            {
                // An existing file's length becomes the start of the range request, so its bytes
                // are not fetched again. The totalSize passed in is replaced once a response
                // arrives.
                startFrom = file.Length;
            }
            currentSize = startFrom;
        }

        protected override Stream GetOutputStream()
        {
            var result = new FileStream(file.FullName, FileMode.Append, FileAccess.Write, FileShare.Read);
            result.Seek(0, SeekOrigin.End);
            return result;
        }

        public FileInfo LocalFile
        {
            get
            {
                return file;
            }
        }

    }
}
