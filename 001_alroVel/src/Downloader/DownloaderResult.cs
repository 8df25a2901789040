/*
 * Immutable outcome of a download: the factory methods set the status and, for errors only, the
 * message.
 */
using System;

namespace alroVel.Downloader
{
    public class DownloaderResult
    {
        public DownloaderResultStatus Status { get; private set; }
        /// <summary>
        /// HttpError and IOError count as errors; NotModified and Downloaded are both successes, so
        /// callers treat a 304 as a valid refresh.
        /// </summary>
        public bool IsError => Status == DownloaderResultStatus.HttpError || Status == DownloaderResultStatus.IOError;
        public String ErrorText { get; private set; }

        public static DownloaderResult CreateError(DownloaderResultStatus status, String errorText)
        {
            return new DownloaderResult() { Status = status, ErrorText = errorText };
        }

        public static DownloaderResult CreateCached()
        {
            return new DownloaderResult() { Status = DownloaderResultStatus.NotModified };
        }

        public static DownloaderResult CreateDownloaded()
        {
            return new DownloaderResult() { Status = DownloaderResultStatus.Downloaded };
        }
    }
}
