/*
 * Abstract resumable downloader: it fetches fileURL with an HTTP range starting at currentSize and
 * appends the body to the stream a subclass supplies. Download runs the transfer on a long-running
 * task. A non-null _downloadCancelation marks a transfer in progress and is cleared when it ends.
 * Pause cancels the transfer but keeps currentSize so Resume continues from there, while
 * CancelDownload ends it as a failure. Progress and outcome are reported through the
 * DownloadSuccess, DownloadStatusChanged and DownloadFailed weak events.
 */
using alroVel.Api;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace alroVel.Downloader
{
    public abstract class dravivioDownloader : dravivioEventRaiser
    {
        const int READ_WINDOW_LENGTH = 1024;
        /// <summary>
        /// 1024^4 bytes, 1,099,511,627,776, which is the upper end of the requested range and the
        /// largest start position allowed.
        /// </summary>
        const long MAX_SIZE = 1024L * 1024 * 1024 * 1024;

        private static log4net.ILog log = dravivioLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
        public delegate void dravivioDownloadTaskAction(dravivioDownloader downloadTask);
        private dravivioWeakEvent<dravivioDownloadTaskAction> _DownloadSuccess;
        public event dravivioDownloadTaskAction DownloadSuccess
        {
            add
            {
                _DownloadSuccess += value;
            }
            remove
            {
                _DownloadSuccess -= value;
            }
        }
        private dravivioWeakEvent<dravivioDownloadTaskAction> _DownloadStatusChanged;
        public event dravivioDownloadTaskAction DownloadStatusChanged
        {
            add
            {
                _DownloadStatusChanged += value;
            }
            remove
            {
                _DownloadStatusChanged -= value;
            }
        }
        private dravivioWeakEvent<dravivioDownloadTaskAction> _DownloadFailed;
        public event dravivioDownloadTaskAction DownloadFailed
        {
            add
            {
                _DownloadFailed += value;
            }
            remove
            {
                _DownloadFailed -= value;
            }
        }

        protected long currentSize;
        public long CurrentSize
        {
            get
            {
                return currentSize;
            }
        }

        public long TotalSize { get; protected set; }

        protected string fileURL;

        private Exception _downloadException;

        private volatile bool paused;
        public bool IsPaused { get { return paused; } }

        private CancellationTokenSource _downloadCancelation;

        public Exception DownloadException
        {
            get { return _downloadException; }
        }

        protected abstract Stream GetOutputStream();

        /// <summary>
        /// With no transfer running, DownloadFailed is raised at once. Otherwise cancelling makes
        /// the running transfer raise it, since paused is false.
        /// </summary>
        public void CancelDownload()
        {
            if (_downloadCancelation != null)
            {
                _downloadCancelation.Cancel();
            }
            else
            {
                CallEvent(_DownloadFailed, this);
            }
        }

        public void Pause()
        {
            // Because paused is set before cancelling, the transfer reports only a status change
            // and keeps the bytes written so far.
            if (paused) return;
            paused = true;
            if (_downloadCancelation != null)
            {
                _downloadCancelation.Cancel();
            }
        }

        public void Resume()
        {
            if (!paused) return;
            paused = false;
            StartDownloading();
        }

        public void StartDownloading()
        {
            if (paused) return;

            Download();
            // Raised right after the task starts, not when data arrives.
            CallEvent(_DownloadStatusChanged, this);
        }

        private void Download()
        {
            // A second start is refused while the previous transfer has not yet cleared
            // _downloadCancelation, for example a Resume right after Pause.
            if (_downloadCancelation != null)
            {
                log.Warn("Previous download not finished yet.");
                return;
            }

            _downloadException = null;
            _downloadCancelation = new CancellationTokenSource();
            var ct = _downloadCancelation.Token;
            // DownloadAsync is async void, so this task ends at its first await and the transfer
            // continues with nothing waiting on it.
            var thread = new Task(() => { DownloadAsync(ct); }, ct, TaskCreationOptions.LongRunning);
            thread.Start();
        }

        private async void DownloadAsync(CancellationToken ct)
        {
            Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

            if (currentSize > MAX_SIZE)
            {
                log.Error($"Cannot download more than 1TB, url: {fileURL}");
                _downloadCancelation?.Dispose();
                _downloadCancelation = null;
                CallEvent(_DownloadSuccess, this);
                return;
            }

            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(new Uri(fileURL));
                request.UserAgent = dravivioUserAgentProvider.UserAgent;
                // Requests bytes from currentSize onward, so an existing partial file is continued
                // rather than restarted.
                request.AddRange(currentSize, MAX_SIZE);

                using (var response = await request.GetResponseAsync())
                using (var outputWriter = new BinaryWriter(GetOutputStream()))
                {
                    if (response.ContentLength < 0)
                    {
                        TotalSize = -1;
                    }
                    else
                    {
                        // With a range response the length covers only the remaining part: 1,000
                        // bytes held and 500 returned give a TotalSize of 1,500. An unknown length
                        // gives -1.
                        TotalSize = currentSize + response.ContentLength;
                    }

                    var responseSegmentedStream = response.GetResponseStream();
                    var responseSegmentedBuffer = new byte[READ_WINDOW_LENGTH];

                    int bytesRead = await responseSegmentedStream.ReadAsync(responseSegmentedBuffer, 0, responseSegmentedBuffer.Length, ct);
                    long lastChangeBytesCount = currentSize;
                    while (bytesRead > 0)
                    {
                        outputWriter.Write(responseSegmentedBuffer, 0, bytesRead);

                        currentSize += bytesRead;
                        // Status events fire about every 512 KiB. When every read fills the
                        // 1,024-byte buffer, the 513th read passes 524,288 bytes since the last
                        // event.
                        if (currentSize - lastChangeBytesCount > 512 * 1024)
                        {
                            CallEvent(_DownloadStatusChanged, this);
                            lastChangeBytesCount = currentSize;
                        }
                        ct.ThrowIfCancellationRequested();

                        bytesRead = await responseSegmentedStream.ReadAsync(responseSegmentedBuffer, 0, responseSegmentedBuffer.Length, ct);
                    }
                }
            }
            catch (Exception e)
            {
                // A cancellation from Pause is not a failure: only the status changes, and
                // currentSize keeps the position for Resume.
                if (ct.IsCancellationRequested && paused)
                {
                    CallEvent(_DownloadStatusChanged, this);
                    return;
                }

                _downloadException = e;
                CallEvent(_DownloadFailed, this);
                return;
            }
            finally
            {
                _downloadCancelation?.Dispose();
                _downloadCancelation = null;
            }

            // A size mismatch is only logged and success is still reported. With an unknown length
            // the check is skipped.
            if (TotalSize >= 0 && currentSize != TotalSize)
            {
                log.Error($"Wrong TotalSize, url: {fileURL}, current: {currentSize}, total: {TotalSize}");
            }
            CallEvent(_DownloadSuccess, this);
        }
    }
}
