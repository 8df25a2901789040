using System;
using System.IO;
using System.Threading.Tasks;
using alroVel.Cache;
using Xunit;

namespace EvriNia.Tests.Caches
{
    public class FileUrlCacheTests : CacheTestBase
    {
        private string AddFile()
        {
            return Server.Add("/a", new LoopbackHttpServer.Resource { Body = Bytes(5), ETag = "\"1\"" });
        }

        private FileUrlCache LoadCache(TimeSpan refreshDelay, TimeSpan cleanDelay)
        {
            FileUrlCache cache = new FileUrlCache(Dir, refreshDelay, cleanDelay);
            cache.Load();
            return cache;
        }

        [Fact]
        public async Task GetAsync_GivesTheLocalFile_DownloadedOncePerRefreshDelay()
        {
            string url = AddFile();
            FileUrlCache cache = LoadCache(TimeSpan.FromHours(1), TimeSpan.FromDays(1));

            string path = await cache.GetAsync("a", url);
            Assert.Equal(Path.Combine(Dir, "a"), path);
            Assert.Equal(Bytes(5), File.ReadAllBytes(path));

            await cache.GetAsync("a", url);
            Assert.Equal(1, RequestCount("/a"));
        }

        [Fact]
        public async Task GetAsync_AfterTheRefreshDelay_AsksWithTheETag_AndA304KeepsTheFile()
        {
            string url = AddFile();
            FileUrlCache cache = LoadCache(TimeSpan.Zero, TimeSpan.FromDays(1));
            string path = await cache.GetAsync("a", url);

            Server.Resources["/a"].Body = Bytes(9);
            await cache.GetAsync("a", url);
            Assert.Equal("\"1\"", LastHeader("/a", "If-None-Match"));
            Assert.Equal(Bytes(5), File.ReadAllBytes(path));

            Server.Resources["/a"].ETag = "\"2\"";
            await cache.GetAsync("a", url);
            Assert.Equal(Bytes(9), File.ReadAllBytes(path));
        }

        [Fact]
        public async Task Load_ReadsTheIndex_AndDropsEntriesUnusedForTheCleanDelay()
        {
            string url = AddFile();
            string path = await LoadCache(TimeSpan.FromHours(1), TimeSpan.FromDays(1)).GetAsync("a", url);
            string index = Path.Combine(Dir, FileUrlCacheItems.ListFileName);
            await WaitUntil(() => { try { return File.ReadAllText(index).Contains("\\\"1\\\""); } catch (IOException) { return false; } });

            await LoadCache(TimeSpan.Zero, TimeSpan.FromDays(1)).GetAsync("a", url);
            Assert.Equal("\"1\"", LastHeader("/a", "If-None-Match"));
            Assert.True(File.Exists(path));

            LoadCache(TimeSpan.Zero, TimeSpan.Zero);
            Assert.False(File.Exists(path));
        }
    }
}
