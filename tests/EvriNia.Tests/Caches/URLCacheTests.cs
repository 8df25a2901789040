/*
 * Tests the URL cache against a loopback HTTP server. The first lookup returns null while a
 * background fetch fills the entry. Later lookups, and new cache instances over the same
 * directory, return the stored bytes without another request. Stale entries are refreshed, and old
 * entries have their files removed. Each test sets the served body, builds caches over the shared
 * test directory, and waits for the URLUpdated event before it checks the data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using alroVel;
using alroVel.Cache;
using Xunit;

namespace EvriNia.Tests.Caches
{
    /// <summary>
    /// The cache without its image part (System.Drawing runs on Windows only).
    /// </summary>
    public class URLCacheTests : CacheTestBase
    {
        private string Url => Server.BaseUrl + "/Img/A.png";

        private void SetBody(byte[] body)
        {
            Server.Add("/Img/A.png", new LoopbackHttpServer.Resource { Body = body });
        }

        private dravivioURLCache NewCache()
        {
            return new dravivioURLCache(new DirectoryInfo(Dir));
        }

        /// <summary>
        /// GetData gives the data at hand and fetches in the background; URLUpdated tells when the
        /// new data is there.
        /// </summary>
        private static async Task<byte[]> GetAndWaitUpdate(dravivioURLCache cache, string url)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming on the thread
            // that raises URLUpdated, which would otherwise run inside the cache's own event call.
            TaskCompletionSource<bool> updated = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            GenericValueAction<dravivioURLCacheItem> handler = item => updated.TrySetResult(true);
            // The handler is attached before GetData so that an update raised by the fetch this
            // call starts cannot be missed.
            cache.URLUpdated += handler;
            byte[] before = cache.GetData(url);
            // Throws a TimeoutException after ten seconds without an update, so the test fails
            // instead of hanging.
            await updated.Task.WaitAsync(TimeSpan.FromSeconds(10));
            cache.URLUpdated -= handler;
            return before;
        }

        [Fact]
        public async Task GetData_FetchesInTheBackground_AndKeepsTheDataAcrossRestarts()
        {
            SetBody(Bytes(100));
            dravivioURLCache cache = NewCache();

            Assert.Null(await GetAndWaitUpdate(cache, Url));
            Assert.Equal(Bytes(100), cache.GetData(Url));
            Assert.Same(cache, dravivioURLCache.LastInstance);

            Assert.Equal(Bytes(100), NewCache().GetData(Url));
            // The count of one request covers both instances, so the second cache answered without
            // fetching.
            Assert.Equal(1, RequestCount("/Img/A.png"));
        }

        [Fact]
        public async Task StaleEntriesAreRefreshed_AndOldOnesDeleted()
        {
            SetBody(Bytes(100));
            await GetAndWaitUpdate(NewCache(), Url);

            // Invalidate backdates the entry past the 24 h refresh time.
            SetBody(Bytes(50));
            dravivioURLCache cache = NewCache();
            cache.InvalidateURL(Url);
            // While the refresh runs, GetData still returns the old 100 bytes; only after
            // URLUpdated does it return the new 50-byte body.
            Assert.Equal(Bytes(100), await GetAndWaitUpdate(cache, Url));
            Assert.Equal(Bytes(50), cache.GetData(Url));

            string list = Path.Combine(Dir, "urlList.xml");
            List<dravivioURLCacheItem> items = dravivioFileLoader<List<dravivioURLCacheItem>>.LoadFromFile(list);
            // Backdating LastChange by 181 days in the saved list makes the next cache instance
            // remove the entry's file during construction, which the empty cachefile_* check
            // confirms.
            items[0].LastChange = DateTime.Now.AddDays(-181);
            dravivioFileLoader<List<dravivioURLCacheItem>>.SaveToFile(list, items);

            NewCache();
            Assert.Empty(Directory.GetFiles(Dir, "cachefile_*"));
        }
    }
}
