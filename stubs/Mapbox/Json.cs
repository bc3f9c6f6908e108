// Stand-in for Mapbox's bundled JSON library (Mapbox.Json, Mapbox.Json.Linq), part of the map
// renderer: plain stand-in. The app only imports these namespaces; each holds one small entry
// point that hands on to Newtonsoft.Json.

namespace Mapbox.Json
{
    public static class JsonConvert
    {
        public static string SerializeObject(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        public static T DeserializeObject<T>(string value)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(value);
        }
    }
}

namespace Mapbox.Json.Linq
{
    public static class JObject
    {
        public static Newtonsoft.Json.Linq.JObject Parse(string json)
        {
            return Newtonsoft.Json.Linq.JObject.Parse(json);
        }
    }
}
