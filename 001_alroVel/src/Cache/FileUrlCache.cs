/*
 * Keeps local copies of files downloaded from URLs in one directory, refreshing each on request
 * and pruning long-unused ones. Load reads the saved item list and then deletes entries not
 * accessed within cleanDelay. GetAsync refreshes an item, at most once per refreshDelay, and
 * returns its path. Item bookkeeping and persistence live in FileUrlCacheItems.
 */
using alroVel.Api;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace alroVel.Cache
{
    public class FileUrlCache
    {
        private readonly String dirPath;
        private readonly FileUrlCacheItems cacheItems;
        private TimeSpan refreshDelay;
        private TimeSpan cleanDelay;

        public FileUrlCache(String dirPath, TimeSpan refreshDelay, TimeSpan cleanDelay)
        {
            Preconditions.CheckArgumentNotNull(dirPath, nameof(dirPath));
            this.dirPath = dirPath;
            this.refreshDelay = refreshDelay;
            this.cleanDelay = cleanDelay;

            cacheItems = new FileUrlCacheItems(dirPath);
        }

        public void Load()
        {
            cacheItems.Load();
            Clean();
        }

        public async Task<String> GetAsync(String fileName, String url)
        {
            var item = cacheItems.GetOrCreate(fileName);
            await item.RefreshAsync(url, refreshDelay);
            return item.FilePath;
        }

        public async Task WaitRefreshAsync(String fileName)
        {
            await cacheItems.GetOrCreate(fileName).WaitRefreshAsync();
        }

        private void Clean()
        {
            // Example: with a cleanDelay of 30 days, an item last accessed 40 days ago falls
            // before the cutoff, so its file is deleted and its entry dropped.
            var cleanTime = DateTime.UtcNow - cleanDelay;
            var expiredItems = cacheItems.GetAll().Where(i => i.LastAccessedBefore(cleanTime)).ToList();
            foreach (var item in expiredItems)
            {
                File.Delete(item.FilePath);
            }
            cacheItems.RemoveAll(expiredItems.Select(i => i.FileName));
        }
    }
}
