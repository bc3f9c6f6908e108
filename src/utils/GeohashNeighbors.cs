/*
 * Finds geohash cells next to a given cell and derives a short topic prefix from a location.
 * GetAdjacent steps one cell north, south, east or west using lookup tables, and recurses into the
 * parent cell when the step crosses the parent's edge. GetNeighbours and GetNeighboursBigger build
 * on it to gather a 3×3 and a 5×5 block of cells around a center, keyed by compass names.
 */
using System.Collections.Generic;
using com.draconianmarshmallows.geofire;
using com.draconianmarshmallows.geofire.core;
using Mapbox.Utils;

namespace chat.utils
{
    public static class GeohashNeighbors
    {
        /// <summary>
        /// Geohash base32 alphabet; the position found in a neighbour table is turned back into a
        /// character through this string.
        /// </summary>
        private static readonly string base32 = "0123456789bcdefghjkmnpqrstuvwxyz";

        public static string GetGeoHashTopicPrefix(GeoLocation location)
        {
            GeoHash geo_hash = new GeoHash(location);
            // Keeps the first six characters as the prefix; Substring throws if the library's hash
            // string is shorter than that.
            return geo_hash.getGeoHashString().Substring(0, 6);
        }

        /// <summary>
        /// Gets the adjacent.
        /// </summary>
        /// <param name="geohash">Geohash.</param>
        /// <param name="direction">direction must be one of "n", "s", "e", "w"</param>
        public static string GetAdjacent(string geohash, string direction)
        {
            // Lower-casing lets upper-case input match the lower-case tables.
            geohash = geohash.ToLower();
            direction = direction.ToLower();
            if (geohash.Length == 0)
                throw new System.ArgumentException("Invalid geohash", geohash);

            if ("nsew".IndexOf(direction) == -1)
                throw new System.ArgumentException("Invalid direction", direction);

            var neighbour = new Dictionary<string, string[]>();
            // Each direction maps to two strings, one per grid layout. A character's position in
            // the chosen string is the base32 index of the character one cell over in that
            // direction.
            neighbour.Add("n", new string[] { "p0r21436x8zb9dcf5h7kjnmqesgutwvy", "bc01fg45238967deuvhjyznpkmstqrwx" });
            neighbour.Add("s", new string[] { "14365h7k9dcfesgujnmqp0r2twvyx8zb", "238967debc01fg45kmstqrwxuvhjyznp" });
            neighbour.Add("e", new string[] { "bc01fg45238967deuvhjyznpkmstqrwx", "p0r21436x8zb9dcf5h7kjnmqesgutwvy" });
            neighbour.Add("w", new string[] { "238967debc01fg45kmstqrwxuvhjyznp", "14365h7k9dcfesgujnmqp0r2twvyx8zb" });

            var border = new Dictionary<string, string[]>();
            // Border strings list the characters lying on the edge of their parent cell in each
            // direction; stepping from one of them leaves the parent.
            border.Add("n", new string[] { "prxz", "bcfguvyz" });
            border.Add("s", new string[] { "028b", "0145hjnp" });
            border.Add("e", new string[] { "bcfguvyz", "prxz" });
            border.Add("w", new string[] { "0145hjnp", "028b" });

            // Splits the cell into its parent (all but the last character) and its last character,
            // which is the only one changed unless a border is crossed.
            var last_character = geohash.Substring(geohash.Length - 1);
            var parent = geohash.Substring(0, geohash.Length - 1);

            // Geohash characters alternate between two grid layouts, so even-length hashes use the
            // first string of each table pair and odd-length ones the second.
            var typeIndex = geohash.Length % 2;

            // check for edge cases
            if (border[direction][typeIndex].IndexOf(last_character) != -1 && parent != string.Empty)
                parent = GetAdjacent(parent, direction);

            // If the last character sat on its parent's border, the parent has already been
            // replaced by its own neighbour, so the step carries into the next parent cell. A
            // one-character hash has an empty parent, and only the table lookup applies.
            return parent + base32[neighbour[direction][typeIndex].IndexOf(last_character)];
        }

        /// <summary>
        /// Get the geohash neighbours.
        /// </summary>
        /// <param name="geohash">Geohash.</param>
        /// <returns>
        /// Associative array of the 8 neighbours surrounding the given geohash.
        /// </returns>
        public static Dictionary<string, string> GetNeighbours(string geohash)
        {
            // Each diagonal is reached in two steps, first north or south, then east or west. The
            // result holds nine entries, the center included under "center".
            var neighbours = new Dictionary<string, string>();
            neighbours.Add("center", geohash);
            neighbours.Add("n", GetAdjacent(geohash, "n"));
            neighbours.Add("ne", GetAdjacent(GetAdjacent(geohash, "n"), "e"));
            neighbours.Add("e", GetAdjacent(geohash, "e"));
            neighbours.Add("se", GetAdjacent(GetAdjacent(geohash, "s"), "e"));
            neighbours.Add("s", GetAdjacent(geohash, "s"));
            neighbours.Add("sw", GetAdjacent(GetAdjacent(geohash, "s"), "w"));
            neighbours.Add("w", GetAdjacent(geohash, "w"));
            neighbours.Add("nw", GetAdjacent(GetAdjacent(geohash, "n"), "w"));
            return neighbours;
        }
        public static Dictionary<string, string> GetNeighboursBigger(string geohash)
        {
            var neighbours = new Dictionary<string, string>();
            neighbours.Add("center", geohash);
            neighbours.Add("n", GetAdjacent(geohash, "n"));
            neighbours.Add("ne", GetAdjacent(GetAdjacent(geohash, "n"), "e"));
            neighbours.Add("e", GetAdjacent(geohash, "e"));
            neighbours.Add("se", GetAdjacent(GetAdjacent(geohash, "s"), "e"));
            neighbours.Add("s", GetAdjacent(geohash, "s"));
            neighbours.Add("sw", GetAdjacent(GetAdjacent(geohash, "s"), "w"));
            neighbours.Add("w", GetAdjacent(geohash, "w"));
            neighbours.Add("nw", GetAdjacent(GetAdjacent(geohash, "n"), "w"));

            // Extends the 3×3 block to 5×5 by stepping once more outward from the eight ring
            // cells. The sixteen added keys cover the outer ring, with corner keys such as "nene"
            // two steps diagonally from the center, for 25 entries in all.
            neighbours.Add("nn", GetAdjacent(neighbours["n"], "n"));
            neighbours.Add("nne", GetAdjacent(neighbours["ne"], "n"));
            neighbours.Add("nene", GetAdjacent(GetAdjacent(neighbours["ne"], "n"), "e"));

            neighbours.Add("ene", GetAdjacent(neighbours["ne"], "e"));
            neighbours.Add("ee", GetAdjacent(neighbours["e"], "e"));
            neighbours.Add("ese", GetAdjacent(neighbours["se"], "e"));
            neighbours.Add("sese", GetAdjacent(GetAdjacent(neighbours["se"], "s"), "e"));

            neighbours.Add("sse", GetAdjacent(neighbours["se"], "s"));
            neighbours.Add("ss", GetAdjacent(neighbours["s"], "s"));
            neighbours.Add("ssw", GetAdjacent(neighbours["sw"], "s"));
            neighbours.Add("swsw", GetAdjacent(GetAdjacent(neighbours["sw"], "s"), "w"));

            neighbours.Add("wsw", GetAdjacent(neighbours["sw"], "w"));
            neighbours.Add("ww", GetAdjacent(neighbours["w"], "w"));
            neighbours.Add("wnw", GetAdjacent(neighbours["nw"], "w"));
            neighbours.Add("nwnw", GetAdjacent(GetAdjacent(neighbours["nw"], "n"), "w"));

            neighbours.Add("nnw", GetAdjacent(neighbours["nw"], "n"));
            return neighbours;
        }
    }
}
