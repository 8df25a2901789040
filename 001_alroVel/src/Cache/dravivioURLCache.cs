/*
 * Maps URLs to numbered cache items in a working directory and keeps the list in urlList.xml
 * there. URLs are lowercased for every key and lookup, so they match case-insensitively. The
 * constructor loads the saved list, drops entries whose file is gone, deletes the files of those
 * marked for deletion, then saves the pruned list in the background. Lookups create missing items
 * with a fresh ID. Every change to the set or to an item rewrites the list, and item updates are
 * also passed on through the URLUpdated weak event.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Cache;
using alroVel.IO;

namespace alroVel.Cache
{
    public class dravivioURLCache : dravivioEventRaiser
    {
        public static dravivioURLCache LastInstance
        {
            get
            {
                // Each constructor call replaces the instance, so this returns the most recently
                // created cache; before any is created it throws.
                if (_instance == null) { throw new System.NullReferenceException("dravivioURLCache.LastInstance not initialized"); }
                return _instance;
            }
        }
        static dravivioURLCache _instance;

        System.IO.DirectoryInfo workingDir;
        readonly string fileNameList;

        int nextFileNumber;

        public dravivioURLCache(System.IO.DirectoryInfo dir)
        {
            _instance = this;

            workingDir = dir;
            if (!workingDir.Exists) { workingDir.Create(); }

            urlList = new Dictionary<string, dravivioURLCacheItem>();

            fileNameList = workingDir.CreateFileName("urlList.xml");

            var urlListItemsList = dravivioFileLoader<List<dravivioURLCacheItem>>.LoadFromFile(fileNameList);
            if (urlListItemsList != null)
            {
                foreach (var item in urlListItemsList)
                {
                    item.Dir = workingDir;
                    // Entries whose file no longer exists are neither kept nor deleted, so they
                    // drop out of the list at the next save.
                    if (item.FileExists)
                    {
                        if (item.ShouldBeDeleted)
                        {
                            item.DeleteFile();
                        }
                        else
                        {
                            // A second entry with the same lowercased URL makes Add throw.
                            urlList.Add(item.URL.ToLower(), item);
                        }
                    }
                }
            }
            // Not awaited: the constructor returns while the pruned list is being written.
            SaveListAsync();
            foreach (var item in urlList.Values)
            {
                item.Updated += item_Updated;
            }
        }

        void item_Updated(dravivioURLCacheItem value)
        {
            SaveList();
            CallEvent(_URLUpdated, value);
        }

        /// <summary>
        /// Returns the next counter value not already used as an item ID; the counter starts at
        /// zero for each instance. With loaded IDs 1, 2 and 4, the first call skips 1 and 2 and
        /// returns 3, and the next call skips 4 and returns 5. The lock is reentrant, so
        /// GetItemForUrl can call this while holding it.
        /// </summary>
        int GetNextFileNumber()
        {
            lock (urlList)
            {
                nextFileNumber++;
                while (urlList.Values.Any(item => item.ID == nextFileNumber))
                {
                    nextFileNumber++;
                }
                return nextFileNumber;
            }
        }


        public void InvalidateURL(string url)
        {
            // Null or empty URLs are ignored; an unknown URL leaves the list unsaved.
            if (string.IsNullOrEmpty(url)) return;
            lock (urlList)
            {
                if (urlList.ContainsKey(url.ToLower()))
                {
                    urlList[url.ToLower()].Invalidate();
                    SaveList();
                }
            }
        }

        public event GenericValueAction<dravivioURLCacheItem> URLUpdated
        {
            add
            {
                _URLUpdated += value;
            }
            remove
            {
                _URLUpdated -= value;
            }
        }

        dravivioWeakEvent<GenericValueAction<dravivioURLCacheItem>> _URLUpdated;

        Dictionary<string, dravivioURLCacheItem> urlList = new Dictionary<string, dravivioURLCacheItem>();

        dravivioURLCacheItem GetItemForUrl(string url)
        {
            dravivioURLCacheItem item;
            lock (urlList)
            {
                item = urlList.GetValueOrDefault(url.ToLower());
                if (item != null) return item;

                // The ID is taken under the same lock that adds the item, so two new URLs never
                // get the same ID.
                item = new dravivioURLCacheItem(GetNextFileNumber(), url, workingDir);
                urlList.Add(url.ToLower(), item);
                
                item.Updated += item_Updated;
            }

            // Saved outside this lock; SaveList takes it again to write.
            SaveList();

            return item;
        }

        void SaveList()
        {
            List<dravivioURLCacheItem> items;
            // One save at a time, so concurrent saves neither clash on the file nor leave an older
            // list.
            lock (urlList)
            {
                items = new List<dravivioURLCacheItem>(urlList.Values);
                items.Sort((i1, i2) => i1.ID.CompareTo(i2.ID));
                dravivioFileLoader<List<dravivioURLCacheItem>>.SaveToFile(fileNameList, items);
            }
        }

        Task SaveListAsync()
        {
            return Task.Run((Action)SaveList);
        }

        public void UpdateImageDataForUrl(Image image, String url)
        {
            var item = GetItemForUrl(url);
            System.IO.MemoryStream memStream = new System.IO.MemoryStream();
            // The image is re-encoded as PNG whatever its source format and the bytes are handed
            // to the item, which is created if the URL has none.
            image.Save(memStream, System.Drawing.Imaging.ImageFormat.Png);
            memStream.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] data = null;
            using (memStream)
            {
                data = new System.IO.BinaryReader(memStream).ReadBytes((int)memStream.Length);
            }
            item.UpdateByLocalData(data);
            SaveList();
        }

        public void DeleteURL(string url)
        {
            dravivioURLCacheItem item;
            lock (urlList)
            {
                item = urlList.GetValueOrDefault(url.ToLower());
                if (item == null) return;

                item.DeleteFile();
                urlList.Remove(url.ToLower());
            }
            SaveList();
        }

        public byte[] GetData(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;

            // Asking for an unknown URL adds an entry with a new ID and saves the list before
            // fetching the data.
            var item = GetItemForUrl(url);
            return item.GetData();
        }

        public byte[] GetData(dravivioURLCacheItem item)
        {
            return item.GetData();
        }
    }
}
