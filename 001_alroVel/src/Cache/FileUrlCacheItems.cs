/*
 * Holds the cache items of one directory in a dictionary keyed by file name, and saves their state
 * as JSON to _cache.json there. All dictionary access is under a lock on the dictionary. Adding or
 * removing items, or a Changed event from any held item, calls TriggerSave, which runs the save
 * callback on the thread pool. SaveAsync copies the state under the lock and writes the file
 * outside it.
 */
using alroVel.Api;
using alroVel.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace alroVel.Cache
{
    public class FileUrlCacheItems
    {
        public const String ListFileName = "_cache.json";
        private readonly String dirPath;
        private readonly String filePath;
        private readonly Dictionary<String, FileUrlCacheItem> items = new Dictionary<String, FileUrlCacheItem>();
        private readonly RefreshCallbackAsync saveCallback;

        public FileUrlCacheItems(String dirPath)
        {
            Preconditions.CheckArgument(!String.IsNullOrEmpty(dirPath), nameof(dirPath));
            this.dirPath = dirPath;
            this.filePath = Path.Combine(dirPath, ListFileName);
            saveCallback = new RefreshCallbackAsync(SaveAsync);
        }

        public FileUrlCacheItem GetOrCreate(String fileName)
        {
            Preconditions.CheckArgument(!String.IsNullOrEmpty(fileName), nameof(fileName));
            FileUrlCacheItem item;
            lock (items)
            {
                item = items.GetValueOrDefault(fileName);
                if (item != null) return item;
                item = new FileUrlCacheItem(dirPath, fileName);
                items.Add(fileName, item);
                // Subscribed so that refreshes which change the item's ETag or date get saved;
                // Remove and RemoveAll unsubscribe.
                item.Changed += Item_Changed;
            }
            // Only a newly created item triggers a save; returning an existing one does not.
            TriggerSave();
            return item;
        }

        public List<FileUrlCacheItem> GetAll()
        {
            lock (items)
            {
                return items.Values.ToList();
            }
        }

        public FileUrlCacheItem Remove(String fileName)
        {
            FileUrlCacheItem item;
            lock (items)
            {
                item = items.GetValueOrDefault(fileName);
                if (item != null)
                {
                    item.Changed -= Item_Changed;
                    items.Remove(fileName);
                }
            }
            // Saves even when no item had that name.
            TriggerSave();
            return item;
        }

        public void RemoveAll(IEnumerable<String> fileNames)
        {
            lock (items)
            {
                FileUrlCacheItem item;
                foreach (var fileName in fileNames)
                {
                    item = items.GetValueOrDefault(fileName);
                    if (item != null)
                    {
                        item.Changed -= Item_Changed;
                        items.Remove(fileName);
                    }
                }
            }
            // One save covers the whole batch; names that are not present are skipped.
            TriggerSave();
        }

        public void Load()
        {
            var listData = dravivioFileLoader<List<FileUrlCacheItemData>>.LoadJsonFromFile(filePath);
            // A null list leaves the set as it is, and loading itself triggers no save.
            if (listData == null) return;
            lock (items)
            {
                foreach (var itemData in listData)
                {
                    var item = FileUrlCacheItem.FromSaveData(dirPath, itemData);
                    item.Changed += Item_Changed;
                    // Dictionary.Add throws on a file name already present, including one listed
                    // twice in the file.
                    items.Add(itemData.File, item);
                }
            }
        }

        private void Item_Changed(FileUrlCacheItem sender, Object e)
        {
            TriggerSave();
        }

        public void TriggerSave()
        {
            // Not awaited: callers return before the file is written, and an exception from the
            // save stays in the task.
            Task.Run(saveCallback.Invoke);
        }

        private Task SaveAsync()
        {
            List<FileUrlCacheItemData> listData;
            lock (items)
            {
                // Sorted by file name, so each save writes the items in the same order.
                listData = items.Values.Select(i => i.ToSaveData()).OrderBy(d => d.File).ToList();
            }
            dravivioFileLoader<List<FileUrlCacheItemData>>.SaveJsonToFile(filePath, listData);
            return Task.CompletedTask;
        }
    }
}
