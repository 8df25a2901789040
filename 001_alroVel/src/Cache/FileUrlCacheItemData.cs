/*
 * Serialized form of one cache item for the JSON list file. Null properties are left out of the
 * JSON, and the JsonProperty names set the keys.
 */
using System;
using Newtonsoft.Json;

namespace alroVel.Cache
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class FileUrlCacheItemData
    {
        [JsonProperty("file")]
        public String File { get; set; }
        [JsonProperty("url")]
        public String Url { get; set; }
        [JsonProperty("eTag")]
        public String ETag { get; set; }
        [JsonProperty("lastModified")]
        public DateTime? LastModified { get; set; }
        [JsonProperty("lastAccess")]
        public DateTime LastAccess { get; set; }
    }
}
