/*
 * Downloads a URL into a file by writing to a sibling file with a .part suffix and moving it over
 * the target only after the whole body has arrived, so a failed transfer leaves the old file in
 * place. The file's write time is then set to the server's Last-Modified date. CheckFile and
 * InitByFile prepare the conditional-request validators from the state of the target file.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using alroVel.Api;

namespace alroVel.Downloader
{
    public class DownloaderToFileAsync : DownloaderAsync
    {
        private static readonly log4net.ILog log = dravivioLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        public DownloaderToFileAsync(string requestUri, string filePath) : this(CreateUri(requestUri), filePath) { }

        public DownloaderToFileAsync(Uri requestUri, string filePath) : base(requestUri)
        {
            Preconditions.CheckArgument(!String.IsNullOrEmpty(filePath), nameof(filePath));
            this.FilePath = filePath;
            // For example, cache/a.png is written to cache/a.png.part first.
            this.TmpFilePath = filePath + ".part";
            CreateOutStream = CreateFileStream;
        }

        public string FilePath { get; }
        public string TmpFilePath { get; }

        public override async Task<DownloaderResult> DownloadAsync()
        {
            var result = await base.DownloadAsync();
            var lastModified = this.LastModified;

            // After a 304 or an error the .part file is removed. A successful move keeps the
            // Downloaded result, while a failed move returns IOError.
            if (result.Status == DownloaderResultStatus.Downloaded)
                result = MoveTmpFile() ?? result;
            else
                DeleteTmpFile();

            // Also runs for a 304, so the existing file's write time follows the server date.
            if (!result.IsError && lastModified != null)
                SetFileTimeStamp(lastModified.Value);

            return result;
        }

        private FileStream CreateFileStream()
        {
            // FileMode.Create truncates any leftover .part file, and FileShare.None bars other
            // access while it is written.
            return new FileStream(TmpFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, true);
        }

        public void CheckFile()
        {
            // Without the target file a 304 would leave nothing on disk, so the request is made
            // unconditional.
            if (!File.Exists(FilePath))
            {
                this.ETag = null;
                this.LastModified = null;
            }
        }

        public void InitByFile()
        {
            // Fills LastModified from the file's write time only when no date is known yet.
            if (this.LastModified != null) return;

            try
            {
                var date = File.GetLastWriteTimeUtc(FilePath);
                this.LastModified = new DateTimeOffset(date);
            }
            catch (FileNotFoundException)
            {
                this.LastModified = null;
            }
            catch (Exception ex)
            {
                this.LastModified = null;
                log.Warn($"GetLastWriteTimeUtc failed for: {FilePath} ", ex);
            }
        }

        private void SetFileTimeStamp(DateTimeOffset lastModified)
        {
            try
            {
                File.SetLastWriteTimeUtc(FilePath, lastModified.UtcDateTime);
            }
            catch (Exception ex)
            {
                log.Warn($"SetLastWriteTimeUtc failed for: {FilePath} ", ex);
            }
        }

        /// <summary>
        /// Null when the file is in place, else the IOError to return.
        /// </summary>
        private DownloaderResult MoveTmpFile()
        {
            try
            {
                // File.Move fails if the destination exists, so the old file is deleted first.
                File.Delete(FilePath);
                File.Move(TmpFilePath, FilePath);
                return null;
            }
            catch (Exception ex)
            {
                log.Error($"MoveTmpFile failed for: {TmpFilePath}", ex);
                return DownloaderResult.CreateError(DownloaderResultStatus.IOError, ex.Message);
            }
        }

        private void DeleteTmpFile()
        {
            try
            {
                File.Delete(TmpFilePath);
            }
            catch (Exception ex)
            {
                log.Error($"DeleteTmpFile failed for: {TmpFilePath}", ex);
            }
        }
    }
}
