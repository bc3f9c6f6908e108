// Stand-in for Mapbox's double-precision geo types (Mapbox.Utils.Vector2d, RectD), part of the
// map renderer: plain stand-in. Vector2d holds latitude in x and longitude in y, or Web Mercator
// metres (x = easting, y = northing).
using System.Globalization;

namespace Mapbox.Utils
{
    public struct Vector2d
    {
        public double x;
        public double y;

        public Vector2d(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2d operator +(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x + b.x, a.y + b.y);
        }

        public static Vector2d operator -(Vector2d a, Vector2d b)
        {
            return new Vector2d(a.x - b.x, a.y - b.y);
        }

        public static Vector2d operator *(Vector2d a, double d)
        {
            return new Vector2d(a.x * d, a.y * d);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:F5}, {1:F5}", x, y);
        }
    }

    /// <summary>
    /// An axis-aligned rectangle in doubles, built from its minimum corner and its size.
    /// </summary>
    public struct RectD
    {
        public Vector2d Min { get; private set; }
        public Vector2d Size { get; private set; }

        public RectD(Vector2d min, Vector2d size)
        {
            Min = min;
            Size = size;
        }

        public Vector2d Center
        {
            get { return new Vector2d(Min.x + Size.x / 2, Min.y + Size.y / 2); }
        }
    }
}
