/*
 * Downloads one URL with an HTTP GET into a stream supplied by CreateOutStream. It sends
 * If-None-Match and If-Modified-Since from ETag and LastModified, so an unchanged resource comes
 * back as 304. After each response the validators are updated from its headers. HTTP and I/O
 * failures are reported as a DownloaderResult rather than thrown. All instances share one
 * HttpClient that is created on first use.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using alroVel.Api;

namespace alroVel.Downloader
{
    public class DownloaderAsync
    {
        public DownloaderAsync(string requestUri) : this(CreateUri(requestUri)) { }

        public DownloaderAsync(Uri requestUri)
        {
            Preconditions.CheckArgumentNotNull(requestUri, nameof(requestUri));
            this.RequestUri = requestUri;
        }

        private static readonly log4net.ILog log = dravivioLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
        /// <summary>
        /// Lazy builds the client once, on first access, with the user agent header set for every
        /// request.
        /// </summary>
        private static System.Lazy<HttpClient> httpClient = new System.Lazy<HttpClient>(CreateHttpClient);
        public static HttpClient HttpClient => httpClient.Value;

        public Uri RequestUri { get; }

        public string ETag { get; set; }
        public DateTimeOffset? LastModified { get; set; }

        public Func<Stream> CreateOutStream { get; set; }
        public Stream OutStream { get; private set; }

        public virtual async Task<DownloaderResult> DownloadAsync()
        {
            Preconditions.CheckNotNull(CreateOutStream, nameof(CreateOutStream));
            // Cleared first, so an error before the stream opens logs "-" as the stream name.
            this.OutStream = null;

            try
            {
                var request = CreateRequest();
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                // into the output stream rather than buffered first.
                using (var response = await HttpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    var eTag = response.Headers.ETag?.Tag;
                    // Validators are taken from every response, including 304 and error responses,
                    // and are kept when the response lacks them.
                    if (eTag != null) this.ETag = eTag;
                    var lastModified = response.Content.Headers.LastModified;
                    if (lastModified != null) this.LastModified = lastModified;

                    if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
                        return DownloaderResult.CreateCached();

                    if (!response.IsSuccessStatusCode)
                    {
                        log.Error($"Cannot download: {RequestUri}, code: {(int)response.StatusCode}, reason: {response.ReasonPhrase}");
                        return DownloaderResult.CreateError(DownloaderResultStatus.HttpError, response.ReasonPhrase);
                    }

                    // The stream is created only for a success status and is disposed once the
                    // copy ends.
                    using (var outStream = CreateOutStream())
                    {
                        this.OutStream = outStream;
                        await response.Content.CopyToAsync(outStream);
                    }

                    return DownloaderResult.CreateDownloaded();
                }
            }
            catch (HttpRequestException ex)
            {
                // Network failures become an HttpError result; exceptions of other types than
                // these two propagate to the caller.
                log.Error($"HTTP error for {RequestUri}.", ex);
                return DownloaderResult.CreateError(DownloaderResultStatus.HttpError, ex.Message);
            }
            catch (IOException ex)
            {
                log.Warn($"Cannot write file: {GetOutStreamName()}", ex);
                return DownloaderResult.CreateError(DownloaderResultStatus.IOError, ex.Message);
            }
        }

        protected static Uri CreateUri(string requestUri)
        {
            Preconditions.CheckArgument(!String.IsNullOrEmpty(requestUri), nameof(requestUri));

            return new Uri(requestUri);
        }

        private static HttpClient CreateHttpClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.UserAgent.ParseAdd(dravivioUserAgentProvider.UserAgent);
            return client;
        }

        private HttpRequestMessage CreateRequest()
        {
            var request = new HttpRequestMessage(HttpMethod.Get, RequestUri);
            var headers = request.Headers;
            if (!String.IsNullOrEmpty(ETag))
            {
                // If the stored ETag is not a valid entity tag, TryParseAdd adds nothing and does
                // not throw.
                headers.IfNoneMatch.TryParseAdd(ETag);
            }
            // A null LastModified sends no If-Modified-Since header.
            headers.IfModifiedSince = LastModified;

            return request;
        }

        private string GetOutStreamName()
        {
            var stream = OutStream;
            if (stream == null)
                return "-";

            switch (stream)
            {
                case FileStream fs:
                    return fs.Name;
                default:
                    return stream.GetType().ToString();
            }
        }
    }
}
