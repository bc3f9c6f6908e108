// Stand-in for Mapbox's bundled JSON library (Mapbox.Json, Mapbox.Json.Linq), part of the map
// renderer: plain stand-in. The app only imports these namespaces and calls nothing in them.

namespace Mapbox.Json
{
    public static class JsonConvert
    {
    }
}

namespace Mapbox.Json.Linq
{
    public static class JObject
    {
    }
}
