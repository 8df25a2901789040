using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using alroVel.Api;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvriNia.Tests.Caches
{
    public class JsonConvertorTests
    {
        [Fact]
        public void ReadsNumbersInvariantly_AndServerDatesWithoutZAsUtc()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                JObject json = (JObject)dravivioJsonConvertor.ParseJson("{\"n\":\"1.5\",\"d\":\"2024-05-01T10:00:00\",\"z\":{\"date\":\"2024-05-01T10:00:00Z\"}}");
                DateTime utc = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Utc);

                Assert.Equal(1.5, dravivioJsonConvertor.GetDouble(json, "n"));
                Assert.Equal("[1.5,2]", dravivioJsonConvertor.FormatArray(new[] { 1.5, 2 }));
                Assert.Equal("1.5", dravivioJsonConvertor.GetString(json, "n"));
                DateTime read = dravivioJsonConvertor.GetDateTime(json, "d");
                Assert.Equal((utc.ToLocalTime(), DateTimeKind.Local), (read, read.Kind));
                Assert.Equal(utc, dravivioJsonConvertor.GetDateTime(json, "z").ToUniversalTime());
                Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), dravivioJsonConvertor.GetDateTimeLocal(json, "d"));
                Assert.Equal(7, dravivioJsonConvertor.GetInt(json, "missing", 7));
                Assert.Equal("none", dravivioJsonConvertor.GetString(json, "missing", "none"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ParsesLists_AndBase64CompressedJson()
        {
            JObject dict = (JObject)dravivioJsonConvertor.ParseJson("{\"a\":{\"v\":1},\"b\":{\"v\":null},\"c\":{\"v\":3}}");
            Assert.Equal(new int?[] { 1, 3 }, dravivioJsonConvertor.ParseDictLikeList(dict,
                o => dravivioJsonConvertor.GetValue(o, "v") == null ? null : (int?)dravivioJsonConvertor.GetInt(o, "v")));

            string series = "[{\"meta\":{\"atributeid\":2,\"interval\":1},\"data\":[150,155.5]}]";
            MemoryStream compressed = new MemoryStream();
            using (GZipStream gzip = new GZipStream(compressed, CompressionLevel.Optimal, true))
                gzip.Write(Encoding.UTF8.GetBytes(series));

            JArray decoded = (JArray)dravivioJsonConvertor.ParseEncodedJson(Convert.ToBase64String(compressed.ToArray()));
            Assert.Equal(2, dravivioJsonConvertor.GetInt(decoded[0]["meta"], "atributeid"));
            Assert.Equal(155.5, dravivioJsonConvertor.GetDouble(decoded[0]["data"][1], null));
        }
    }
}
