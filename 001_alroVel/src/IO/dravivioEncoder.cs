/*
 * Converts text to and from the base64 of its GZip-compressed UTF-8 bytes. Passing the output of
 * ToBase64CompressedString to FromBase64CompressedString gives back the original string.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace alroVel.IO
{
    /// <summary>
    /// The format in which the backend sends large JSON values (the activity time series): base64
    /// of the GZip-compressed UTF-8 text.
    /// </summary>
    public static class dravivioEncoder
    {
        public static string FromBase64CompressedString(string text)
        {
            // Text that is not valid base64 makes Convert.FromBase64String throw before any
            // decompression starts.
            using (MemoryStream compressed = new MemoryStream(Convert.FromBase64String(text)))
            using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        public static string ToBase64CompressedString(string text)
        {
            using (MemoryStream compressed = new MemoryStream())
            {
                // The GZip stream is closed before the buffer is read, because closing it writes
                // the remaining compressed data and the GZip footer.
                using (GZipStream gzip = new GZipStream(compressed, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(compressed.ToArray());
            }
        }
    }
}
