using System;
using System.IO;
using System.Threading.Tasks;
using alroVel.Downloader;
using Xunit;

namespace EvriNia.Tests.Caches
{
    public class DownloaderTests : CacheTestBase
    {
        [Fact]
        public async Task DownloaderToFile_SwapsInThePartFile_ThenA304KeepsTheFile()
        {
            DateTime modified = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc);
            string url = Server.Add("/f", new LoopbackHttpServer.Resource { Body = Bytes(5000), LastModified = modified });
            string file = Path.Combine(Dir, "f");

            DownloaderToFileAsync first = new DownloaderToFileAsync(url, file);
            Assert.Equal(DownloaderResultStatus.Downloaded, (await first.DownloadAsync()).Status);
            Assert.Equal(Bytes(5000), File.ReadAllBytes(file));
            Assert.False(File.Exists(first.TmpFilePath));
            Assert.Equal(modified, File.GetLastWriteTimeUtc(file));

            // A new downloader takes Last-Modified from the file's time and gets a 304.
            Server.Resources["/f"].Body = Bytes(10);
            DownloaderToFileAsync second = new DownloaderToFileAsync(url, file);
            second.InitByFile();
            Assert.Equal(DownloaderResultStatus.NotModified, (await second.DownloadAsync()).Status);
            Assert.Equal(modified.ToString("R"), LastHeader("/f", "If-Modified-Since"));
            Assert.Equal(Bytes(5000), File.ReadAllBytes(file));
        }

        [Fact]
        public async Task DownloaderToFile_ErrorsKeepTheOldFile()
        {
            string file = Path.Combine(Dir, "f");
            File.WriteAllText(file, "old");

            DownloaderResult missing = await new DownloaderToFileAsync(Server.BaseUrl + "/missing", file).DownloadAsync();
            Assert.Equal(DownloaderResultStatus.HttpError, missing.Status);
            Assert.Equal("old", File.ReadAllText(file));
            Assert.False(File.Exists(file + ".part"));

            string url = Server.Add("/f", new LoopbackHttpServer.Resource { Body = Bytes(10) });
            DownloaderResult unwritable = await new DownloaderToFileAsync(url, Path.Combine(Dir, "no-dir", "f")).DownloadAsync();
            Assert.Equal(DownloaderResultStatus.IOError, unwritable.Status);
        }

        [Fact]
        public async Task Requests_CarryTheUserAgentWithTheWindowsVersion()
        {
            string url = Server.Add("/f", new LoopbackHttpServer.Resource { Body = Bytes(10) });
            await new DownloaderToFileAsync(url, Path.Combine(Dir, "f")).DownloadAsync();

            // Off Windows the registry can't be read and the version is left out.
            string pattern = OperatingSystem.IsWindows() ? @"^VT/1\.0 \(Windows NT \d+\.\d+\.\d+[^)]*\) WINDOWS/" : @"^VT/1\.0 \(Windows NT\) WINDOWS/";
            Assert.Matches(pattern, LastHeader("/f", "User-Agent"));
        }

        private static Task<bool> Finished(dravivioDownloader downloader)
        {
            TaskCompletionSource<bool> finished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            downloader.DownloadSuccess += d => finished.TrySetResult(true);
            downloader.DownloadFailed += d => finished.TrySetResult(false);
            return finished.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        [Fact]
        public async Task ResumableDownloader_AppendsTheRestToAPartialFile()
        {
            string url = Server.Add("/r", new LoopbackHttpServer.Resource { Body = Bytes(3000) });
            string file = Path.Combine(Dir, "r");
            File.WriteAllBytes(file, Bytes(3000)[..1200]);

            dravivioDownloaderToFile downloader = new dravivioDownloaderToFile(url, file, 0);
            Task<bool> finished = Finished(downloader);
            downloader.StartDownloading();
            Assert.True(await finished);

            Assert.Equal("bytes=1200-1099511627776", LastHeader("/r", "Range"));
            Assert.Equal(Bytes(3000), File.ReadAllBytes(file));
            Assert.Equal(3000, downloader.TotalSize);
        }

        [Fact]
        public async Task ResumableDownloader_PausesAndResumesWhereItStopped()
        {
            string url = Server.Add("/r", new LoopbackHttpServer.Resource { Body = Bytes(200 * 1024), ChunkSize = 2048, ChunkDelayMs = 10 });
            string file = Path.Combine(Dir, "r");
            dravivioDownloaderToFile downloader = new dravivioDownloaderToFile(url, file, 0);
            TaskCompletionSource<bool> paused = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            downloader.DownloadStatusChanged += d => { if (d.IsPaused) paused.TrySetResult(true); };
            Task<bool> finished = Finished(downloader);
            downloader.StartDownloading();

            await WaitUntil(() => downloader.CurrentSize > 0);
            downloader.Pause();
            await paused.Task.WaitAsync(TimeSpan.FromSeconds(10));
            await Task.Delay(200);  // the stopped transfer lets go of its state after the event
            Assert.InRange(downloader.CurrentSize, 1, 200 * 1024 - 1);
            Assert.Equal(downloader.CurrentSize, new FileInfo(file).Length);

            downloader.Resume();
            Assert.True(await finished);
            Assert.Equal(Bytes(200 * 1024), File.ReadAllBytes(file));
        }

        [Fact]
        public async Task ResumableDownloader_CancelReportsFailure()
        {
            string url = Server.Add("/r", new LoopbackHttpServer.Resource { Body = Bytes(200 * 1024), ChunkSize = 2048, ChunkDelayMs = 10 });
            dravivioDownloaderToFile downloader = new dravivioDownloaderToFile(url, Path.Combine(Dir, "r"), 0);
            Task<bool> finished = Finished(downloader);
            downloader.StartDownloading();

            await WaitUntil(() => downloader.CurrentSize > 0);
            downloader.CancelDownload();

            Assert.False(await finished);
            Assert.IsAssignableFrom<OperationCanceledException>(downloader.DownloadException);
        }
    }
}
