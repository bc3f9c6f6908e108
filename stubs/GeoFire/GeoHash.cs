// Stand-in for the GeoFire port for Unity (com.draconianmarshmallows.geofire.core.GeoHash):
// standard base32 geohash encoding.
using System;
using System.Text;

namespace com.draconianmarshmallows.geofire.core
{
    public class GeoHash
    {
        private const int DEFAULT_PRECISION = 10;
        private const int MAX_PRECISION = 22;
        private const string BASE32 = "0123456789bcdefghjkmnpqrstuvwxyz";

        private readonly string geoHash;

        public GeoHash(GeoLocation location) : this(location.latitude, location.longitude, DEFAULT_PRECISION)
        {
        }

        /// <summary>
        /// Halves the longitude and latitude ranges in turn (longitude first), one bit per halving,
        /// five bits per character.
        /// </summary>
        public GeoHash(double latitude, double longitude, int precision)
        {
            if (precision < 1 || precision > MAX_PRECISION)
            {
                throw new ArgumentException("Precision of GeoHash must be between 1 and " + MAX_PRECISION);
            }
            if (!GeoLocation.coordinatesValid(latitude, longitude))
            {
                throw new ArgumentException("Not a valid geo location: " + latitude + ", " + longitude);
            }
            double latMin = -90, latMax = 90, lonMin = -180, lonMax = 180;
            bool lonBit = true;
            int bits = 0, value = 0;
            var hash = new StringBuilder(precision);
            while (hash.Length < precision)
            {
                value <<= 1;
                if (lonBit)
                {
                    double mid = (lonMin + lonMax) / 2;
                    if (longitude >= mid)
                    {
                        value |= 1;
                        lonMin = mid;
                    }
                    else
                    {
                        lonMax = mid;
                    }
                }
                else
                {
                    double mid = (latMin + latMax) / 2;
                    if (latitude >= mid)
                    {
                        value |= 1;
                        latMin = mid;
                    }
                    else
                    {
                        latMax = mid;
                    }
                }
                lonBit = !lonBit;
                bits++;
                if (bits == 5)
                {
                    hash.Append(BASE32[value]);
                    bits = 0;
                    value = 0;
                }
            }
            geoHash = hash.ToString();
        }

        public string getGeoHashString()
        {
            return geoHash;
        }

        public override string ToString()
        {
            return "GeoHash{geoHash='" + geoHash + "'}";
        }
    }
}
