/*
 * Tracks one cached file and refreshes it with conditional HTTP downloads, remembering the ETag
 * and Last-Modified value of the last response. RefreshAsync lets one caller download at a time:
 * refreshEvent is reset while a download runs and set again afterwards, and every caller waits on
 * it first. A refresh that changes the stored ETag or date raises Changed so the owner can persist
 * the state, which ToSaveData and FromSaveData convert.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using alroVel.Downloader;
using alroVel.Threading;

namespace alroVel.Cache
{
    public class FileUrlCacheItem
    {
        private string eTag;
        private DateTime? lastModified;
        private DateTime lastAccess = DateTime.UtcNow;
        private DateTime lastRefresh = DateTime.MinValue;
        private Object refreshLock = new Object();
        private AsyncManualResetEvent refreshEvent = new AsyncManualResetEvent(true);

        public FileUrlCacheItem(String dirPath, String fileName)
        {
            FileName = fileName;
            FilePath = Path.Combine(dirPath, fileName);
        }

        public event TypedEventHandler<FileUrlCacheItem, Object> Changed;

        public String FileName { get; }
        public String FilePath { get; }

        public async Task RefreshAsync(String url, TimeSpan refreshDelay)
        {
            lastAccess = DateTime.UtcNow;
            await WaitRefreshAsync();
            lock (refreshLock)
            {
                // Skips the download if the last successful refresh is within refreshDelay. With a
                // delay of 10 minutes, a refresh at 12:00 and a call at 12:05, 12:00 is not before
                // 11:55, so it returns.
                if (lastRefresh >= DateTime.UtcNow - refreshDelay) return;
                // Another caller may have reset the event between the wait and this lock; that
                // caller does the download instead.
                if (!refreshEvent.IsSet) return;
                refreshEvent.Reset();
            }

            var changed = false;
            try
            {
                var downloader = new DownloaderToFileAsync(url, FilePath);
                downloader.ETag = eTag;
                downloader.LastModified = lastModified;
                // Stored validators are dropped if the file is missing, so the request is
                // unconditional and a 304 cannot leave the item without a file.
                downloader.CheckFile();
                var result = await downloader.DownloadAsync();

                // A failed download leaves lastRefresh unchanged, so the next call tries again;
                // the finally block still sets the event.
                if (result.IsError) return;

                lock (refreshLock)
                {
                    lastRefresh = DateTime.UtcNow;
                }

                var newEtag = downloader.ETag;
                if (newEtag != null && newEtag != eTag)
                {
                    eTag = newEtag;
                    changed = true;
                }

                var newLastModified = downloader.LastModified?.UtcDateTime;
                if (newLastModified != null)
                {
                    if (newLastModified != lastModified)
                    {
                        lastModified = newLastModified;
                        changed = true;
                    }
                }
            }
            finally
            {
                refreshEvent.Set();
            }

            // Raised after the event is set, so handlers run when no refresh is marked in
            // progress.
            if (changed) Changed?.Invoke(this, null);
        }

        public Task WaitRefreshAsync()
        {
            return refreshEvent.WaitAsync();
        }

        public bool LastAccessedBefore(DateTime time) => lastAccess < time;

        /// <summary>
        /// lastRefresh stays at MinValue, so the first RefreshAsync after loading always contacts
        /// the server.
        /// </summary>
        public static FileUrlCacheItem FromSaveData(String dirPath, FileUrlCacheItemData data)
        {
            return new FileUrlCacheItem(dirPath, data.File)
            {
                eTag = data.ETag,
                lastModified = data.LastModified,
                lastAccess = data.LastAccess,
            };
        }

        public FileUrlCacheItemData ToSaveData()
        {
            return new FileUrlCacheItemData()
            {
                File = FileName,
                ETag = eTag,
                LastModified = lastModified,
                LastAccess = lastAccess,
            };
        }
    }
}
