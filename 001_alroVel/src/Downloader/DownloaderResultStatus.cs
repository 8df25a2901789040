/*
 * Outcomes a download can report: success, not modified, or an HTTP or I/O error.
 */
namespace alroVel.Downloader
{
    public enum DownloaderResultStatus
    {
        Downloaded,
        NotModified,
        HttpError,
        IOError,
    }
}
