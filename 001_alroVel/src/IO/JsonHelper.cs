using Newtonsoft.Json;

namespace alroVel.IO
{
    /// <summary>
    /// Objects to and from JSON text (public fields and properties by their names).
    /// </summary>
    public static class JsonHelper
    {
        public static T LoadJsonFromString<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string SaveJsonToString(object data)
        {
            return JsonConvert.SerializeObject(data);
        }
    }
}
